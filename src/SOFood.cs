using UnityEngine;

/// <summary>
/// A food: eaten for food points (fp) and experience.
/// </summary>
public class SOFood : ScriptableObject
{
    public int idx;
    public string sname;
    public string image;
    public int nstar;
    public int fp;
    public int exp;
}
