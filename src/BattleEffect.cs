/*
 * Plays a short sprite-frame battle effect on a UI Image and reports through a close callback when
 * it is done. Show picks the frame sprites and the playback rate for the effect type, mirrors the
 * object for side 0 and activates it. Update moves a frame clock scaled by ratio and loops the
 * frames until the duration has passed and the last frame is showing, then calls Close. Close
 * passes the GameObject to the callback set with SettingCloseCallback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleEffect : MonoBehaviour
{
    public Image image;
    /// <summary>
    /// Frames of the current effect, filled by Show; Update indexes it modulo its count, so it must
    /// not be empty while the object is active.
    /// </summary>
    List<Sprite> list = new List<Sprite>();
    /// <summary>
    /// Frame clock: seconds times ratio, and its integer part is the frame index.
    /// </summary>
    float etime = 0;
    float duration;
    /// <summary>
    /// Frames per second of the current effect.
    /// </summary>
    float ratio = 1.0f;
    int maxframe;

    CloseDelegate m_closeObjectCB;

    // Use this for initialization
    void Start()
    {

    }

    void OnDisable()
    {
        list.Clear();
        // activeSelf is still true when the object is disabled because a parent went inactive, and
        // in that case the close callback is still raised.
        if (gameObject.activeSelf)
            Close();
    }

    public void Close()
    {
        if (m_closeObjectCB != null)
            m_closeObjectCB(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (!gameObject.activeSelf)
            return;

        etime += Time.deltaTime * ratio;
        // Frames loop, e.g. with 3 frames an etime of 3.4 shows frame 0 again.
        int idx = (int)etime;
        idx = idx % list.Count;
        image.sprite = list[idx];
        // duration is compared with the scaled clock, so it counts frames and not seconds. Closing
        // also waits for the last frame, so a cycle is never cut off mid-way.
        if (etime > duration && idx + 1 >= list.Count)
            Close();
    }

    public void Show(int where, EBattleEffect eBateff, float dur)
    {
        // Side 0 turns the effect 180° about Y, mirroring it for that side.
        if (where == 0)
            gameObject.transform.localRotation = Quaternion.Euler(0, 180, 0);
        else
            gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);

        gameObject.SetActive(true);
        duration = dur;
        etime = 0;
        // Frames from a previous effect are dropped before the new ones load.
        list.Clear();
        if (eBateff == EBattleEffect.ActMedal)
        {
            // The active-medal effect runs much faster, at 10 frames per second.
            ratio = 10f;
            for (int i = 1; i <= 6; i++)
            {
                string path = "Imgs/effect/ef_actmedaluse_0" + i;
                Sprite spr = Global.Instance.GetSprite(path);
                list.Add(spr);
            }
        }
        else if (eBateff == EBattleEffect.AttackPenet)
        {
            ratio = 2f;
            for (int i = 1; i <= 3; i++)
            {
                string path = "Imgs/effect/ef_attack_penet_0" + i;
                Sprite spr = Global.Instance.GetSprite(path);
                list.Add(spr);
            }
        }
        else if (eBateff == EBattleEffect.DefendNoDamage)
        {
            ratio = 2f;
            for (int i = 1; i <= 3; i++)
            {
                string path = "Imgs/effect/ef_defend_nodamage_0" + i;
                Sprite spr = Global.Instance.GetSprite(path);
                list.Add(spr);
            }
        }
        else if (eBateff == EBattleEffect.StatusHaste)
        {
            ratio = 2f;
            for (int i = 1; i <= 2; i++)
            {
                string path = "Imgs/effect/ef_status_haste_0" + i;
                Sprite spr = Global.Instance.GetSprite(path);
                list.Add(spr);
            }

        }
        else if (eBateff == EBattleEffect.StatusPoision)
        {
            ratio = 2f;
            for (int i = 1; i <= 3; i++)
            {
                string path = "Imgs/effect/ef_status_poison_0" + i;
                Sprite spr = Global.Instance.GetSprite(path);
                list.Add(spr);
            }

        }
        else if (eBateff == EBattleEffect.StatusPoisionHit)
        {
            ratio = 2f;
            for (int i = 1; i <= 3; i++)
            {
                string path = "Imgs/effect/ef_status_poisonhit_0" + i;
                Sprite spr = Global.Instance.GetSprite(path);
                list.Add(spr);
            }

        }
        else if (eBateff == EBattleEffect.StatusSlow)
        {
            ratio = 2f;
            // Slow has a single frame, so with duration 0 the end check would pass on the first
            // Update. The fallback of 2 frame units keeps it up for about 1 second at ratio 2.
            if (duration == 0)
                duration = 2f;
            string path = "Imgs/effect/ef_status_slow_01";
            Sprite spr = Global.Instance.GetSprite(path);
            list.Add(spr);
        }
        else if (eBateff == EBattleEffect.StatusStun)
        {
            ratio = 2f;
            for (int i = 1; i <= 3; i++)
            {
                string path = "Imgs/effect/ef_status_stun_0" + i;
                Sprite spr = Global.Instance.GetSprite(path);
                list.Add(spr);
            }
        }
    }

    public void SettingCloseCallback(CloseDelegate a_cb)
    {
        m_closeObjectCB = a_cb;
    }

}
