using UnityEngine;

/// <summary>
/// A good of the hoglet shop. In userGoodDic nTime is the time left in seconds and onoff tells whether it is worn.
/// </summary>
public class SOGood : ScriptableObject
{
    public int idx;
    public string image;
    public int nPrice;
    public float nTime;
    public int onoff;
    public float prevTime;
}
