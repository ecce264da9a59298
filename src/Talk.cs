using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The speech bubble of a story step, on side who (0 or 1). TEXT_SEL asks yes or no, the other
/// texts wait for one tap; the answer goes to PanelBattle.OnClickTalk.
/// </summary>
public class Talk : MonoBehaviour
{
    [SerializeField]
    private GameObject[] bubbles;
    [SerializeField]
    private Text[] texts;
    [SerializeField]
    private GameObject selectGo;

    bool bSelect;

    public void Show(int who, string command, int comidx, int comidx2)
    {
        gameObject.SetActive(true);
        bSelect = command.Contains("TEXT_SEL");

        string str = UserData.GetString(comidx);
        if (comidx2 != 0)
            str += "\n" + UserData.GetString(comidx2);

        for (int i = 0; i < bubbles.Length; i++)
        {
            bubbles[i].SetActive(i == who);
        }
        texts[who].text = str;
        selectGo.SetActive(bSelect);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnClick()
    {
        if (bSelect)
            return;
        PanelBattle.Instance.OnClickTalk(0);
    }

    public void OnClickYes()
    {
        PanelBattle.Instance.OnClickTalk(0);
    }

    public void OnClickNo()
    {
        PanelBattle.Instance.OnClickTalk(1);
    }
}
