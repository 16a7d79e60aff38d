/*
 * Trap that leaves for a scene given by name rather than by level entry. It fades the screen over
 * 0.9 seconds, walks the player out if one exists, records entry settings on Player, and loads the
 * scene one second later. Player entry triggers it only after the level has run three seconds.
 */
using UnityEngine;
using JetBrains.Annotations;

public class NonGameLevelTransition : Trap
{
    public string sceneName;

    [Tooltip("Delete the player after the new level is loaded. Used to go to menu and other non-gameplay scenes.")]
    public bool flagPlayerForDeletion;
    [Tooltip("Should the Warden play a custom animation when leaving this level? Leave blank to use default.")]
    public string playOnExit;
    [Tooltip("Should the Warden play a custom animation when entering the new level? Leave blank to use default.")]
    public string playOnEntry;

    [Tooltip("If flagged player will walk towards the zone center when the transition is activated.")]
    public bool movePlayerIntoZone = true;

    [Tooltip("If flagged the scene will fade out as normal.")]
    public bool fadeCam = true;
    [Tooltip("Change the colour the screen will fade to. Default = black.")]
    public Color curtainColour = Color.black;

    void OnTriggerEnter(Collider other)
    {
        //Generic player check
        if (other.tag == "Player" && Time.timeSinceLevelLoad > 3f)
        {
            BeginTransition();
        }
    }

    public override void Activate()
    {
        // The transition starts before the base Trap activation runs.
        BeginTransition();
        base.Activate();
    }

    void BeginTransition()
    {
        FadeSFXBetweenLevels.LevelEnd();

        if (fadeCam)
            Curtain.CloseOverTime(0.9f, curtainColour);
        // Player.instance may be absent in non-gameplay scenes, so the walk-out is skipped then.
        if (Player.instance)
            Player.instance.TransitionOutOfLevel(transform.position, playOnExit, movePlayerIntoZone);

        if (playOnEntry != string.Empty)
            Player.playOnEntry = playOnEntry;

        if (flagPlayerForDeletion)
            Player.destroyOnLoad = true;

        // One second allows the 0.9-second curtain fade to finish before the load.
        Invoke("LoadLevel", 1);
    }

    [UsedImplicitly]
    void LoadLevel()
    {
        // Passing flagPlayerForDeletion as nonGameScene makes WardenSceneManager also unload the
        // essentials scene and set Player.destroyOnLoad.
        WardenSceneManager.LoadScene(sceneName, flagPlayerForDeletion);
    }
}
