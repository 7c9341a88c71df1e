// Stand-in for Echo post effects (EchoPFX): a stand-in. Plain value holders; nothing is rendered.
using UnityEngine;

/// <summary>The post effect manager; a scene that has one runs post effects.</summary>
public class EchoPFXManager : MonoBehaviour
{
	public static float globalFPS = 30f;
}

/// <summary>A named effect of a render group; Start is accepted.</summary>
public class EchoPFX
{
	public string renderGroupName;
	public string effectName;

	public EchoPFX(string renderGroupName, string effectName)
	{
		this.renderGroupName = renderGroupName;
		this.effectName = effectName;
	}

	public void Start()
	{
	}
}

public class EchoPFXRenderGroup
{
}

/// <summary>A shader option: its order, fade mask and block settings are kept.</summary>
public class EchoPFXShaderOption
{
	public int order;
	public Texture2D fadeMask;
	public bool fadeMaskDissolve;
	public int[] blocks = new int[0];

	/// <summary>The block setting at index, 0 when none is set.</summary>
	public int BlockNext(int index)
	{
		return index < blocks.Length ? blocks[index] : 0;
	}
}
