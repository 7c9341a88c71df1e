/*
 * Shows one advantage row. SetContent lets store data fill both text meshes, and GetContentHeight
 * measures the current name text's estimated height.
 */
using UnityEngine;

public class AdvantageDisplayController : MonoBehaviour {
	
	public tk2dTextMesh textName;				// Name der Fähigkeit
	public tk2dTextMesh textValue;				// Zusätzliche Information

	public void SetContent(string name, object value)
	{
        SWVStoreData.shared.SetAdvantageDescription(textName, textValue, name, value, true);
    }

	public float GetContentHeight()
	{
		return textName.GetEstimatedMeshBoundsForString(textName.text).size.y;
	}
}
