// Stand-in for the Unity engine (UnityEngine): ParticleSystem, a plain holder of play state; no particles are simulated.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool playing;
		bool paused;
		float playedTime;
		float lastTime;

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public float playbackSpeed { get; set; } = 1f;

		// A looping system plays until stopped; another one for its duration (scaled by playbackSpeed).
		public bool isPlaying
		{
			get
			{
				if (!playing) return false;
				if (!paused)
				{
					// Played time advances only when isPlaying is read, scaled by playbackSpeed,
					// so a system that plays once switches off at the first read past its
					// duration, whereas Unity advances it every frame.
					playedTime += (Time.time - lastTime) * playbackSpeed;
					lastTime = Time.time;
				}
				if (!loop && playedTime >= duration) playing = false;
				return playing && !paused;
			}
		}

		public bool isPaused { get { return playing && paused; } }

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				if (!system.playing || !system.paused) system.playedTime = 0f;
				system.lastTime = Time.time;
				system.playing = true;
				system.paused = false;
			}
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.playing = false;
				system.paused = false;
			}
		}

		public void Pause() { Pause(true); }

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				if (system.isPlaying) system.paused = true;
			}
		}

		public bool IsAlive() { return IsAlive(true); }

		/// <summary>
		/// A stopped system is never alive here because no particles exist; in Unity, IsAlive stays
		/// true after Stop until the particles already emitted have died.
		/// </summary>
		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
				if (system.isPlaying || system.isPaused) return true;
			return false;
		}

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			if (!withChildren) return new ParticleSystem[] { this };
			return GetComponentsInChildren<ParticleSystem>(true);
		}
	}
}
