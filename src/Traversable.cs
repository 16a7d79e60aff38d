/*
 * Labels an off-mesh link as a fixed kind of jump or climb and names the animation for crossing it
 * either way; start, end and activated are read from the OffMeshLink on each access.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(OffMeshLink))]
public class Traversable : MonoBehaviour {
	public enum Types {
		none = -1,
		forward7 = 100,
		forward7Up1 = 105,
		forward7Down1 = 110,
		up2 = 200,
		up3 = 205,
		up5 = 210,
		up7 = 215
	}

	public Types type;

	public Transform start { get { return GetComponent<OffMeshLink>().startTransform; } }
	public Transform end { get { return GetComponent<OffMeshLink>().endTransform; } }
	public bool activated { get { return GetComponent<OffMeshLink>().activated; } }

	private void OnDrawGizmos() {
		if (enabled && start && end) {
			// The middle control point sits one unit above the midpoint, so a link from (0,0,0) to
			// (4,0,0) arcs through (2,1,0).
			Vector3[] controls = { start.position, ((start.position + end.position) / 2) + Vector3.up, end.position };
			iTween.DrawPath(controls, activated ? Color.white : Color.red);
		}
	}

	public bool AtStart(Vector3 pos) { return Vector3.Distance(pos, start.position) < Vector3.Distance(pos, end.position); }

	/// <summary>
	/// fwd true means start to end; sloped kinds swap their up and down names for the reverse, and
	/// none returns null.
	/// </summary>
	public string GetAnimName(bool fwd) {
		switch (type) {
			case Types.forward7: return "JUMP_7F";
			case Types.forward7Up1: return fwd ? "JUMP_7F1U" : "JUMP_7F1D";
			case Types.forward7Down1: return fwd ? "JUMP_7F1D" : "JUMP_7F1U";
			case Types.up2: return fwd ? "CLIMB_1F2U" : "JUMP_1F2D";
			case Types.up3: return fwd ? "CLIMB_1F3U" : "JUMP_1F3D";
			case Types.up5: return fwd ? "CLIMB_1F5U" : "JUMP_1F5D";
			case Types.up7: return fwd ? "CLIMB_1F7U" : "JUMP_1F7D";
		}
		return null;
	}
}
