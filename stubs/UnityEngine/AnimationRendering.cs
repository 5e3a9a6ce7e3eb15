// Stand-in for the Unity engine (UnityEngine): legacy Animation (named clips with lengths, a
// running clock), Renderer, LineRenderer, Material, Shader, Texture, Texture2D, Gizmos — values only.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0 }

	public sealed class AnimationClip : Object
	{
		float m_Length;
		public float length { get { return m_Length; } }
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
		internal AnimationClip clipRef;
		internal string stateName;
		public string name { get { return stateName; } set { stateName = value; } }
		public float length { get { return clipRef == null ? 0f : clipRef.length; } }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
	}

	// Plays one clip at a time; a clip plays its length (at its speed) then stops unless it loops.
	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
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
						states[clipNames[i]] = new AnimationState { clipRef = clips[i], stateName = clipNames[i], wrapMode = clips[i] != null ? clips[i].wrapMode : WrapMode.Default };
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
		public AnimationState this[string name] { get { AnimationState s; return States.TryGetValue(name, out s) ? s : null; } }
		public IEnumerator GetEnumerator() { return new List<AnimationState>(States.Values).GetEnumerator(); }

		WrapMode ModeOf(AnimationState s) { return s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode; }
		float Elapsed(AnimationState s) { return (Time.time - startedAt) * s.speed; }
		bool Running(AnimationState s)
		{
			if (s == null || current != s) return false;
			WrapMode m = ModeOf(s);
			return m == WrapMode.Loop || m == WrapMode.PingPong || m == WrapMode.ClampForever || Elapsed(s) < s.length;
		}

		public bool isPlaying { get { return Running(current); } }
		public bool IsPlaying(string name) { return current != null && current.name == name && Running(current); }

		public bool Play() { return clip != null && Play(DefaultName()); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = this[animation];
			if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			if (!gameObject.activeInHierarchy) return false;
			current = s;
			startedAt = Time.time;
			return true;
		}
		/// <summary>
		/// This stub switches to the clip at once, unlike Unity, whose CrossFade blends from the
		/// playing clip over a fade length.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }
		public void Stop() { current = null; }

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
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];

		public void SetVertexCount(int count) { Array.Resize(ref positions, Math.Max(0, count)); }
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
			positions[index] = position;
		}
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader of that name in this stub, unlike Unity, whose Shader.Find
		/// returns null when no shader of that name is found.
		/// </summary>
		public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { CopyPropertiesFromMaterial(source); shader = source.shader; name = source.name; }

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void CopyPropertiesFromMaterial(Material m)
		{
			foreach (KeyValuePair<string, Texture> p in m.textures) textures[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in m.offsets) offsets[p.Key] = p.Value;
			foreach (KeyValuePair<string, Color> p in m.colors) colors[p.Key] = p.Value;
		}
	}

	public class Texture : Object
	{
	}

	public sealed class Texture2D : Texture
	{
		/// <summary>
		/// This stub ignores width and height, unlike Unity, which makes a texture of that size.
		/// </summary>
		public Texture2D(int width, int height) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		/// <summary>
		/// This stub draws nothing, unlike Unity, which draws a wire box in the Scene view.
		/// </summary>
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
