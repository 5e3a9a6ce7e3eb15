// Stand-in for the Unity engine (UnityEngine): AudioSource, AudioClip and
// ParticleSystem — running clocks only, nothing is heard or drawn.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float m_Length;
		public float length { get { return m_Length; } }

		// Not Unity's overload: a blank placeholder clip of the given length in seconds.
		public static AudioClip Create(string name, float length)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.m_Length = length;
			return c;
		}
	}

	// Plays for the clip's length at its pitch unless looping; PlayOneShot leaves isPlaying alone.
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		[NonSerialized] bool playing, paused;
		[NonSerialized] float startedAt, pausedElapsed;
		[NonSerialized] public int oneShotCount;

		static float Now { get { return Time.unscaledTime; } }
		float Elapsed { get { return paused ? pausedElapsed : Now - startedAt; } }
		float Duration { get { return clip == null ? 0f : clip.length / Math.Max(Math.Abs(pitch), 0.0001f); } }

		public bool isPlaying
		{
			get { return playing && !paused && clip != null && (loop || Elapsed < Duration); }
		}

		public void Play()
		{
			if (clip == null) return;
			if (playing && paused) { startedAt = Now - pausedElapsed; paused = false; return; }
			playing = true; paused = false; startedAt = Now;
		}
		public void Stop() { playing = false; paused = false; }
		public void Pause() { if (playing && !paused) { pausedElapsed = Elapsed; paused = true; } }
		public void PlayOneShot(AudioClip clip, float volumeScale) { oneShotCount++; }

		internal override void EngineEnable() { if (playOnAwake && clip != null) Play(); }
		internal override void EngineDisable() { Stop(); }
	}

	// Plays for its duration (scaled game time), then stops unless it loops. Defaults as Unity's,
	// but loop starts false so that effects end.
	public class ParticleSystem : Component
	{
		public float duration { get; set; } = 5f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public float playbackSpeed { get; set; } = 1f;

		[NonSerialized] bool playing, paused;
		[NonSerialized] float startedAt, pausedElapsed;
		float Elapsed { get { return (paused ? pausedElapsed : Time.time - startedAt) * playbackSpeed; } }

		public bool isPlaying { get { return playing && !paused && (loop || Elapsed < duration); } }

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}
		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) p.Begin(); }
		void Begin()
		{
			if (playing && paused) { startedAt = Time.time - pausedElapsed / Math.Max(playbackSpeed, 0.0001f); paused = false; return; }
			if (isPlaying) return;
			playing = true; paused = false; startedAt = Time.time;
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) { p.playing = false; p.paused = false; } }

		internal override void EngineEnable() { if (playOnAwake) Begin(); }
		internal override void EngineDisable() { playing = false; paused = false; }
	}
}
