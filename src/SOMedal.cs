using UnityEngine;

/// <summary>
/// A medal: passive (actpass 0) or active, with its attribute and value.
/// </summary>
public class SOMedal : ScriptableObject
{
    public int idx;
    public string sname;
    public int actpass;
    public string image;
    public int nstar;
    public EMedalAttr medal_attr;
    public int value;
    public int cooldown;
    public int foodpoint;
}
