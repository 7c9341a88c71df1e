// Stand-in for the Spine runtime (Spine): a stand-in. Skeleton data: animations with their lengths and events.
using System.Collections.Generic;

namespace Spine
{
	/// <summary>
	/// The animations a skeleton knows. The art is not here, so the list starts empty and a host
	/// may add animations with their durations and events; any other name lasts DefaultDuration.
	/// </summary>
	public class SkeletonData
	{
		public float DefaultDuration = 1f;
		public readonly List<Animation> Animations = new List<Animation>();

		public Animation FindAnimation(string animationName)
		{
			var animation = Animations.Find(a => a.Name == animationName);
			return animation ?? new Animation(animationName, DefaultDuration);
		}
	}

	public class Animation
	{
		public string Name { get; private set; }
		public float Duration { get; set; }
		public readonly List<Event> Events = new List<Event>();

		public Animation(string name, float duration)
		{
			Name = name;
			Duration = duration;
		}
	}

	public class EventData
	{
		public string Name { get; private set; }

		public EventData(string name)
		{
			Name = name;
		}
	}

	/// <summary>A named event at a time into its animation; ToString gives the name, as in Spine.</summary>
	public class Event
	{
		public EventData Data { get; private set; }
		public float Time { get; private set; }

		public Event(EventData data, float time)
		{
			Data = data;
			Time = time;
		}

		public override string ToString()
		{
			return Data.Name;
		}
	}

	/// <summary>The posed skeleton: skin and setup pose calls are accepted, nothing is drawn.</summary>
	public class Skeleton
	{
		internal object owner;

		public void SetSkin(string skinName)
		{
		}

		public void SetSlotsToSetupPose()
		{
		}
	}
}
