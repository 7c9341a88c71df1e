/*
 * Holds the top label and counter text meshes of a staged element.
 */
using UnityEngine;

public class PBStagedElementController : MonoBehaviour
{
	public tk2dTextMesh textTop;
	public tk2dTextMesh textCounter;
}
