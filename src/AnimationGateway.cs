/*
 * Records the order in which two trigger zones fire. When one is followed by the other, it turns
 * on the animator on the side just entered and turns off the other.
 */
using UnityEngine;

public class AnimationGateway : SuperBehaviour {

    public TriggerZone outdoorTrigger, indoorTrigger;
    public Animator outdoorAnim, indoorAnim;

    string triggerSequence = string.Empty;
	
	void Update () {
        // The else-if consumes at most one zone per frame. If both are raised together, the indoor
        // zone waits until the next frame.
        if (outdoorTrigger.activated)
        {
            triggerSequence += "1";
            outdoorTrigger.activated = false;
        }
        else if (indoorTrigger.activated)
        {
            triggerSequence += "2";
            indoorTrigger.activated = false;
        }
        // Only the tail is checked, so repeats still match: "1", "1", "2" builds "112", which ends
        // in "12".
        if (triggerSequence.EndsWith("12"))
        {
            indoorAnim.SetTrigger("On");
            outdoorAnim.SetTrigger("Off");
            triggerSequence = string.Empty;
        } else if (triggerSequence.EndsWith("21"))
        {
            outdoorAnim.SetTrigger("On");
            indoorAnim.SetTrigger("Off");
            triggerSequence = string.Empty;
        }
	}
}
