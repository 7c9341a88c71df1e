/*
 * On Start, replaces the text of every tk2dTextMesh under this object with its translation from
 * the named localization table, using the current text as both key and fallback. An empty
 * translation leaves the text unchanged, and Commit makes each change visible.
 */
using UnityEngine;

public class AutoLanguageScript : MonoBehaviour
{
    public string localizationName = "Nosferatu Localization";

    void Awake()
    {
    }

	// Use this for initialization
	void Start ()
    {
        tk2dTextMesh[] textObjects = gameObject.GetComponentsInChildren<tk2dTextMesh>();
        foreach (tk2dTextMesh textGo in textObjects)
        {
            string translation = Lang.GetText(localizationName, textGo.text, textGo.text);
            if(translation.Length > 0)
            {
                textGo.text = translation;
                textGo.Commit();
            }
        }
    }
}
