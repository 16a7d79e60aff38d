/*
 * - Handles displaying Lorelog texts to the game screen
*/

using UnityEngine;
using TMPro;
using SolriVia;

public class LoreMenuManager : MonoBehaviour
{

    #region Properties
    /// <summary>
    /// Set by the most recently woken instance; the static DisplayLoreLog goes through it, so one
    /// instance must have run Awake first.
    /// </summary>
    static LoreMenuManager instance;

    public GUI_LoreLog loreGUIPrefab;

    internal UGUIManager.Panel panel;
    TextMeshProUGUI title, body;
    #endregion

    #region Death Methods
    void Awake()
    {
        instance = this;
        panel = new UGUIManager.Panel("NewMenuPanel/LorePanel", null);
        // Title and Body are found by path under this object's transform, so renaming either child
        // breaks setup.
        title = transform.FindChild("LoreDisplay/Title").GetComponent<TextMeshProUGUI>();
        body = transform.FindChild("LoreDisplay/Body").GetComponent<TextMeshProUGUI>();
    }
    #endregion

    #region Public Methods
    public static void DisplayLoreLog(LoreLog log)
    {
        instance.InternalDisplayLoreLog(log);
    }
    #endregion

    #region Private Methods
    void InternalDisplayLoreLog(LoreLog log)
    {
        title.text = log.title;
        body.text = log.body;

        //handle \n substrings (so that we can put multiple lines in 1 json objects
        body.text = body.text.Replace("\\n", "\n");
    }
    #endregion

    #region UI Functions
    public void ClearLog()
    {
        title.text = body.text = string.Empty;
    }
    #endregion
}
