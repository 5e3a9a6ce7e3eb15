// Stand-in for the Unity engine (UnityEngine): AudioSource, AudioClip, AudioListener and
// ParticleSystem — running clocks only, nothing is heard or drawn.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float m_Length;
		int m_Samples, m_Channels = 1, m_Frequency = 44100;
		public float length { get { return m_Length; } }
		public int samples { get { return m_Samples; } }
		public int channels { get { return m_Channels; } }
		public int frequency { get { return m_Frequency; } }
		public bool isReadyToPlay { get { return true; } }

		// Not Unity's overload: a blank placeholder clip of the given length in seconds.
		public static AudioClip Create(string name, float length)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.m_Length = length;
			c.m_Samples = (int)(length * c.m_Frequency);
			return c;
		}
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			AudioClip c = Create(name, frequency > 0 ? (float)lengthSamples / frequency : 0f);
			c.m_Samples = lengthSamples; c.m_Channels = channels; c.m_Frequency = frequency;
			return c;
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	// Plays for the clip's length at its pitch unless looping; PlayOneShot leaves isPlaying alone.
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public int priority { get; set; } = 128;
		public float panLevel { get; set; } = 1f;
		public float pan { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public bool ignoreListenerVolume { get; set; }
		public bool ignoreListenerPause { get; set; }

		[NonSerialized] bool playing, paused;
		[NonSerialized] float startedAt, pausedElapsed;
		// Not Unity's: what PlayOneShot was last asked to play, and how many times.
		[NonSerialized] public AudioClip lastOneShotClip;
		[NonSerialized] public int oneShotCount;

		static float Now { get { return Time.unscaledTime; } }
		float Elapsed { get { return paused ? pausedElapsed : Now - startedAt; } }
		float Duration { get { return clip == null ? 0f : clip.length / Math.Max(Math.Abs(pitch), 0.0001f); } }

		public bool isPlaying
		{
			get { return playing && !paused && clip != null && (loop || Elapsed < Duration); }
		}
		public float time
		{
			get { if (!playing || clip == null || clip.length <= 0f) return 0f; float t = Elapsed * Math.Abs(pitch); return loop ? t % clip.length : Math.Min(t, clip.length); }
			set { startedAt = Now - value / Math.Max(Math.Abs(pitch), 0.0001f); pausedElapsed = value; }
		}

		public void Play()
		{
			if (clip == null) return;
			if (playing && paused) { startedAt = Now - pausedElapsed; paused = false; return; }
			playing = true; paused = false; startedAt = Now;
		}
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); }
		public void Stop() { playing = false; paused = false; }
		public void Pause() { if (playing && !paused) { pausedElapsed = Elapsed; paused = true; } }
		public void UnPause() { if (paused) { startedAt = Now - pausedElapsed; paused = false; } }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShotClip = clip; oneShotCount++; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }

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
		public bool enableEmission { get; set; } = true;
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public float startDelay { get; set; }
		public float startRotation { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float gravityModifier { get; set; }
		public float playbackSpeed { get; set; } = 1f;
		public int maxParticles { get; set; } = 1000;
		public int particleCount { get { return 0; } }

		[NonSerialized] bool playing, paused;
		[NonSerialized] float startedAt, pausedElapsed;
		float Elapsed { get { return (paused ? pausedElapsed : Time.time - startedAt) * playbackSpeed; } }

		public bool isPlaying { get { return playing && !paused && (loop || Elapsed < duration); } }
		public bool isStopped { get { return !isPlaying && !paused; } }
		public bool isPaused { get { return paused; } }
		public float time { get { return playing ? (loop && duration > 0f ? Elapsed % duration : Math.Min(Elapsed, duration)) : 0f; } set { } }
		public bool IsAlive() { return isPlaying; }
		public bool IsAlive(bool withChildren) { return isPlaying; }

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
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
				if (p.isPlaying) { p.pausedElapsed = p.Elapsed; p.paused = true; }
		}
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Emit(int count) { }
		public void Simulate(float t) { }

		internal override void EngineEnable() { if (playOnAwake) Begin(); }
		internal override void EngineDisable() { playing = false; paused = false; }
	}
}
