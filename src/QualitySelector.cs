/*
 * Switches a listed set of materials between low-spec and high-spec alpha-blend shaders, following
 * the game manager's low-spec flag once at Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class QualitySelector : MonoBehaviour {

	public bool isLowSpec = false;
	
	public bool dontUseEditorShaders = false;
	
	public Shader LowSpecAlphaBlendShader;
	public Shader HighSpecAlphaBlendShader;
	
	public Shader DeviceFillShader;
	
	public List<Material> listAlphaBlendMaterial = new List<Material>();

    //just for editor purpose (no need to copy them anywhere (like in GameManager)

	public static Shader EditorAlphaBlendShader {
		 // The editor shaders are looked up by name on every read; Shader.Find returns null for a
		 // shader that is not included in the build.
		 get { return Shader.Find("Mobile/Particles/Alpha Blended"); }
	}

	public static Shader EditorAdditiveShader {
		get { return Shader.Find("Mobile/Particles/Additive"); }
	}

	public static Shader EditorFillShader {
		 get { return Shader.Find("Mobile/VertexLit"); }
	}



	public static QualitySelector current{
		// Searches the scene on every access and keeps no cached reference.
		get{ return FindObjectOfType<QualitySelector>(); }
	}

    // Use this for initialization
	void Start () {

		isLowSpec = SWGM.shared.isLowSpecsVersion;
		changeAlphaBlendShaders(isLowSpec);

	}

	public void changeAlphaBlendShaders(bool isLowSpec){

		if(listAlphaBlendMaterial!=null){
			foreach(Material mat in listAlphaBlendMaterial){
				// All listed materials get the same shader, and because they are material assets,
				// every renderer that uses them changes too.
				mat.shader = (isLowSpec) ? LowSpecAlphaBlendShader : HighSpecAlphaBlendShader;
			}
		}

	}

	public Shader AlphaBlendingShader{ 
		get{	
			// This follows the isLowSpec field set in Start; calling changeAlphaBlendShaders with
			// another argument does not update it.
			return (isLowSpec) ? LowSpecAlphaBlendShader : HighSpecAlphaBlendShader;
		} 
	}

	public Shader FillShader{

		get{
			return DeviceFillShader;
		}

	}

}
