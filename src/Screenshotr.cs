/*
 * Saves a PNG screenshot when Scroll Lock or Pause is released, or after TakeScreenshot is called.
 * Because of ExecuteInEditMode, this also works in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Screenshotr : WardenBehaviour 
{
	/// <summary>
	/// Static, so TakeScreenshot needs no instance; the next enabled instance's Update consumes it.
	/// </summary>
	static bool takeScreenshot = false;

	public string fileName = "Warden";

	void Update()
	{
		if (Input.GetKeyUp(KeyCode.ScrollLock) || Input.GetKeyUp(KeyCode.Pause))
			takeScreenshot = true;

		if (takeScreenshot)
		{
			takeScreenshot = false;
			// The name has the form fileName_day-month-year-hour.minute.second.png, with numbers
			// not zero-padded.
			Application.CaptureScreenshot(fileName + "_" + System.DateTime.Now.Date.Day + "-" + System.DateTime.Now.Date.Month + "-" + System.DateTime.Now.Date.Year + "-" + System.DateTime.Now.TimeOfDay.Hours + "." + System.DateTime.Now.TimeOfDay.Minutes + "." + System.DateTime.Now.TimeOfDay.Seconds  +  ".png");
		}
	}

	public static void TakeScreenshot()
	{
		takeScreenshot = true;
	}
}
