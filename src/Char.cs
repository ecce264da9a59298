/*
 * Animates the main character's image with frame sprites from Global, following the behaviour held
 * in Global.Instance.charBehavier. Walking behaviours move the frame clock by the character's
 * velocity. Other animations move by m_speed, fire a one-shot end callback on their last frame,
 * and for idle "feeling" behaviours pick a new random feeling when a loop finishes and no repeats
 * are left. SetAnimation starts a given animation, and Stop and Play freeze and resume Update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Char : MonoBehaviour
{
    public Image image;

    float elTime = 0;
    /// <summary>
    /// Remaining loops of the current feeling; at 0 or below, each finished loop picks a new
    /// feeling.
    /// </summary>
    int repeatCount;

    /// <summary>
    /// Frame count of the current non-walking animation, from GetCharFrame.
    /// </summary>
    int maxFrame;
    float m_speed = 1.0f;

    List<EANIMATION> feelingTable = new List<EANIMATION>();
    List<EANIMATION> runningTable = new List<EANIMATION>();
    bool bStop = false;

    /// <summary>
    /// Scales walk velocity into the walk frame rate.
    /// </summary>
    float ratio = 0.2f;
    DelegateParam0 onEnd;
    // Use this for initialization
    void Start()
    {
        runningTable.Add(EANIMATION.EANI_WALK_RIGHT);
        runningTable.Add(EANIMATION.EANI_WALK_LEFT);
        runningTable.Add(EANIMATION.EANI_WALK_UP);
        runningTable.Add(EANIMATION.EANI_WALK_DOWN);

        feelingTable.Add(EANIMATION.EANI_TENTION);
        feelingTable.Add(EANIMATION.EANI_SLEEP);
        feelingTable.Add(EANIMATION.EANI_YAWN);
        feelingTable.Add(EANIMATION.EANI_DOWNSEE);
        feelingTable.Add(EANIMATION.EANI_KNGKNG);
    }

    // Update is called once per frame
    void Update()
    {
        int idx = 0;
        if (bStop)
            return;
        int eAni = (int)Global.Instance.charBehavier;
        if (runningTable.Contains(Global.Instance.charBehavier))
        {
            // The walk clock is never reset here; the raw growing index goes straight to
            // GetCharSprite.
            elTime += Time.deltaTime * Global.Instance.MainCharVelocity * ratio;
            idx = (int)elTime;
            image.sprite = Global.Instance.GetCharSprite(eAni, idx);
            return;
        }
        else
        {
            elTime += Time.deltaTime * m_speed;
            idx = (int)elTime;
            image.sprite = Global.Instance.GetCharSprite(eAni, idx);

            // The callback is cleared before it is called, so it fires once, and a new callback
            // set by SetAnimation from inside it is kept.
            if (onEnd != null && (idx + 1 >= maxFrame))
            {
                DelegateParam0 cb = onEnd;
                onEnd = null;
                cb();
                return;
            }

            // A feeling counts as finished one frame past the end-callback check (idx equal to
            // maxFrame); the clock then restarts at 0.
            if (feelingTable.Contains(Global.Instance.charBehavier) && (idx + 1 > maxFrame))
            {
                elTime = 0;
                if (repeatCount > 0)
                    repeatCount--;
                if (repeatCount <= 0)
                {
                    SetFeeling();
                }
            }
        }
    }

    public void Stop()
    {
        bStop = true;
    }

    public void Play()
    {
        bStop = false;

    }


    public void SetFeeling()
    {
        m_speed = 1.0f;
        elTime = 0;
        // Integer Random.Range leaves out the upper bound, so any of the five feelings can be
        // chosen.
        int ridx = Random.Range(0, feelingTable.Count);
        int n = UnityEngine.Random.Range(0, feelingTable.Count);

        Global.Instance.charBehavier = feelingTable[ridx];

        maxFrame = Global.Instance.GetCharFrame((int)Global.Instance.charBehavier);

    }

    public void Show()
    {
        Play();
    }

    public void SetAnimation(float speed, EANIMATION ani, DelegateParam0 cbEnd = null)
    {
        m_speed = speed;
        elTime = 0;
        Global.Instance.charBehavier = ani;
        maxFrame = Global.Instance.GetCharFrame((int)Global.Instance.charBehavier);
        onEnd = cbEnd;
    }

}
