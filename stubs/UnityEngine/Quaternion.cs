// Stand-in for Unity's UnityEngine.Quaternion: rotations with Unity's conventions (left-handed, Euler order Z, X, Y).
using System;

namespace UnityEngine
{
	/// <summary>
	/// A rotation stored as a unit quaternion (x, y, z, w).
	/// </summary>
	[Serializable]
	public struct Quaternion
	{
		const float kEpsilon = 0.000001f;

		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		/// <summary>
		/// Euler angles in degrees, each in [0, 360): rotating by z about Z, then x about X, then y about Y
		/// gives this rotation.
		/// </summary>
		public Vector3 eulerAngles
		{
			get
			{
				// This is Ry * Rx * Rz: read X and Z off the rotation matrix, then take Y from what is left,
				// which stays exact near gimbal lock (X at +-90 degrees, where Z is set to 0 as Unity does).
				double qx = x, qy = y, qz = z, qw = w;
				double m10 = 2.0 * (qx * qy + qw * qz), m11 = 1.0 - 2.0 * (qx * qx + qz * qz);
				double cosXSqr = m10 * m10 + m11 * m11;
				float ex = (float)Math.Atan2(2.0 * (qw * qx - qy * qz), Math.Sqrt(cosXSqr));
				float ez = cosXSqr > 1e-10 ? (float)Math.Atan2(m10, m11) : 0f;
				Quaternion rest = this
					* new Quaternion(0f, 0f, -(float)Math.Sin(ez * 0.5f), (float)Math.Cos(ez * 0.5f))
					* new Quaternion(-(float)Math.Sin(ex * 0.5f), 0f, 0f, (float)Math.Cos(ex * 0.5f));
				float ey = 2f * (float)Math.Atan2(rest.y, rest.w);
				return new Vector3(WrapDegrees(ex * Mathf.Rad2Deg), WrapDegrees(ey * Mathf.Rad2Deg), WrapDegrees(ez * Mathf.Rad2Deg));
			}
			set
			{
				this = Euler(value);
			}
		}

		/// <summary>Rotation of z degrees about Z, then x about X, then y about Y (Unity's order).</summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			float hx = x * Mathf.Deg2Rad * 0.5f;
			float hy = y * Mathf.Deg2Rad * 0.5f;
			float hz = z * Mathf.Deg2Rad * 0.5f;
			Quaternion qx = new Quaternion((float)Math.Sin(hx), 0f, 0f, (float)Math.Cos(hx));
			Quaternion qy = new Quaternion(0f, (float)Math.Sin(hy), 0f, (float)Math.Cos(hy));
			Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(hz), (float)Math.Cos(hz));
			return qy * qx * qz;
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		/// <summary>Rotation of angle degrees about axis; identity if the axis is zero.</summary>
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			float mag = axis.magnitude;
			if (mag <= 0.00001f)
				return identity;
			float half = angle * Mathf.Deg2Rad * 0.5f;
			Vector3 v = axis * ((float)Math.Sin(half) / mag);
			return new Quaternion(v.x, v.y, v.z, (float)Math.Cos(half));
		}

		/// <summary>
		/// Rotation whose Z axis points along forward and Y axis lies towards upwards, as Unity's;
		/// identity for a zero forward.
		/// </summary>
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			float mag = forward.magnitude;
			if (mag < 0.00001f)
				return identity;
			Vector3 zAxis = forward / mag;
			Vector3 xAxis = Vector3.Cross(upwards, zAxis);
			float xMag = xAxis.magnitude;
			if (xMag < 0.00001f)
				return FromToRotation(new Vector3(0f, 0f, 1f), zAxis);
			xAxis = xAxis / xMag;
			Vector3 yAxis = Vector3.Cross(zAxis, xAxis);
			return FromBasis(xAxis, yAxis, zAxis);
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			float sqrNorm = Dot(rotation, rotation);
			if (sqrNorm < float.Epsilon)
				return identity;
			return new Quaternion(-rotation.x / sqrNorm, -rotation.y / sqrNorm, -rotation.z / sqrNorm, rotation.w / sqrNorm);
		}

		public static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		/// <summary>Angle in degrees (0..180) between two rotations.</summary>
		public static float Angle(Quaternion a, Quaternion b)
		{
			float dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
			return dot > 1f - kEpsilon ? 0f : (float)Math.Acos(dot) * 2f * Mathf.Rad2Deg;
		}

		/// <summary>Spherical interpolation along the shorter arc; t is clamped to 0..1.</summary>
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			return SlerpUnclamped(a, b, Mathf.Clamp01(t));
		}

		/// <summary>Turns from towards to by at most maxDegreesDelta degrees (a negative value turns away).</summary>
		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
		{
			float angle = Angle(from, to);
			if (angle == 0f)
				return to;
			return SlerpUnclamped(from, to, Math.Min(1f, maxDegreesDelta / angle));
		}

		static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			float dot = Dot(a, b);
			if (dot < 0f)
			{
				dot = -dot;
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			}
			float wa, wb;
			if (dot < 0.95f)
			{
				double angle = Math.Acos(dot);
				double invSin = 1.0 / Math.Sin(angle);
				wa = (float)(Math.Sin(angle * (1.0 - t)) * invSin);
				wb = (float)(Math.Sin(angle * t) * invSin);
			}
			else
			{
				// Nearly parallel: normalized linear interpolation.
				wa = 1f - t;
				wb = t;
			}
			return Normalized(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
		}

		// Shortest rotation turning unit vector from onto unit vector to (opposite vectors: half a turn, axis as Unity picks it).
		static Quaternion FromToRotation(Vector3 from, Vector3 to)
		{
			float dot = Vector3.Dot(from, to);
			if (dot < -0.999999f)
			{
				Vector3 a = new Vector3(Math.Abs(from.x), Math.Abs(from.y), Math.Abs(from.z));
				Vector3 helper = a.x < a.y
					? (a.x < a.z ? new Vector3(1f, 0f, 0f) : new Vector3(0f, 0f, 1f))
					: (a.y < a.z ? new Vector3(0f, 1f, 0f) : new Vector3(0f, 0f, 1f));
				Vector3 axis = Vector3.Cross(from, helper).normalized;
				return new Quaternion(axis.x, axis.y, axis.z, 0f);
			}
			Vector3 c = Vector3.Cross(from, to);
			return Normalized(new Quaternion(c.x, c.y, c.z, 1f + dot));
		}

		// Rotation taking the world axes to the orthonormal axes given (the columns of a rotation matrix).
		static Quaternion FromBasis(Vector3 xAxis, Vector3 yAxis, Vector3 zAxis)
		{
			float[,] m =
			{
				{ xAxis.x, yAxis.x, zAxis.x },
				{ xAxis.y, yAxis.y, zAxis.y },
				{ xAxis.z, yAxis.z, zAxis.z }
			};
			float trace = m[0, 0] + m[1, 1] + m[2, 2];
			if (trace > 0f)
			{
				float root = (float)Math.Sqrt(trace + 1f);
				float s = 0.5f / root;
				return Normalized(new Quaternion((m[2, 1] - m[1, 2]) * s, (m[0, 2] - m[2, 0]) * s, (m[1, 0] - m[0, 1]) * s, 0.5f * root));
			}
			int i = 0;
			if (m[1, 1] > m[0, 0])
				i = 1;
			if (m[2, 2] > m[i, i])
				i = 2;
			int j = (i + 1) % 3;
			int k = (j + 1) % 3;
			float[] q = new float[3];
			float r = (float)Math.Sqrt(m[i, i] - m[j, j] - m[k, k] + 1f);
			q[i] = 0.5f * r;
			r = 0.5f / r;
			q[j] = (m[j, i] + m[i, j]) * r;
			q[k] = (m[k, i] + m[i, k]) * r;
			return Normalized(new Quaternion(q[0], q[1], q[2], (m[k, j] - m[j, k]) * r));
		}

		static Quaternion Normalized(Quaternion q)
		{
			float mag = (float)Math.Sqrt(Dot(q, q));
			if (mag < float.Epsilon)
				return identity;
			return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
		}

		static float WrapDegrees(float degrees)
		{
			degrees %= 360f;
			if (degrees <= 0f)
				degrees += 360f;
			return degrees >= 360f ? 0f : degrees;
		}

		/// <summary>Composition: rotating by the result is rotating by rhs, then by lhs.</summary>
		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		/// <summary>Rotates the point (or direction) by the rotation.</summary>
		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			float x2 = rotation.x * 2f, y2 = rotation.y * 2f, z2 = rotation.z * 2f;
			float xx = rotation.x * x2, yy = rotation.y * y2, zz = rotation.z * z2;
			float xy = rotation.x * y2, xz = rotation.x * z2, yz = rotation.y * z2;
			float wx = rotation.w * x2, wy = rotation.w * y2, wz = rotation.w * z2;
			return new Vector3(
				(1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
				(xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z,
				(xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z);
		}

		/// <summary>True if the rotations are (almost) the same, as Unity: dot product above 1 - 1e-6.</summary>
		public static bool operator ==(Quaternion lhs, Quaternion rhs)
		{
			return Dot(lhs, rhs) > 1f - kEpsilon;
		}

		public static bool operator !=(Quaternion lhs, Quaternion rhs)
		{
			return !(lhs == rhs);
		}
	}
}
