// Stand-in for the Spine runtime (Spine): a stand-in. The Unity components of Spine.
using Spine;
using UnityEngine;

/// <summary>The skeleton data that a SkeletonRenderer shows; an asset, so shared by clones.</summary>
public class SkeletonDataAsset : ScriptableObject
{
	private readonly SkeletonData skeletonData = new SkeletonData();

	public SkeletonData GetSkeletonData(bool quiet)
	{
		return skeletonData;
	}
}

public class SkeletonRenderer : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset = new SkeletonDataAsset();
	private Skeleton _skeleton;

	/// <summary>Each component has its own skeleton, also after being cloned (a clone's copy belongs to the original).</summary>
	public Skeleton skeleton
	{
		get
		{
			if (_skeleton == null || _skeleton.owner != (object)this)
				_skeleton = new Skeleton { owner = this };
			return _skeleton;
		}
	}

	public virtual void Reset()
	{
		_skeleton = null;
	}
}

/// <summary>Advances its AnimationState each frame by Time.deltaTime times timeScale.</summary>
public class SkeletonAnimation : SkeletonRenderer
{
	public float timeScale = 1f;
	public bool loop;
	private Spine.AnimationState _state;

	public Spine.AnimationState state
	{
		get
		{
			if (_state == null || _state.owner != (object)this)
				_state = new Spine.AnimationState(skeletonDataAsset.GetSkeletonData(false)) { owner = this };
			return _state;
		}
	}

	/// <summary>Back to the setup pose with no animation playing.</summary>
	public override void Reset()
	{
		base.Reset();
		state.ClearTracks();
	}

	private void Update()
	{
		state.Update(Time.deltaTime * timeScale);
	}
}

/// <summary>Names the bone that this object follows; the values are kept, nothing is moved.</summary>
public class BoneFollower : MonoBehaviour
{
	public SkeletonRenderer skeletonRenderer;
	public string boneName;
	public bool followZPosition = true;
}
