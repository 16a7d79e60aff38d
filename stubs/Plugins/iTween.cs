// Stand-in for the iTween asset's iTween: moves objects along Catmull-Rom paths, turns them to look at a point and
// punches their position or scale, over frames with Time.deltaTime, with iTween's easing curves and loop types.
// Paths are drawn by nothing. Rigidbody objects are moved in Update, like the rest.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One running tween on a GameObject, and iTween's static API that starts them. The tween reads its arguments when it
/// starts (its Start), advances in Update and removes itself when done, unless it loops.
/// </summary>
public class iTween : MonoBehaviour
{
	/// <summary>The easing curves, in iTween's order (scenes store them by number).</summary>
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart,
		easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine,
		easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc,
		linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce,
		easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic,
		punch
	}

	/// <summary>What a tween does when it reaches its end.</summary>
	public enum LoopType
	{
		none, loop, pingPong
	}

	internal enum Kind
	{
		Move, Look, PunchPosition, PunchScale
	}

	/// <summary>The tween's arguments (keys lower-cased, numbers as float), its kind and its "name" argument.</summary>
	internal Hashtable args;
	internal Kind kind;
	internal string tweenName;
	/// <summary>Whether it has started and not yet finished or been replaced.</summary>
	internal bool running;
	internal float time, runningTime;
	internal EaseType easeType;
	internal LoopType loopType;
	bool reverse;
	Vector3[] spline;
	Quaternion fromRotation, toRotation;
	Vector3 amount, startScale, lastPunch;

	#region Static API
	/// <summary>A Hashtable of the alternating keys and values; null (with an error) for an odd count.</summary>
	public static Hashtable Hash(params object[] args)
	{
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length; i += 2)
			table.Add(args[i], args[i + 1]);
		return table;
	}

	/// <summary>Moves the object along "path" (Transform[] or Vector3[]), from where it is, over "time" or at "speed".</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Move);
	}

	/// <summary>Turns the object to face "looktarget" (Transform or Vector3) over "time" or at "speed" degrees a second.</summary>
	public static void LookTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Look);
	}

	/// <summary>Shakes the object's position by amount (in its own axes) in a decaying oscillation back to where it was.</summary>
	public static void PunchPosition(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Hash("amount", amount, "time", time), Kind.PunchPosition);
	}

	/// <summary>Swells the object's scale by amount in a decaying oscillation back to its scale.</summary>
	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Hash("amount", amount, "time", time), Kind.PunchScale);
	}

	/// <summary>The point at percent (0 to 1) along the Catmull-Rom spline through the path, each span between two nodes taking an equal share.</summary>
	public static Vector3 PointOnPath(Transform[] path, float percent)
	{
		return Interp(ControlPoints(Positions(path)), percent);
	}

	/// <summary>Draws the path as a gizmo; nothing is drawn here.</summary>
	public static void DrawPath(Transform[] path, Color color)
	{
	}

	/// <summary>Draws the path as a gizmo; nothing is drawn here.</summary>
	public static void DrawPath(Vector3[] path, Color color)
	{
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		Hashtable clean = new Hashtable(args.Count);
		foreach (DictionaryEntry entry in args)
		{
			object value = entry.Value;
			if (value is int || value is double || value is long)
				value = Convert.ToSingle(value);
			clean[entry.Key.ToString().ToLowerInvariant()] = value;
		}
		iTween tween = target.AddComponent<iTween>();
		tween.args = clean;
		tween.kind = kind;
		tween.tweenName = clean["name"] as string;
	}
	#endregion

	#region The tween
	void Start()
	{
		if (!ResolveConflicts())
			return;
		easeType = ReadEase(args["easetype"]);
		loopType = args["looptype"] is LoopType ? (LoopType)args["looptype"] : args["looptype"] is string ? (LoopType)Enum.Parse(typeof(LoopType), (string)args["looptype"], true) : LoopType.none;
		time = args["time"] is float ? (float)args["time"] : 1f;
		switch (kind)
		{
			case Kind.Move:
				Vector3[] path = args["path"] is Transform[] ? Positions((Transform[])args["path"]) : (Vector3[])((Vector3[])args["path"]).Clone();
				if (transform.position != path[0])
				{
					Vector3[] plotted = new Vector3[path.Length + 1];
					plotted[0] = transform.position;
					Array.Copy(path, 0, plotted, 1, path.Length);
					path = plotted;
				}
				spline = ControlPoints(path);
				if (args["speed"] is float)
					time = SplineLength(spline, path.Length * 20) / (float)args["speed"];
				break;
			case Kind.Look:
				fromRotation = toRotation = transform.rotation;
				Vector3 point;
				if (LookPoint(args["looktarget"], out point) && point != transform.position)
					toRotation = Quaternion.LookRotation(point - transform.position, Vector3.up);
				if (args["speed"] is float)
					time = Quaternion.Angle(fromRotation, toRotation) / (float)args["speed"];
				break;
			default:
				amount = (Vector3)args["amount"];
				startScale = transform.localScale;
				lastPunch = Vector3.zero;
				break;
		}
		running = true;
	}

	/// <summary>
	/// As iTween does: a running tween of the same kind with the same arguments keeps going and this one is dropped;
	/// one with other arguments is stopped. Returns whether this one goes ahead.
	/// </summary>
	bool ResolveConflicts()
	{
		foreach (iTween other in GetComponents<iTween>())
		{
			if (other == this || !other.running || other.kind != kind)
				continue;
			bool same = other.args.Count == args.Count;
			foreach (DictionaryEntry entry in args)
				same &= other.args.ContainsKey(entry.Key) && Equals(other.args[entry.Key], entry.Value);
			if (same)
			{
				Destroy(this);
				return false;
			}
			other.running = false;
			Destroy(other);
		}
		return true;
	}

	void Update()
	{
		if (!running)
			return;
		runningTime += Time.deltaTime;
		float percent = time > 0f ? Mathf.Clamp01(runningTime / time) : 1f;
		Apply(reverse ? 1f - percent : percent);
		if (percent < 1f)
			return;
		runningTime = 0f;
		if (loopType == LoopType.loop)
			Apply(0f);
		else if (loopType == LoopType.pingPong)
			reverse = !reverse;
		else
		{
			running = false;
			Destroy(this);
		}
	}

	void Apply(float percent)
	{
		switch (kind)
		{
			case Kind.Move:
				transform.position = Interp(spline, Mathf.Clamp01(Ease(easeType, percent)));
				Vector3 point;
				if (LookPoint(args["looktarget"], out point))
					transform.LookAt(point);
				break;
			case Kind.Look:
				transform.rotation = Quaternion.Slerp(fromRotation, toRotation, Ease(easeType, percent));
				break;
			case Kind.PunchPosition:
				Vector3 punch = amount * Punch(percent);
				transform.Translate(punch - lastPunch, Space.Self);
				lastPunch = punch;
				break;
			case Kind.PunchScale:
				transform.localScale = startScale + amount * Punch(percent);
				break;
		}
	}
	#endregion

	#region Paths and curves
	static Vector3[] Positions(Transform[] path)
	{
		Vector3[] points = new Vector3[path.Length];
		for (int i = 0; i < path.Length; i++)
			points[i] = path[i].position;
		return points;
	}

	static bool LookPoint(object target, out Vector3 point)
	{
		Transform t = target as Transform;
		point = t != null ? t.position : target is Vector3 ? (Vector3)target : Vector3.zero;
		return t != null || target is Vector3;
	}

	/// <summary>The path with a control point added at each end (mirrored, or wrapped when the path is closed), as iTween makes it.</summary>
	static Vector3[] ControlPoints(Vector3[] path)
	{
		Vector3[] pts = new Vector3[path.Length + 2];
		Array.Copy(path, 0, pts, 1, path.Length);
		int n = pts.Length;
		if (path.Length < 2)
			return pts;
		pts[0] = pts[1] + (pts[1] - pts[2]);
		pts[n - 1] = pts[n - 2] + (pts[n - 2] - pts[n - 3]);
		if (pts[1] == pts[n - 2])
		{
			pts[0] = pts[n - 3];
			pts[n - 1] = pts[2];
		}
		return pts;
	}

	/// <summary>The Catmull-Rom spline through the control points at t (0 to 1); each span takes an equal share of t.</summary>
	static Vector3 Interp(Vector3[] pts, float t)
	{
		int sections = pts.Length - 3;
		if (sections < 1)
			return pts[1];
		int current = Math.Max(0, Math.Min((int)Math.Floor(t * sections), sections - 1));
		float u = t * sections - current;
		Vector3 a = pts[current], b = pts[current + 1], c = pts[current + 2], d = pts[current + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}

	static float SplineLength(Vector3[] pts, int steps)
	{
		float length = 0f;
		Vector3 previous = Interp(pts, 0f);
		for (int i = 1; i <= steps; i++)
		{
			Vector3 next = Interp(pts, (float)i / steps);
			length += Vector3.Distance(previous, next);
			previous = next;
		}
		return length;
	}

	/// <summary>iTween's punch: a decaying oscillation that is 0 at the start and the end.</summary>
	static float Punch(float t)
	{
		if (t <= 0f || t >= 1f)
			return 0f;
		return (float)(Math.Pow(2, -10 * t) * Math.Sin(t * 2 * Math.PI / 0.3));
	}

	static EaseType ReadEase(object value)
	{
		if (value is EaseType)
			return (EaseType)value;
		if (value is string)
			return (EaseType)Enum.Parse(typeof(EaseType), (string)value, true);
		return EaseType.easeOutExpo;
	}

	/// <summary>iTween's easing curves, from 0 to 1 over t from 0 to 1 (some overshoot on the way); linear and punch (for which iTween has no curve) are straight.</summary>
	internal static float Ease(EaseType type, float t)
	{
		const float s = 1.70158f, p = 0.3f;
		double pi = Math.PI;
		switch (type)
		{
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return -t * (t - 2f);
			case EaseType.easeInOutQuad: t *= 2f; return t < 1f ? 0.5f * t * t : -0.5f * ((t - 1f) * (t - 3f) - 1f);
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: t -= 1f; return t * t * t + 1f;
			case EaseType.easeInOutCubic: t *= 2f; if (t < 1f) return 0.5f * t * t * t; t -= 2f; return 0.5f * (t * t * t + 2f);
			case EaseType.easeInQuart: return t * t * t * t;
			case EaseType.easeOutQuart: t -= 1f; return -(t * t * t * t - 1f);
			case EaseType.easeInOutQuart: t *= 2f; if (t < 1f) return 0.5f * t * t * t * t; t -= 2f; return -0.5f * (t * t * t * t - 2f);
			case EaseType.easeInQuint: return t * t * t * t * t;
			case EaseType.easeOutQuint: t -= 1f; return t * t * t * t * t + 1f;
			case EaseType.easeInOutQuint: t *= 2f; if (t < 1f) return 0.5f * t * t * t * t * t; t -= 2f; return 0.5f * (t * t * t * t * t + 2f);
			case EaseType.easeInSine: return (float)(1 - Math.Cos(t * pi / 2));
			case EaseType.easeOutSine: return (float)Math.Sin(t * pi / 2);
			case EaseType.easeInOutSine: return (float)(-0.5 * (Math.Cos(pi * t) - 1));
			case EaseType.easeInExpo: return (float)Math.Pow(2, 10 * (t - 1));
			case EaseType.easeOutExpo: return (float)(1 - Math.Pow(2, -10 * t));
			case EaseType.easeInOutExpo: t *= 2f; return t < 1f ? (float)(0.5 * Math.Pow(2, 10 * (t - 1))) : (float)(0.5 * (2 - Math.Pow(2, -10 * (t - 1))));
			case EaseType.easeInCirc: return (float)(1 - Math.Sqrt(1 - t * t));
			case EaseType.easeOutCirc: t -= 1f; return (float)Math.Sqrt(1 - t * t);
			case EaseType.easeInOutCirc: t *= 2f; if (t < 1f) return (float)(-0.5 * (Math.Sqrt(1 - t * t) - 1)); t -= 2f; return (float)(0.5 * (Math.Sqrt(1 - t * t) + 1));
			case EaseType.spring: return (float)((Math.Sin(t * pi * (0.2 + 2.5 * t * t * t)) * Math.Pow(1 - t, 2.2) + t) * (1 + 1.2 * (1 - t)));
			case EaseType.easeInBounce: return 1f - Bounce(1f - t);
			case EaseType.easeOutBounce: return Bounce(t);
			case EaseType.easeInOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) * 0.5f : Bounce(2f * t - 1f) * 0.5f + 0.5f;
			case EaseType.easeInBack: return t * t * ((s + 1f) * t - s);
			case EaseType.easeOutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
			case EaseType.easeInOutBack:
				const float s2 = s * 1.525f;
				t *= 2f;
				if (t < 1f) return 0.5f * (t * t * ((s2 + 1f) * t - s2));
				t -= 2f;
				return 0.5f * (t * t * ((s2 + 1f) * t + s2) + 2f);
			case EaseType.easeInElastic:
				if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
				t -= 1f;
				return (float)(-(Math.Pow(2, 10 * t) * Math.Sin((t - p / 4) * 2 * pi / p)));
			case EaseType.easeOutElastic:
				if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
				return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - p / 4) * 2 * pi / p) + 1);
			case EaseType.easeInOutElastic:
				if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
				t = t * 2f - 1f;
				if (t < 0f) return (float)(-0.5 * Math.Pow(2, 10 * t) * Math.Sin((t - p / 4) * 2 * pi / p));
				return (float)(0.5 * Math.Pow(2, -10 * t) * Math.Sin((t - p / 4) * 2 * pi / p) + 1);
			default: return t;
		}
	}

	static float Bounce(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
	#endregion
}
