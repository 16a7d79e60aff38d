using UnityEngine;


/// <summary>
/// Fades a light toward lightIntensity or zero; startOff decides which direction Activate takes.
/// </summary>
public class FadeLightTrap : Trap
{
    #region DECLARATIONS

    /// <summary>
    /// The intensity that fading up aims for.
    /// </summary>
    [Tooltip("This float should be set to what you want the light to fade back too.")]
    public float lightIntensity;
    public bool startOff;
    [Tooltip("Leave Blank to use the light this trap is attached too")]
    public Light fadeLight;
    bool fadeUp;
    bool fadeDown;
    [Tooltip("How quickly to fade between on and off intensities")]
    public float fadeSpeed = 0.25f;

    #endregion


    void Start()
    {
        // Assigns the light this script is attached too if no alternative is setup
        if (fadeLight == null)
        {
            fadeLight = GetComponent<Light>();
        }
    }

    /// <summary>
    /// Fade up wins when both flags are set, so a toggle mid-fade may continue the upward fade
    /// first.
    /// </summary>
    void Update()
    {
        // Starts the turning on procedure if fadeUp has been enabled
        if (fadeUp)
        {
            // Raises the lights intensity until it reaches its target amount
            if (fadeLight.intensity < lightIntensity)
            {
                // The last step can overshoot the target by up to one frame's increment.
                fadeLight.intensity += Time.deltaTime * fadeSpeed;
            }
            //Ends procedure once they're target has been hit
            else
            {
                fadeUp = false;
            }
        }
        // Starts the turning off procedure if fadeDown has been enabled
        else if (fadeDown)
        {
            // Lowers the lights intensity until it reaches zero
            if (fadeLight.intensity > 0)
            {
                // Can go slightly below zero on the last step before stopping.
                fadeLight.intensity -= Time.deltaTime * fadeSpeed;
            }
            //Ends procedure once its target
            else
            {
                fadeDown = false;
            }
        }
    }

    public override void Activate()
    {

        // Activate turns the light on for a light that starts off, and fades it out otherwise.
        if (startOff)
        {
            fadeUp = true;
        }
        else
        {
            fadeDown = true;
        }
    }
    public override void Deactivate()
    {
        if (startOff)
        {
            fadeDown = true;
        }
        else
        {
            fadeUp = true;
        }
    }
}
