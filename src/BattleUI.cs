/*
 * Battle HUD with HP, FP and DX gauges and three equipped-medal slots. Show activates the HUD and
 * its bottom bar and loads each equipped medal's sprite as a radial fill image. SetMedal and the
 * SetGage methods then set fill ratios from 0 to 1, by slot index or by side. Hide deactivates
 * both objects.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BattleUI : MonoBehaviour
{
    [SerializeField]
    GameObject bottomGo;

    [SerializeField]
    Image GageHP;

    [SerializeField]
    Image GageFP;

    [SerializeField]
    Image GageDX;

    [SerializeField]
    Image GageHP2;

    [SerializeField]
    Image GageDX2;

    public Image[] equipSlots;

    [SerializeField]
    GameObject LockButton1;

    [SerializeField]
    GameObject LockButton2;


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Show()
    {
        bottomGo.SetActive(true);

        gameObject.SetActive(true);

        for (int i = 0; i < 3; i++)
        {
            // A slot value of 0 or more hides the slot's first child; a negative value leaves it
            // visible.
            if (equipSlots[i].transform.childCount > 0 && UserData.medalSlot[i] >= 0)
                equipSlots[i].transform.GetChild(0).gameObject.SetActive(false);

            // Only positive values stand for a medal. The value indexes userMedalDic to get a
            // medal key, and that key finds the SOMedal whose image name builds the sprite path.
            if (UserData.medalSlot[i] > 0)
            {
                int idx = UserData.medalSlot[i];
                int key = UserData.userMedalDic[idx];
                SOMedal medal = UserData.MedalDic[key];

                string path = "Imgs/items/medal/" + medal.image;


                equipSlots[i].sprite = Global.Instance.GetSprite(path);
                // Radial fill lets SetMedal draw a partial circular sweep; it starts full.
                equipSlots[i].fillMethod = Image.FillMethod.Radial360;
                equipSlots[i].type = Image.Type.Filled;
                equipSlots[i].fillAmount = 1.0f;

            }
        }

    }

    public void Hide()
    {
        bottomGo.SetActive(false);
        gameObject.SetActive(false);
    }

    public void SetMedal(int idx, float ratio)
    {
        equipSlots[idx].fillAmount = ratio;
    }

    /// <summary>
    /// who 0 sets the first gauge and any other value sets the second; SetGageHP below works the
    /// same way.
    /// </summary>
    public void SetGageDX(int who, float ratio)
    {
        if (who == 0)
            GageDX.fillAmount = ratio;
        else
            GageDX2.fillAmount = ratio;

    }

    public void SetGageHP(int who, float ratio)
    {
        if (who == 0)
            GageHP.fillAmount = ratio;
        else
            GageHP2.fillAmount = ratio;

    }

    public void SetGageFP(float ratio)
    {
        GageFP.fillAmount = ratio;
    }

}
