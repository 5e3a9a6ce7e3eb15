// Stand-in for the Unity engine (UnityEngine): legacy Animation (named clips with lengths, a
// running clock), Renderer, LineRenderer, Material, Shader, Texture, Texture2D, Gizmos — values only.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public sealed class AnimationClip : Object
	{
		float m_Length;
		public float length { get { return m_Length; } }
		public float frameRate { get; set; } = 60f;
		public WrapMode wrapMode { get; set; }
		// Not Unity's: a blank placeholder clip of the given length in seconds.
		public static AnimationClip Create(string name, float length)
		{
			AnimationClip c = new AnimationClip();
			c.name = name;
			c.m_Length = length;
			return c;
		}
	}

	public class AnimationState
	{
		internal Animation owner;
		internal AnimationClip clipRef;
		internal string stateName;
		public string name { get { return stateName; } set { stateName = value; } }
		public AnimationClip clip { get { return clipRef; } }
		public float length { get { return clipRef == null ? 0f : clipRef.length; } }
		public float speed { get; set; } = 1f;
		public float weight { get; set; } = 1f;
		public bool enabled { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public float time { get { return owner.TimeOf(this); } set { owner.SetTime(this, value); } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
	}

	// Plays one clip at a time; a clip plays its length (at its speed) then stops unless it loops.
	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }
		List<AnimationClip> clips = new List<AnimationClip>();
		List<string> clipNames = new List<string>();

		[NonSerialized] Dictionary<string, AnimationState> states;
		[NonSerialized] AnimationState current;
		[NonSerialized] float startedAt;

		Dictionary<string, AnimationState> States
		{
			get
			{
				if (states == null) states = new Dictionary<string, AnimationState>();
				for (int i = 0; i < clips.Count; i++)
					if (!states.ContainsKey(clipNames[i]))
						states[clipNames[i]] = new AnimationState { owner = this, clipRef = clips[i], stateName = clipNames[i], wrapMode = clips[i] != null ? clips[i].wrapMode : WrapMode.Default };
				return states;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			int i = clipNames.IndexOf(newName);
			if (i >= 0) { clips[i] = clip; if (states != null) states.Remove(newName); }
			else { clips.Add(clip); clipNames.Add(newName); }
			if (this.clip == null) this.clip = clip;
		}
		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame) { AddClip(clip, newName); }
		public void RemoveClip(string clipName)
		{
			int i = clipNames.IndexOf(clipName);
			if (i < 0) return;
			clips.RemoveAt(i); clipNames.RemoveAt(i);
			if (states != null) states.Remove(clipName);
		}
		public AnimationClip GetClip(string name) { int i = clipNames.IndexOf(name); return i < 0 ? null : clips[i]; }
		public int GetClipCount() { return clips.Count; }
		public AnimationState this[string name] { get { AnimationState s; return States.TryGetValue(name, out s) ? s : null; } }
		public IEnumerator GetEnumerator() { return new List<AnimationState>(States.Values).GetEnumerator(); }

		WrapMode ModeOf(AnimationState s) { return s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode; }
		float Elapsed(AnimationState s) { return (Time.time - startedAt) * s.speed; }
		internal float TimeOf(AnimationState s) { return current == s ? Elapsed(s) : 0f; }
		internal void SetTime(AnimationState s, float t) { if (current == s) startedAt = Time.time - t / (s.speed == 0f ? 1f : s.speed); }
		bool Running(AnimationState s)
		{
			if (s == null || current != s) return false;
			WrapMode m = ModeOf(s);
			return m == WrapMode.Loop || m == WrapMode.PingPong || m == WrapMode.ClampForever || Elapsed(s) < s.length;
		}

		public bool isPlaying { get { return Running(current); } }
		public bool IsPlaying(string name) { return current != null && current.name == name && Running(current); }

		public bool Play() { return clip != null && Play(DefaultName()); }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = this[animation];
			if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			if (!gameObject.activeInHierarchy) return false;
			if (current != null) current.enabled = false;
			current = s;
			s.enabled = true;
			startedAt = Time.time;
			return true;
		}
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation); }
		public AnimationState PlayQueued(string animation) { Play(animation); return this[animation]; }
		public AnimationState CrossFadeQueued(string animation) { Play(animation); return this[animation]; }
		public AnimationState CrossFadeQueued(string animation, float fadeLength) { Play(animation); return this[animation]; }
		public void Blend(string animation) { }
		public void Blend(string animation, float targetWeight) { }
		public void Blend(string animation, float targetWeight, float fadeLength) { }
		public void Stop() { if (current != null) current.enabled = false; current = null; }
		public void Stop(string name) { if (current != null && current.name == name) Stop(); }
		public void Rewind() { startedAt = Time.time; }
		public void Rewind(string name) { if (current != null && current.name == name) startedAt = Time.time; }
		public void Sample() { }

		string DefaultName()
		{
			int i = clips.IndexOf(clip);
			if (i >= 0) return clipNames[i];
			AddClip(clip, clip.name);
			return clip.name;
		}

		internal override void EngineEnable() { if (playAutomatically && clip != null) Play(); }
		internal override void EngineDisable() { Stop(); }
	}

	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material m_Shared;
		[NonSerialized] bool m_Owned;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

		public Material sharedMaterial { get { return m_Shared; } set { m_Shared = value; m_Owned = false; } }
		// The renderer's own copy, made on first use (Unity's instanced material).
		public Material material
		{
			get
			{
				if (!m_Owned)
				{
					m_Shared = m_Shared == null ? new Material((Shader)null) : new Material(m_Shared);
					if (m_Shared.name.Length > 0 && !m_Shared.name.EndsWith(" (Instance)")) m_Shared.name += " (Instance)";
					m_Owned = true;
				}
				return m_Shared;
			}
			set { m_Shared = value; m_Owned = true; }
		}
		public Material[] sharedMaterials { get { return m_Shared == null ? new Material[0] : new Material[] { m_Shared }; } set { sharedMaterial = value != null && value.Length > 0 ? value[0] : null; } }
		public Material[] materials { get { return new Material[] { material }; } set { material = value != null && value.Length > 0 ? value[0] : null; } }
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];
		public bool useWorldSpace { get; set; } = true;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public int positionCount { get { return positions.Length; } set { SetVertexCount(value); } }

		public void SetVertexCount(int count) { Array.Resize(ref positions, Math.Max(0, count)); }
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
			positions[index] = position;
		}
		public Vector3 GetPosition(int index) { return positions[index]; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public sealed class Shader : Object
	{
		public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
		public static int PropertyToID(string name) { return name.GetHashCode(); }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(string contents) { }
		public Material(Material source) { CopyPropertiesFromMaterial(source); shader = source.shader; name = source.name; }

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }
		public Vector2 GetTextureScale(string propertyName) { Vector2 v; return scales.TryGetValue(propertyName, out v) ? v : Vector2.one; }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float f; return floats.TryGetValue(propertyName, out f) ? f : 0f; }
		public void SetInt(string propertyName, int value) { floats[propertyName] = value; }
		public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }
		public void SetVector(string propertyName, Vector4 vector) { vectors[propertyName] = vector; }
		public Vector4 GetVector(string propertyName) { Vector4 v; return vectors.TryGetValue(propertyName, out v) ? v : Vector4.zero; }
		public bool HasProperty(string propertyName) { return true; }
		public void CopyPropertiesFromMaterial(Material m)
		{
			foreach (KeyValuePair<string, Texture> p in m.textures) textures[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in m.offsets) offsets[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in m.scales) scales[p.Key] = p.Value;
			foreach (KeyValuePair<string, Color> p in m.colors) colors[p.Key] = p.Value;
			foreach (KeyValuePair<string, float> p in m.floats) floats[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector4> p in m.vectors) vectors[p.Key] = p.Value;
		}
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public class Texture : Object
	{
		internal int w, h;
		public virtual int width { get { return w; } set { w = value; } }
		public virtual int height { get { return h; } set { h = value; } }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { w = width; h = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		public void SetPixel(int x, int y, Color color) { }
		public Color GetPixel(int x, int y) { return Color.white; }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public bool LoadImage(byte[] data) { return data != null; }
		public byte[] EncodeToPNG() { return new byte[0]; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}
}
