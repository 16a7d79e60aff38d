/*
 * Moves the platform's rigidbody on a sine bob 0.4 units either side of its start position. After
 * PlayerHit it sinks toward one unit lower for half a second, then eases back.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody), typeof(Collider))]
public class BobbingPlatform : SuperBehaviour
{
	Vector3 originPos;
	float dipOffset;
	float dipTimer;

	void Start()
	{
		tag = "Entities/BobbingPlatform";
		originPos = pos;

		StartCoroutine(Bobbing());
	}

	public void PlayerHit()
	{
		dipTimer = 0.5f;
	}

	IEnumerator Bobbing()
	{
		// Random phase in 0..10, so separate platforms start at different points of the wave.
		float t = Random.Range(0f, 10f);

		while(true)
		{
			if (dipTimer > 0f)
			{
				dipOffset = Mathf.Lerp(dipOffset, 1f, Time.deltaTime*2f);
				dipTimer -= Time.deltaTime;
			}
			else
				dipOffset = Mathf.Lerp(dipOffset, 0f, Time.deltaTime);

			t += Time.deltaTime;

			rb.MovePosition(originPos + Vector3.down*dipOffset + Vector3.up*Mathf.Sin(t)*0.4f);
			yield return null;
		}
	}
}
