/*
 * Component with empty Start and Update methods; it has no runtime effect.
 */
using UnityEngine;

public class ScreenshotController : MonoBehaviour
{
	void Start ()
	{
	}

	void Update ()
	{
	}
}
