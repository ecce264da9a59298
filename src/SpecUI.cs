/*
 * Fills a tooltip for one table entry. The where selector picks the table, and any value other
 * than 0, 1 or 2 falls to goods. Each branch sets the name, star count and value text, and the
 * three labels are written together at the end.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tooltip with the spec of a medal (where 0), food (1), item (2) or good (3) of table index key.
/// </summary>
public class SpecUI : MonoBehaviour
{
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text starText;
    [SerializeField]
    private Text valueText;

    public void Show(bool show, Vector3 pos, int where, int key)
    {
        gameObject.SetActive(show);
        // A hidden tooltip returns before any table lookup, so key is not used then.
        if (!show)
            return;

        transform.position = pos;

        string sname = string.Empty;
        int nstar = 0;
        string value = string.Empty;
        if (where == 0)
        {
            SOMedal medal = UserData.MedalDic[key];
            sname = medal.sname;
            nstar = medal.nstar;
            // Only active medals (actpass not 0) add their food points.
            value = medal.medal_attr + " " + medal.value + (medal.actpass != 0 ? " FP " + medal.foodpoint : string.Empty);
        }
        else if (where == 1)
        {
            SOFood food = UserData.FoodDic[key];
            sname = food.sname;
            nstar = food.nstar;
            value = "FP " + food.fp + " EXP " + food.exp;
        }
        else if (where == 2)
        {
            // Items have no value line, so value stays empty.
            SOItem item = UserData.ItemDic[key];
            sname = item.sname;
            nstar = item.nstar;
        }
        else
        {
            SOGood good = UserData.GoodDic[key];
            sname = good.image;
            // Goods have no stars; timed ones show their hours, or the time left when owned.
            value = good.nTime > 0f ? good.nTime + " H" : string.Empty;
            // Owned timed goods replace the hours text. nTime there is in seconds, so 5400 gives
            // "90 min".
            if (UserData.userGoodDic.ContainsKey(key) && good.nTime > 0f)
                value = (int)(UserData.userGoodDic[key].nTime / 60f) + " min";
        }

        nameText.text = sname;
        // One asterisk per star, so nstar 3 gives "***". Goods keep 0 and show none.
        starText.text = new string('*', nstar);
        valueText.text = value;
    }
}
