/*
 * Places one marker per stage along a horizontal bar and fills the bar with the user's friend
 * points. Each stage key is a one-character prefix followed by a number. That number, divided by
 * the largest stage number, sets the marker's position between borderLeft and borderRight. Each
 * stage's nested table supplies the "+n" count for keyName. baseElement is shown only while it is
 * being cloned and is hidden afterwards.
 */
using System.Collections;
using UnityEngine;

public class ProgressBarStagedController : MonoBehaviour
{
	public tk2dUIProgressBar progressBar;
	public tk2dTextMesh textValue;
	public Transform borderLeft;
	public Transform borderRight;

	public PBStagedElementController baseElement;

	Hashtable htData;

	public void SetProgress(Hashtable htExternData, string keyName)
	{
		baseElement.gameObject.SetActive(true);

		htData = htExternData;

		float keyMax = 0.0f;

		float stepSize = borderRight.localPosition.x - borderLeft.localPosition.x;


		foreach (string keyStr in htData.Keys)
		{
			// Drops the first character, so a key like "s50" gives 50.
			string tmpStr = keyStr.Substring(1);
			float valueFloat = SWHelper.SafeFloatCast(tmpStr);
			if (valueFloat > keyMax)
			{
				keyMax = valueFloat;
			}
		}

		foreach (string keyStr in htData.Keys)
		{
			Hashtable tmpHT = (Hashtable)htData[keyStr];
			if (tmpHT.ContainsKey(keyName))
			{
				string tmpStr = keyStr.Substring(1);
				float valueFloat = SWHelper.SafeFloatCast(tmpStr);

				PBStagedElementController tmpBase = (PBStagedElementController)Instantiate(baseElement);
				tmpBase.gameObject.transform.parent = baseElement.gameObject.transform.parent;
				
				tmpBase.gameObject.transform.localScale = baseElement.transform.localScale;

				tmpBase.textTop.text = valueFloat+"";
				tmpBase.textCounter.text = "+" + SWHelper.SafeIntCast(tmpHT[keyName]);
				
				// The fraction of the largest stage is scaled by the clone's lossyScale.x to world
				// units. With stages 10 and 50, stage 10 sits a fifth of the way along.
				float xPos = borderLeft.position.x + ((valueFloat / keyMax) * stepSize) * tmpBase.transform.lossyScale.x;
				tmpBase.transform.position = new Vector3(xPos, baseElement.transform.position.y, baseElement.transform.position.z);
			}
			else
			{
				Debug.LogWarning("Key: " + keyName + " not found!");
			}
		}

		baseElement.gameObject.SetActive(false);

		// The fill is clamped to 1: with 80 points and a largest stage of 50, the fill is 1.
		progressBar.Value = Mathf.Min(keyMax, SWUserData.shared.totalFriendPoints) / keyMax;
		textValue.text = "" + SWUserData.shared.totalFriendPoints;
	}
}
