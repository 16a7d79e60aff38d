/*
 * Moves a rigidbody from where it starts toward nodes[0] over time, and can shuttle back and forth
 * with a pause at each end.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[AddComponentMenu("Warden/Trap/Moving Platform")] 
public class MovingPlatform : Trap {

	public Transform[] nodes;
	public float speed = 0.1f;
	public bool startActivated;
	public bool looping;
	public float waitDelay;

	Vector3 lastPos;
	Vector3 destPos;

	int stop;
	float rate;
	float timer;

	void Start(){
		if(startActivated){
			Activate ();
		}



		lastPos = transform.position;

		// stop is 0 at this point, so the first leg heads to nodes[0].
		destPos = nodes[stop].position;
	}

	void Update () {
		if(activated){

			if(timer <= 0){

				// speed is legs per second: with speed 0.1, rate reaches 1 after about 10 seconds.
				rate += Time.deltaTime * speed;

				rb.MovePosition( Vector3.Lerp(lastPos, destPos, rate) );

				if(rate >= 1){
					timer = waitDelay;
					rate = 0;
					// Swapping the ends makes the next leg run back along the same line.
					if(looping){
						destPos = lastPos;
						lastPos = transform.position;
					}else{
						activated = false;
					}
				}

			}else{
				timer -= Time.deltaTime;
			}

		}
	}
		
	public override void Activate (){
		base.Activate ();
		if(GetComponent<AudioSource>()){
			GetComponent<AudioSource>().Play();
		}

	}

	public override void Deactivate (){
		base.Deactivate ();
		if(GetComponent<AudioSource>()){
			GetComponent<AudioSource>().Play();
		}

	}

	void OnTriggerStay(Collider other){
		if(other.tag == "Player"){
			// Only a leg that ends higher lifts a Player-tagged collider, by Time.deltaTime units
			// per call.
			if(destPos.y > lastPos.y){
				other.transform.Translate(Vector3.up * Time.deltaTime); 
			}
		}
	}

}
