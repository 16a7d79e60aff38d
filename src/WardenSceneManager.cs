using UnityEngine.SceneManagement;

/// <summary>
/// Static wrapper around SceneManager that also tracks the additive essentials scene.
/// </summary>
public class WardenSceneManager
{
    static bool essentialsLoaded;

    public static string sceneName
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    /// <summary>
    /// Loads a scene by index and requests to unload essentials
    /// </summary>
    public static void LoadScene(int buildIndex, bool nonGameScene = false)
    {
        // For non-game scenes, the player is flagged for deletion and essentials are unloaded
        // before the load starts.
        if (nonGameScene)
        {
            Player.destroyOnLoad = true;
            UnloadEssentials();
        }

        SceneManager.LoadScene(buildIndex);
    }

    /// <summary>
    /// Loads a scene by name and requests to unload essentials
    /// </summary>
    public static void LoadScene(string newSceneName, bool nonGameScene = false)
    {
        if (nonGameScene)
        {
            Player.destroyOnLoad = true;
            UnloadEssentials();
        }

        SceneManager.LoadScene(newSceneName);
    }

    /// <summary>
    /// Reloads the current scene
    /// </summary>
    public static void ReloadScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Unloads the current scene and sets a new scene as the active scene
    /// </summary>
    public static void UnloadScene(string newScene)
    {
        // Capture the old scene before unloading it. newScene must already be loaded, or the scene
        // handle found here is not valid.
        Scene oldScene = SceneManager.GetActiveScene();
        Scene active = SceneManager.GetSceneByName(newScene);

        SceneManager.UnloadScene(oldScene.name);
        SceneManager.SetActiveScene(active);
    }

    /// <summary>
    /// Loads the essentials scene
    /// </summary>
    public static void LoadEssentials()
    {
        // The flag stops a second additive load of essentials. It is set to true even when the
        // scene was already loaded.
        if (!essentialsLoaded)
            SceneManager.LoadScene("scene-essentials", LoadSceneMode.Additive);

        essentialsLoaded = true;
    }

    /// <summary>
    /// Unloads the essentials scene
    /// </summary>
    public static void UnloadEssentials()
    {
        SceneManager.UnloadScene("scene-essentials");
        // Cleared so a later LoadEssentials loads the scene again.
        essentialsLoaded = false;
    }
}
