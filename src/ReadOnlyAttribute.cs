using UnityEngine;

/// <summary>
/// Puts a read only field in the inspector but does not allow editing/saving of the value in editor.
/// Use in the below manner:
/// [ReadOnly]
/// public int someValue;
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}
