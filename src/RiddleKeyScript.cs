/*
 * A key that sends the character shown on its TextMesh to the parent RiddleKeyboardScript 0.75 s
 * after activation.
 */
using UnityEngine;

public class RiddleKeyScript : Trap {
    public AnimationCurve glowCurve;

    private RiddleKeyboardScript keyboard;
    private TextMesh tm;
    private string myChar;
    private Material tileMat;

    /// <summary>
    /// Seconds since the last press, fed to glowCurve each frame; starting at 1 and resetting to 0
    /// on a press replays the glow from the curve's start.
    /// </summary>
    float t = 1f;

	void Start () {
        keyboard = GetComponentInParent<RiddleKeyboardScript> ();
        tm = GetComponentInChildren<TextMesh> ();
        myChar = tm.text;
        tileMat = transform.FindChild("RiddleTile").GetComponent<Renderer>().material;
	}

    void Update () {
        tileMat.SetFloat ("_EmissiveStr", glowCurve.Evaluate(t));
        t += Time.deltaTime;
    }
	
	public override void Activate () {
        base.Activate ();
        StartCoroutine(Operating());
    }

    System.Collections.IEnumerator Operating() {
        yield return new WaitForSeconds (0.75f);
        keyboard.AddChar (myChar);
        t = 0f;
    }
}
