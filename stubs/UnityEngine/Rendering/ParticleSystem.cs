// Stand-in for Unity's UnityEngine.ParticleSystem (with its EmissionModule and MinMaxCurve): emission settings and emitted counts kept, nothing drawn.
using System;

namespace UnityEngine
{
	/// <summary>Draws no particles; counts those emitted and keeps the emission settings and start colour.</summary>
	public class ParticleSystem : Component
	{
		/// <summary>Particles emitted by Emit calls.</summary>
		[NonSerialized] internal int emitted;
		internal bool emissionEnabled = true;
		internal MinMaxCurve emissionRate = new MinMaxCurve(10f);

		public Color startColor { get; set; } = Color.white;

		/// <summary>A view of the emission settings that writes through to this system.</summary>
		public EmissionModule emission
		{
			get { return new EmissionModule(this); }
		}

		public void Emit(int count)
		{
			emitted += count;
		}

		/// <summary>The emission settings of a system; a copy still changes the system it came from.</summary>
		public struct EmissionModule
		{
			readonly ParticleSystem system;

			internal EmissionModule(ParticleSystem system)
			{
				this.system = system;
			}

			public bool enabled
			{
				get { return system.emissionEnabled; }
				set { system.emissionEnabled = value; }
			}

			/// <summary>Particles emitted a second.</summary>
			public MinMaxCurve rate
			{
				get { return system.emissionRate; }
				set { system.emissionRate = value; }
			}
		}

		/// <summary>A value that is a constant or picked between two constants.</summary>
		[Serializable]
		public struct MinMaxCurve
		{
			internal readonly float constantMin, constantMax;

			public MinMaxCurve(float constant)
			{
				constantMin = constantMax = constant;
			}

			public MinMaxCurve(float min, float max)
			{
				constantMin = min;
				constantMax = max;
			}
		}
	}
}
