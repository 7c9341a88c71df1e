/*
 * Routes activation through an object's SWActivatorScript; returns false, changing nothing, when
 * it has none.
 */
using UnityEngine;

namespace DordeNex
{
	public static class SWActivatorUtility
	{
		public static bool SetActive(GameObject obj, bool state)
		{
			SWActivatorScript activator = obj.GetComponent<SWActivatorScript>();
			
			if(activator != null)
			{
				activator.SetActiveTimeBased(state);
				return true;
			}

			return false;
		}
	}
}
