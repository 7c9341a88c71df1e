// Stand-in for the Spine runtime (Spine): a stand-in. Tracks of playing animations and their events.
using System;
using System.Collections.Generic;

namespace Spine
{
	/// <summary>
	/// One entry per track. Time runs on as the owner updates; the animation's events fire as
	/// their times are passed, on each loop for a looping animation. The clip length comes from
	/// the skeleton data (1 s for an animation it does not list).
	/// </summary>
	public class AnimationState
	{
		public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);

		public event EventDelegate Event;

		internal object owner;
		private readonly SkeletonData data;
		private readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public AnimationState(SkeletonData data)
		{
			this.data = data;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			while (tracks.Count <= trackIndex)
				tracks.Add(null);
			var entry = new TrackEntry(data.FindAnimation(animationName), loop);
			tracks[trackIndex] = entry;
			return entry;
		}

		internal void ClearTracks()
		{
			tracks.Clear();
		}

		internal void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				var entry = tracks[i];
				if (entry == null)
					continue;
				float last = entry.Time;
				entry.Time += delta;
				float duration = entry.EndTime;
				int firstLoop = entry.Loop && duration > 0 ? (int)Math.Floor(last / duration) : 0;
				int lastLoop = entry.Loop && duration > 0 ? (int)Math.Floor(entry.Time / duration) : 0;
				for (int loop = firstLoop; loop <= lastLoop; loop++)
				{
					foreach (var e in entry.Animation.Events.ToArray())
					{
						float at = loop * duration + e.Time;
						if (at < last || at >= entry.Time)
							continue;
						Event?.Invoke(this, i, e);
						if (i >= tracks.Count || tracks[i] != entry)
							break;
					}
					if (i >= tracks.Count || tracks[i] != entry)
						break;
				}
			}
		}
	}

	/// <summary>An animation playing on a track.</summary>
	public class TrackEntry
	{
		internal Animation Animation { get; private set; }
		internal bool Loop { get; private set; }
		internal float Time { get; set; }

		public float EndTime
		{
			get { return Animation.Duration; }
		}

		internal TrackEntry(Animation animation, bool loop)
		{
			Animation = animation;
			Loop = loop;
		}
	}
}
