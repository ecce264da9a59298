using UnityEngine;

/// <summary>
/// An enemy or boss of the table json_enemy.
/// </summary>
public class SOEnemy : ScriptableObject
{
    public int idx;
    public string sname;
    public string npc;
    public int hp;
    public int at;
    public int dx;
    public int defper;
    public int defatk;
    public int exp;
    public int rate;
    public int dietype;
    public string spec;
}
