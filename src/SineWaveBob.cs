/*
 * Bobs the object vertically around its start position along a sine wave.
 */
using UnityEngine;

public class SineWaveBob : MonoBehaviour 
{
	Vector3 originPos;
	[Range(-10,10)]
	public float intensity = 1;
	[Range(-10,10)]
	public float speed = 1;

	[Range(0,1)]
	public float offset;

	
	void Start () 
	{
		originPos = transform.position;
		// Offset is added to time before speed is applied, so it shifts the wave by offset*2π
		// seconds.
		offset *= Mathf.PI * 2;
	}
	
	
	void Update () 
	{
		transform.position = originPos + Vector3.up * Mathf.Sin((Time.time + offset) * speed) * intensity;
	}
}
