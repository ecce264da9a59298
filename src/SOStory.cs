using UnityEngine;

/// <summary>
/// One step of a story: its command, string ids, and the steps that yes and no lead to.
/// </summary>
public class SOStory : ScriptableObject
{
    public int idx;
    public int storyid;
    public int nIndex;
    public string nCommand;
    public int comidx;
    public int comidx2;
    public string nImg;
    public int nDir;
    public int nYes;
    public int nNo;
    public string nAniAI;
    public string nAniUser;
}
