/*
 * Sets the time scale back to 1 when the scene starts.
 */
using UnityEngine;

public class ResetTimescale : MonoBehaviour
{
	void Start()
	{
		Time.timeScale = 1;
	}
}
