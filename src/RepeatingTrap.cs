/*
 * While activated, fires its traps every triggerInterval seconds, and with a positive maxDuration
 * it calls Deactivate after that long.
 */
using UnityEngine;

public class RepeatingTrap : Trap {
	[Tooltip("The max time the trap can repeat for, set to 0 to make infinite)")]
	public float maxDuration;
	[Range(0.01f, 100f)]
	[Tooltip("The interval at which it will trigger all attached traps.")]
	public float triggerInterval = 5;
	[Tooltip("List of traps to be repeated.")]
	public Trap[] traps;

	float intervalTimer;
	float durationTimer;

	bool limitedDuration = true;

	void Start () {
		durationTimer = maxDuration;

		if(this.maxDuration <= 0){
			limitedDuration = false;
		}
	}

	void Update () {
		if(this.activated){
			if(limitedDuration){
				if(durationTimer <= 0){
					durationTimer = maxDuration;
					Deactivate ();
				}else{
					durationTimer -= Time.deltaTime;
				}
			}

			// intervalTimer starts at 0, so the traps fire on the first frame of activation, and
			// stopping leaves it mid-countdown. Example: an interval of 5 and a duration of 12
			// fire near 0, 5 and 10 s, then Deactivate is called near 12 s.
			if(intervalTimer <= 0){
				intervalTimer = triggerInterval;

				foreach (var t in traps) {
					t.Activate();
				}

			}else{
				intervalTimer -= Time.deltaTime;
			}
		}
	}
}
