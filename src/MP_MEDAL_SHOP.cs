/*
 * Show only stores the callback and activates the panel, and each buy button passes its own star.
 * A buy checks the decoded acorn count, spends the price and saves it, then draws a random medal
 * of that star and adds it to the owned medals before hiding the panel and calling back 0.
 */
using UnityEngine;

/// <summary>
/// Sells a random medal of the chosen star for EConstDotory.MedalOpen acorns. A purchase calls back
/// 0, close calls back 1.
/// </summary>
public class MP_MEDAL_SHOP : MonoBehaviour
{
    DelegateParamInt conditionCB;

    public void Show(DelegateParamInt nextCB)
    {
        conditionCB = nextCB;
        gameObject.SetActive(true);
    }

    public void OnClickBuy(int star)
    {
        int dot = SecurityIII.GetInt(UserData.dotory);
        if (dot < (int)EConstDotory.MedalOpen)
        {
            // The panel stays open and nothing is spent.
            Global.Instance.CallToast(UserData.GetString(2));
            return;
        }

        UserData.dotory = SecurityIII.AddEncInt(UserData.dotory, -(int)EConstDotory.MedalOpen);
        UserData.SaveDotory();

        int medalIndex = UserData.GetRandomMedal_byStar(star);
        UserData.SaveUserMedal(medalIndex);
        Sound.Instance.play(SoundName.SOUND_ITEMoptain);
        Global.Instance.CallToast(UserData.MedalDic[medalIndex].sname);

        gameObject.SetActive(false);
        conditionCB(0);
    }

    public void OnClickClose()
    {
        gameObject.SetActive(false);
        conditionCB(1);
    }
}
