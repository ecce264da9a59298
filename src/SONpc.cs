using UnityEngine;

/// <summary>
/// An NPC: its story id, whether it fights, and its animation frames.
/// </summary>
public class SONpc : ScriptableObject
{
    public int idx;
    public string sname;
    public int fight;
    public int story;
    public string nImgIdle;
    public int nFrameIdle;
    public string nImgSpeak;
    public int nFrameSpeak;
    public string nImgSurprise;
    public int nFrameSurprise;
}
