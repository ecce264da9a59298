using UnityEngine;

/// <summary>
/// Animation frames of one enemy: sprite name prefixes and frame counts, keyed by the enemy idx.
/// </summary>
public class SOEnemyAni : ScriptableObject
{
    public int idx;
    public string sname;
    public string idle;
    public int idlecnt;
    public string atk;
    public int atkcnt;
    public string dam;
    public int damcnt;
    public string def;
    public int defcnt;
}
