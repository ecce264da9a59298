using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The intro story of the first start: one page of the language file per tap, from
/// E_STRING.STR_INTRO until the texts run out; then play begins.
/// </summary>
public class PanelStory : MonoBehaviour
{
    [SerializeField]
    private PanelPlay panelPlay;
    [SerializeField]
    private Text storyText;

    int page;

    public void Show()
    {
        gameObject.SetActive(true);
        page = 0;
        storyText.text = UserData.GetString(E_STRING.STR_INTRO);
    }

    public void OnClick()
    {
        // Taps after the last page are ignored while the transition runs.
        if (page < 0)
            return;

        page++;
        string str = UserData.GetString(E_STRING.STR_INTRO + page);
        if (str != null)
        {
            storyText.text = str;
            return;
        }

        page = -1;
        Global.Instance.CallCloseOpen(CloseOpenPlay);
    }

    private void CloseOpenPlay()
    {
        gameObject.SetActive(false);
        panelPlay.Show();
    }
}
