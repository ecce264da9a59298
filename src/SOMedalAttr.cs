using UnityEngine;

/// <summary>
/// A medal attribute of the table json_medal_attr.
/// </summary>
public class SOMedalAttr : ScriptableObject
{
    public int idx;
    public string sname;
    public int value;
}
