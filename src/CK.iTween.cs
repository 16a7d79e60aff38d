using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a path from the child transforms and moves or rotates objects along it with iTween.
/// </summary>
[ExecuteInEditMode]
public class SollaTo : MonoBehaviour {
    //Main members
    /// <summary>
    /// The current path.
    /// </summary>
    List<Transform> path = new List<Transform>();
    /// <summary>
    /// Represents the shape of the path between nodes
    /// </summary>
    public iTween.EaseType easeType;
    /// <summary>
    /// What does the path do when it reaches the end?
    /// </summary>
    public iTween.LoopType loopType;

    //Gizmo settings
    /// <summary>
    /// The color of the path gizmo when not selected.
    /// </summary>
    public Color colour;

    /// <summary>
    /// Should the object move at a time, or a speed?
    /// </summary>
    public bool useSpeed;
    /// <summary>
    /// If useSpeed is false, move at a time instead. Speed takes precident.
    /// </summary>
    [HideInInspector, Range(0, 100)]
    public float time;
    /// <summary>
    /// If useSpeed is true, move at a speed instead. Speed takes precident.
    /// </summary>
    [HideInInspector, Range(0, 100)]
    public float speed;

    #region Monobehaviour
    /// <summary>
    /// We use Awake instead of Start because this goes into effect sooner, and we need it on Start for other stuff to work.
    /// </summary>
    void Awake() {
        // Runs in Awake so the path exists before other components read it in Start.
        CalculatePath();
    }
    
    /// <summary>
    /// On creation in editor, initialise some things.
    /// </summary>
    void Reset() {
        // Gives each new path a random opaque gizmo colour so overlapping paths can be told apart.
        colour = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f), 1f);
    }

    /// <summary>
    /// Go through all children in this object and put them together into a path
    /// </summary>
    void CalculatePath() {
        path.Clear();
        path.AddRange(GetComponentsInChildren<Transform>());
        // GetComponentsInChildren includes this object's own transform first, so it is dropped and
        // only the children remain as nodes, in hierarchy order.
        path.RemoveAt(0);
    }

    /// <summary>
    /// External call to get the path information, used by CharacterFlags.
    /// </summary>
    public Transform[] GetPath() {
        // Returns a copy, so changes to the array do not alter the path.
        return path.ToArray();
    }


    /// <summary>
    /// When you need to access the first transform in this path.
    /// </summary>
    public Transform firstPathPoint {
        // Throws if the object has no children.
        get { return path[0]; }
    }
    /// <summary>
    /// When you need to access the last transform in this path.
    /// </summary>
    public Transform lastPathPoint {
        get { return path[path.Count - 1]; }
    }

    /// <summary>
    /// Draw the path in editor and in the game view.
    /// </summary>
    void OnDrawGizmos() {
        // Rebuilt on every gizmo draw so the editor shows moved, added or removed children right
        // away.
        CalculatePath();

        // A line needs at least two nodes.
        if (enabled && path.Count > 1) {
            iTween.DrawPath(path.ToArray(), colour);
        }
    }
    #endregion

    #region External calls
    /// <summary>
    /// Take the character or gameobject and move it according to our path.
    /// </summary>
    /// <param name="go">Character or object to move</param>
    public void MoveTo(GameObject go) {
        // The tween is named after this object, so iTween calls that go by name can reach it; only
        // one of speed or time is passed, depending on useSpeed.
        iTween.MoveTo(go, iTween.Hash("name", name, "path", path.ToArray(), useSpeed ? "speed" : "time", useSpeed ? speed : time, "easetype", easeType, "looptype", loopType));
    }
    /// <summary>
    /// Take the character or gameobject and point it at the last node of our path.
    /// </summary>
    /// <param name="go">Character or object to rotate</param>
    public void LookTo(GameObject go) {
        iTween.LookTo(go, iTween.Hash("name", name, "looktarget", lastPathPoint, useSpeed ? "speed" : "time", useSpeed ? speed : time, "easetype", easeType, "looptype", loopType));
    }

    /// <summary>
    /// Will get a position on the path between 0, the first node, and 1 the last node.
    /// </summary>
    public Vector3 GetPoint(float t) {
        //try extremely hard to not go over/under 1 or 0, that will break stuff
        t = Mathf.Clamp01(t);
        return iTween.PointOnPath(path.ToArray(), t);
    }

    /// <summary>
    /// Works the same as GetPoint, but will return what direction it's facing instead.
    /// </summary>
    /// <param name="t">a value between 0 and 1</param>
    /// <returns></returns>
    public Vector3 GetFacing(float t) {
        t = Mathf.Clamp01(t);
        // The direction comes from a step of 0.001 along the path, not normalised; the value is
        // small and its size follows the path length.
        return (iTween.PointOnPath(path.ToArray(), t + 0.001f)) - (iTween.PointOnPath(path.ToArray(), t));
    }

    public float GetPathLength() {
        // Adds straight-line distances between nodes, so it is the length of the polyline, not of
        // the curve iTween draws. Nodes at (0,0,0), (3,4,0) and (3,4,12) give 5 + 12 = 17.
        float length = 0;
        for (int p = 0; p < path.Count - 1; p++) {
            length += Vector3.Distance(path[p].position, path[p + 1].position);
        }

        return length;
    }
    #endregion
}
