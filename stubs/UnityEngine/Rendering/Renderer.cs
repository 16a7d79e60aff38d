// Stand-in for Unity's UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer and SkinQuality: enabled state and materials kept, nothing drawn.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Draws nothing; keeps enabled and its materials. Reading material or materials first gives the renderer its own
	/// copies of the materials it shares (or one new material if it has none), as Unity instantiates them.
	/// </summary>
	public class Renderer : Component
	{
		/// <summary>The materials as assigned (shared with clones); never changed in place.</summary>
		Material[] assigned = new Material[0];
		[NonSerialized] bool ownsMaterials;

		public bool enabled { get; set; } = true;

		/// <summary>True while enabled on a live object (no culling is done).</summary>
		public bool isVisible
		{
			get { return enabled && !destroyed && owner != null && owner.isLive; }
		}

		/// <summary>The first material.</summary>
		public Material material
		{
			get { return materials[0]; }
			set
			{
				Material[] changed = assigned.Length == 0 ? new Material[1] : (Material[])assigned.Clone();
				changed[0] = value;
				assigned = changed;
				ownsMaterials = true;
			}
		}

		/// <summary>A new array of this renderer's own materials.</summary>
		public Material[] materials
		{
			get
			{
				if (!ownsMaterials)
				{
					Material[] own = new Material[Math.Max(1, assigned.Length)];
					for (int i = 0; i < own.Length; i++)
						own[i] = i < assigned.Length && assigned[i] != null ? new Material(assigned[i]) : new Material("Default-Material (Instance)");
					assigned = own;
					ownsMaterials = true;
				}
				return (Material[])assigned.Clone();
			}
			set
			{
				assigned = (Material[])value.Clone();
				ownsMaterials = true;
			}
		}
	}

	/// <summary>Draws nothing.</summary>
	public class MeshRenderer : Renderer
	{
	}

	/// <summary>Draws nothing; keeps the skinning quality.</summary>
	public class SkinnedMeshRenderer : Renderer
	{
		public SkinQuality quality { get; set; }
	}

	/// <summary>How many bones may affect each vertex.</summary>
	public enum SkinQuality
	{
		/// <summary>The quality settings decide (the default).</summary>
		Auto = 0,
		Bone1 = 1,
		Bone2 = 2,
		Bone4 = 4
	}
}
