using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers on numbers, vectors, colours, animators and materials.
/// </summary>
public static class CKExtensionMethods
{
	#region Numbers
	/// <summary>Moves towards the value by at most speed a second.</summary>
	public static float Step(this float from, float to, float speed)
	{
		return Mathf.MoveTowards(from, to, speed * Time.deltaTime);
	}

	public static float Lerp(this float from, float to, float t)
	{
		return Mathf.Lerp(from, to, t);
	}

	public static float Clamp(this float f, float min, float max)
	{
		return Mathf.Clamp(f, min, max);
	}

	public static float Abs(this float f)
	{
		return Mathf.Abs(f);
	}

	public static bool AbsZero(this float f)
	{
		return f == 0f;
	}

	public static bool AbsNonZero(this float f)
	{
		return !f.AbsZero();
	}

	public static bool AbsGreaterThan(this float f, float threshold)
	{
		return Mathf.Abs(f) > threshold;
	}
	#endregion

	#region Vectors and colours
	/// <summary>Moves towards the point by at most the distance.</summary>
	public static Vector3 Step(this Vector3 from, Vector3 to, float speed)
	{
		return Vector3.MoveTowards(from, to, speed);
	}

	/// <summary>The vector on the ground plane (height dropped).</summary>
	public static Vector3 Flat(this Vector3 v)
	{
		return new Vector3(v.x, 0f, v.z);
	}

	public static Vector3 Flatten(this Vector3 v)
	{
		return v.Flat();
	}

	/// <summary>Euler angles kept upright: the yaw alone.</summary>
	public static Vector3 Straight(this Vector3 v)
	{
		return new Vector3(0f, v.y, 0f);
	}

	public static Color LerpTo(this Color from, Color to, float t)
	{
		return Color.Lerp(from, to, t);
	}
	#endregion

	#region Animators and materials
	/// <summary>Moves a layer's weight towards the weight by at most speed a second.</summary>
	public static void StepLayerWeight(this Animator anim, int layer, float weight, float speed)
	{
		anim.SetLayerWeight(layer, anim.GetLayerWeight(layer).Step(weight, speed));
	}

	/// <summary>Damps an angle parameter towards the angle, the short way round.</summary>
	public static void SetFloatAngle(this Animator anim, string name, float value, float dampTime)
	{
		float current = anim.GetFloat(name);
		float delta = ((value - current) % 360f + 540f) % 360f - 180f;
		anim.SetFloat(name, current + delta, dampTime, Time.deltaTime);
	}

	public static void LerpCol(this Material m, string name, Color to, float t)
	{
		m.SetColor(name, Color.Lerp(m.GetColor(name), to, t));
	}

	public static void LerpFloat(this Material m, string name, float to, float t)
	{
		m.SetFloat(name, Mathf.Lerp(m.GetFloat(name), to, t));
	}
	#endregion

	/// <summary>Puts the list in a random order.</summary>
	public static void Shuffle<T>(this List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T swap = list[i];
			list[i] = list[j];
			list[j] = swap;
		}
	}
}
