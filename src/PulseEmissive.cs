/*
 * Cycles a renderer's emissive tint and strength along pulseCurve between hotCol and coolCol.
 */
using UnityEngine;

public class PulseEmissive : MonoBehaviour
{
	public AnimationCurve pulseCurve;
	public Color hotCol;
	public Color coolCol;
	public float pulseSpeed;

	float timer;
	Renderer ren;
	Color tempCol;

	// Use this for initialization
	void Start()
	{
		ren = transform.GetComponent<Renderer>();
		// A random start phase keeps several pulsing objects out of step.
		timer = Random.Range (0f, 1f);

	}

	// Update is called once per frame
	void Update ()
	{
		timer += Time.deltaTime * pulseSpeed;
		tempCol = Color.Lerp(hotCol,coolCol,pulseCurve.Evaluate(timer));
		// Renderer.material gives this renderer its own material copy, so the tint does not change
		// shared materials.
		ren.material.SetColor("_EmissiveTint", tempCol);
		ren.material.SetFloat("_EmissiveStr", (pulseCurve.Evaluate(timer))*0.5f);
	}
}
