using UnityEngine;

/// <summary>
/// A text of the language file.
/// </summary>
public class SOString : ScriptableObject
{
    public int idx;
    public string value;
}
