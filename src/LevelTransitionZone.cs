/*
 * A trap that, on player entry or external Activate, fades the screen and walks the player out. It
 * records spawn and animation settings on Player, saves, and loads the target level in the
 * background. A loading percentage is shown until zoneOutTime passes, then the new scene is
 * activated.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using System.Collections;
using SolriVia;

public class LevelTransitionZone : Trap
{
    [FormerlySerializedAs("Levels")]
    public eLevels myLevel;
    [Tooltip("Which spawnpoint should I start at in the next level? (Based on names of the spawnpoint objects)")]
    public string spawnPointName;

    [Tooltip("Delete the player after the new level is loaded. Used to go to menu and other non-gameplay scenes.")]
    public bool flagPlayerForDeletion;
    [Tooltip("Should the Warden play a custom animation when leaving this level? Leave blank to use default.")]
    public string playOnExit;
    [Tooltip("Should the Warden play a custom animation when entering the new level? Leave blank to use default.")]
    public string playOnEntry;

    [Tooltip("If flagged player will walk towards the zone center when the transition is activated.")]
    public bool movePlayerIntoZone = true;

    [Tooltip("Change the colour the screen will fade to. Default = black.")]
    public Color curtainColour = Color.black;

    [Tooltip("Must be raised for the below zoneOutTime to be taken into account.")]
    public bool overrideDefaultTime;

    [Range(0.2f, 10)]
    [Tooltip("How long should the fade take before the next level is loaded? Take care increasing as it will take agency away from the player. Default = 2.5")]
    public float zoneOutTime = 2.5f;

    Transform walkToPoint;
    string sceneFileName;

    bool isLoadingLevel;

    void Start()
    {
        // Without a "PlayerPos" child, the player walks toward the zone's own position.
        walkToPoint = transform.FindChild("PlayerPos") ?? transform;
    }

    void OnTriggerEnter(Collider other)
    {
        //Generic player check
        if (other.tag == "Player" && Time.timeSinceLevelLoad > 1f)
        {
            Activate();
        }
    }

    public override void Activate()
    {
        base.Activate();

        // The inspector zoneOutTime is discarded unless overrideDefaultTime is raised.
        if (!overrideDefaultTime)
        {
            zoneOutTime = 2.5f;
        }

        // isLoadingLevel is only ever set to true, so this zone starts its transition at most
        // once.
        if (!isLoadingLevel)
        {
            StartCoroutine(Transition());
        }
    }

    IEnumerator Transition()
    {
        isLoadingLevel = true;

        FadeSFXBetweenLevels.LevelEnd();
        // The curtain closes 0.1 seconds before the scene is activated.
        Curtain.CloseOverTime(zoneOutTime - 0.1f, curtainColour);

        Player.spawnPoint = spawnPointName;
        Player.instance.TransitionOutOfLevel(walkToPoint.position, playOnExit, movePlayerIntoZone);

        Player.instance.targetable = false;
        Player.instance.vulnerable = false;

        if (playOnEntry != string.Empty)
            Player.playOnEntry = playOnEntry;

        if (flagPlayerForDeletion)
            Player.destroyOnLoad = true;

        //Cache the asset name of the scene being loaded
        sceneFileName = LevelManager.GetLevelInfo(myLevel).sceneName;
        // The scene is recorded in the save state before WriteSaveState runs below, so the save
        // points at the new level.
        SaveSystem.state.currentScene = sceneFileName;

        AsyncOperation async = SceneManager.LoadSceneAsync(sceneFileName);

        // While activation is held, isDone stays false and progress stops at 0.9, so the loop
        // below ends through the zoneOutTime check.
        async.allowSceneActivation = false;

        Player.instance.WriteSaveState();

        uGUI.loadingPanel.Show();

        float t = 0;
        float dampedLoadTime = 0;
        string loadingString = LoadLocalizedString.Load(uGUI.loadingString);

        while (!async.isDone)
        {
            t += Time.deltaTime;

            if (t > zoneOutTime)
            {
                break;
            }

            // The target is progress*111, so the held 0.9 reads as 99.9 and is rounded by {1:0} to
            // "100%". The Lerp extension moves the shown value toward it with factor
            // Time.deltaTime*15.
            dampedLoadTime = dampedLoadTime.Lerp(async.progress*111, Time.deltaTime*15);
            uGUI.loadingPanel.text.text = string.Format("{0}...{1:0}%", loadingString, dampedLoadTime);
            yield return null;
        }

        System.GC.Collect();

        // Activation is released right after the wait, whether or not loading has reached its hold
        // point.
        async.allowSceneActivation = true;
    }
}
