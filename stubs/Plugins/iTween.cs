// Stand-in for the iTween plug-in: a tweener whose tweens are components on the target GameObject.
// Each tween moves its value over frames (Time.deltaTime in Update) along the named ease curve,
// passes every value to "onupdate" and the last one to "oncomplete" (delegates, as the game passes
// them). Only what the game calls: Hash, MoveTo, ValueTo (float, Vector3, Color), Stop.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad,
		easeOutQuad,
		easeInCubic,
		easeInSine,
		easeInOutSine,
		easeInCirc,
		easeOutBack,
		easeOutExpo,
	}

	public enum LoopType
	{
		none,
		pingPong,
	}

	// Used when a tween names none.
	private const float DefaultTime = 1.0f;
	private const EaseType DefaultEaseType = EaseType.easeOutExpo;

	private float time;
	private EaseType easeType;
	private LoopType loopType;

	private float elapsed;
	private bool reversed;
	private bool stopped;
	private Action<float> apply;    // eased 0..1 (may overshoot) -> value set and onupdate called
	private Action complete;        // oncomplete with the last value

	/// <summary>Pairs of key and value into a table; keys are matched without regard to case.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2) {
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	/// <summary>Moves target.transform.position from where it is to "position".</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Transform t = target.transform;
		Vector3 from = t.position;
		Vector3 to = (Vector3)args["position"];
		Launch<Vector3>(target, args, from, to, LerpVector3, v => t.position = v);
	}

	/// <summary>Runs a value from "from" to "to" (float, Vector3 or Color) through the callbacks.</summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		object from = args["from"];
		object to = args["to"];
		if (to is Color) {
			Launch<Color>(target, args, (Color)from, (Color)to, LerpColor, null);
		} else if (to is Vector3) {
			Launch<Vector3>(target, args, (Vector3)from, (Vector3)to, LerpVector3, null);
		} else {
			Launch<float>(target, args, Convert.ToSingle(from), Convert.ToSingle(to), LerpFloat, null);
		}
	}

	/// <summary>Ends every tween on the target; none of them calls back again.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) {
			tween.stopped = true;
			Destroy(tween);
		}
	}

	private static void Launch<T>(GameObject target, Hashtable args, T from, T to, Func<T, T, float, T> lerp, Action<T> set)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : DefaultTime;
		tween.easeType = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : DefaultEaseType;
		tween.loopType = args.ContainsKey("looptype") ? (LoopType)args["looptype"] : LoopType.none;
		Action<T> onUpdate = args["onupdate"] as Action<T>;
		Action<T> onComplete = args["oncomplete"] as Action<T>;
		T last = from;
		tween.apply = p => {
			last = lerp(from, to, p);
			if (set != null) {
				set(last);
			}
			if (onUpdate != null) {
				onUpdate(last);
			}
		};
		tween.complete = () => {
			if (onComplete != null) {
				onComplete(last);
			}
		};
	}

	void Update()
	{
		if (stopped) {
			return;
		}
		elapsed += Time.deltaTime;
		if (elapsed < time) {
			Apply(elapsed / time);
			return;
		}
		if (loopType == LoopType.none || time <= 0.0f) {
			// A looping tween of no length stays at its end until stopped.
			Apply(1.0f);
			if (loopType == LoopType.none) {
				stopped = true;
				Destroy(this);
				complete();
			}
			return;
		}
		// Each full run past the end starts the next one; pingPong turns round at each end.
		int runs = (int)(elapsed / time);
		elapsed -= runs * time;
		if (loopType == LoopType.pingPong && runs % 2 == 1) {
			reversed = !reversed;
		}
		Apply(elapsed / time);
	}

	private void Apply(float p)
	{
		apply(Ease(easeType, reversed ? 1.0f - p : p));
	}

	/// <summary>The ease curve at t (0..1); 0 gives 0 and 1 gives 1.</summary>
	private static float Ease(EaseType type, float t)
	{
		switch (type) {
		case EaseType.easeInQuad:
			return t * t;
		case EaseType.easeOutQuad:
			return t * (2.0f - t);
		case EaseType.easeInCubic:
			return t * t * t;
		case EaseType.easeInSine:
			return 1.0f - MathF.Cos(t * MathF.PI / 2.0f);
		case EaseType.easeInOutSine:
			return (1.0f - MathF.Cos(t * MathF.PI)) / 2.0f;
		case EaseType.easeInCirc:
			return 1.0f - MathF.Sqrt(MathF.Max(0.0f, 1.0f - t * t));
		case EaseType.easeOutBack: {
			const float s = 1.70158f;
			float u = t - 1.0f;
			return 1.0f + (s + 1.0f) * u * u * u + s * u * u;
		}
		default:
			return t >= 1.0f ? 1.0f : 1.0f - MathF.Pow(2.0f, -10.0f * t);
		}
	}

	// Unclamped, so an overshooting curve (easeOutBack) goes past the end value.
	private static float LerpFloat(float a, float b, float p)
	{
		return a + (b - a) * p;
	}

	private static Vector3 LerpVector3(Vector3 a, Vector3 b, float p)
	{
		return new Vector3(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p, a.z + (b.z - a.z) * p);
	}

	private static Color LerpColor(Color a, Color b, float p)
	{
		return new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p);
	}
}
