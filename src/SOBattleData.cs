using UnityEngine;

/// <summary>
/// One side of a battle: its stats, gauges and status timers, the passive medals it counts and
/// the effects shown for them.
/// </summary>
public class SOBattleData : ScriptableObject
{
    public float at;
    public float dx;
    public float hp;
    public float hpMax;
    public float dx_time;
    public bool bDefense;

    public float ftime_haste;
    public float ftime_poison;
    public float ftime_stun;
    public float ftime_slow;

    public float[] medalCooltm = new float[3];
    public int attack_again;

    public int m_penet1;
    public int m_penet2;
    public int m_defence;
    public int m_nodemage;
    public int m_poison;
    public int m_slow;
    public int m_stun;
    public int m_anti_poison;
    public int m_anti_stun;
    public int m_anti_slow;
    public int m_double_at;
    public int m_triple_at;
    public int m_drain;

    public int m_effect_penet;
    public int m_effect_nodemage;
    public int m_effect_poisonhit;

    public GameObject egoSlow;
    public GameObject egoPoison;
    public GameObject egoStun;
}
