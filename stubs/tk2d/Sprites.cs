// Stand-in for 2D Toolkit (tk2d): sprites and sprite collections. They keep what the code sets;
// a collection knows every sprite name asked of it (there is no atlas data here).
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
	public string name;
	public Vector2 size = new Vector2(1f, 1f);     // world units at scale 1
	public Vector2 center;                          // of the bounds, in world units at scale 1
}

[Serializable]
public class tk2dSpriteCollectionSize
{
	public float orthoSize = 10f;
	public float targetHeight = 640f;

	public float TexelSize { get { return orthoSize * 2f / targetHeight; } }

	public static tk2dSpriteCollectionSize Explicit(float orthoSize, float targetHeight)
	{
		return new tk2dSpriteCollectionSize { orthoSize = orthoSize, targetHeight = targetHeight };
	}
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public List<tk2dSpriteDefinition> spriteDefinitions = new List<tk2dSpriteDefinition>();
	public bool managedSpriteCollection;
	public bool needMaterialInstance;
	public float texelSize = 1f / 32f;

	static tk2dSpriteCollectionData shared;

	// The collection sprites use until one is set: one shared object, made again if destroyed.
	public static tk2dSpriteCollectionData Shared
	{
		get
		{
			if (shared == null)
			{
				GameObject go = new GameObject("tk2dSpriteCollectionData (stand-in)");
				DontDestroyOnLoad(go);
				shared = go.AddComponent<tk2dSpriteCollectionData>();
			}
			return shared;
		}
	}

	// An unknown name is added (id 0 is kept for a nameless first sprite when the collection
	// starts empty, so names asked for get ids above 0 as real sprites after the first would).
	public int GetSpriteIdByName(string name, int defaultValue = 0)
	{
		if (name == null)
			return defaultValue;
		for (int i = 0; i < spriteDefinitions.Count; i++)
			if (spriteDefinitions[i].name == name)
				return i;
		if (spriteDefinitions.Count == 0)
			spriteDefinitions.Add(new tk2dSpriteDefinition { name = "" });
		spriteDefinitions.Add(new tk2dSpriteDefinition { name = name });
		return spriteDefinitions.Count - 1;
	}
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor { LowerLeft, LowerCenter, LowerRight, MiddleLeft, MiddleCenter, MiddleRight, UpperLeft, UpperCenter, UpperRight }

	tk2dSpriteCollectionData collection;
	public int spriteId;
	public Color color = Color.white;
	public Vector3 scale = new Vector3(1f, 1f, 1f);

	public tk2dSpriteCollectionData Collection
	{
		get
		{
			if (collection == null)
				collection = tk2dSpriteCollectionData.Shared;
			return collection;
		}
		set { collection = value; }
	}

	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			List<tk2dSpriteDefinition> defs = Collection.spriteDefinitions;
			if (defs.Count == 0)
				defs.Add(new tk2dSpriteDefinition { name = "" });
			return defs[Mathf.Clamp(spriteId, 0, defs.Count - 1)];
		}
	}

	public int GetSpriteIdByName(string name)
	{
		return Collection.GetSpriteIdByName(name);
	}

	public void SetSprite(int newSpriteId)
	{
		spriteId = newSpriteId;
	}

	public void SetSprite(string spriteName)
	{
		spriteId = GetSpriteIdByName(spriteName);
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		Collection = newCollection;
		spriteId = newSpriteId;
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		Collection = newCollection;
		SetSprite(spriteName);
	}

	protected virtual Vector2 UnscaledSize { get { return CurrentSprite.size; } }

	// Local bounds: the sprite's size times scale.
	public Bounds GetBounds()
	{
		Vector2 size = UnscaledSize;
		Vector2 center = CurrentSprite.center;
		return new Bounds(new Vector3(center.x * scale.x, center.y * scale.y, 0f),
			new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f));
	}

	public Bounds GetUntrimmedBounds()
	{
		return GetBounds();
	}

	// A new GameObject with a sprite of type T showing the texture region: its own collection
	// holds one sprite, sized by the collection size, anchored at the given pixel point.
	public static GameObject CreateFromTexture<T>(Texture texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor) where T : tk2dBaseSprite
	{
		GameObject collectionObject = new GameObject("tk2dSpriteFromTexture collection");
		tk2dSpriteCollectionData data = collectionObject.AddComponent<tk2dSpriteCollectionData>();
		float texel = size.TexelSize;
		data.texelSize = texel;
		data.spriteDefinitions.Add(new tk2dSpriteDefinition
		{
			name = texture != null ? texture.name : "",
			size = new Vector2(region.width * texel, region.height * texel),
			center = new Vector2((region.width * 0.5f - anchor.x) * texel, (region.height * 0.5f - anchor.y) * texel)
		});
		GameObject go = new GameObject("tk2dSpriteFromTexture");
		T sprite = go.AddComponent<T>();
		sprite.SetSprite(data, 0);
		return go;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions = new Vector2(50f, 50f);   // pixels

	protected override Vector2 UnscaledSize { get { return dimensions * Collection.texelSize; } }
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	public Vector2 clipBottomLeft = new Vector2(0f, 0f);
}
