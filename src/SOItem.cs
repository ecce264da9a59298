using UnityEngine;

/// <summary>
/// An item of the inventory.
/// </summary>
public class SOItem : ScriptableObject
{
    public int idx;
    public string sname;
    public string image;
    public int nstar;
}
