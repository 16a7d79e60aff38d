using UnityEngine;

/// <summary>
/// An entry of the lore menu's list of lore logs.
/// </summary>
public class GUI_LoreLog : MonoBehaviour
{
}
