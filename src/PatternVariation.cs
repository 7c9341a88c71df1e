/*
 * Serializable record holding an id string and a free-text comment.
 */
using UnityEngine;

[System.Serializable]
public class PatternVariation
{

	public string id;
	public string comment;
	
}
