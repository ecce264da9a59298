/*
 * Drives the title screen. Start plays the main music and builds a language cell for each
 * SystemLanguage value, and a click moves on through the close-open transition. The settings
 * overlay saves the language and reloads strings when the language changed while it was open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class PanelIntro : MonoBehaviour
{
    public GameObject ImageTitle;
    public GameObject Text;

    public PanelPlay panelPlay;
    public PanelStory panelStory;
    public PanelPuzzle panelPuzzle;

    public GameObject settingBG;
    public GameObject prefab;
    public GameObject content;

    private List<LanguageCell> listLanguage = new List<LanguageCell>();

    private string prevLanguage = string.Empty;

    void Start()
    {
        Sound.Instance.playBGM(SoundName.BGM_main);

        // Unknown serves as the upper bound, so every SystemLanguage value numbered below it gets
        // a cell and Unknown itself does not.
        int count = (int)SystemLanguage.Unknown;
        for (int i = 0; i < count; ++i)
        {
            SystemLanguage sys = (SystemLanguage)i; 
            string keyword = UserData.GetLanguageKeyword(sys);
            createLanguageCell(keyword, sys.ToString(), sys);
        }
    }

    private void createLanguageCell(string key, string lan, SystemLanguage sysLan)
    {
        var go = GameObject.Instantiate(prefab);
        go.transform.SetParent(content.transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;

        var cell = go.GetComponent<LanguageCell>();
        cell.Show(key, sysLan, lan);
        listLanguage.Add(cell);
    }

    void Update()
    {
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void OnClickLeaderboard()
    {
        MyGooglePlayServiceManager.Instance.ShowLeaderboardUI();
    }

    public void OnClick()
    {
        // Clicks are ignored until the prompt text is visible.
        if(!Text.activeSelf)
        {
            return;
        }
        // The first click ever marks the story as seen and opens the story panel; later clicks go
        // straight to play.
        if(UserData.bIntroStory)
        {
            Global.Instance.CallCloseOpen(CloseOpenPlay);
        }
        else
        {
            UserData.bIntroStory = true;
            Global.Instance.CallCloseOpen(CloseOpenStory);
        }
    }

    private void CloseOpenPlay()
    {
        gameObject.SetActive(false);
        panelPlay.Show();
    }

    private void CloseOpenStory()
    {
        gameObject.SetActive(false);
        panelStory.Show();
    }

    public void OnClickSetting()
    {
        settingBG.SetActive(true);
        // Remembered so that closing the overlay can tell whether the language changed.
        prevLanguage = UserData.myLanguage;
    }

    public void OnClickSettingOut()
    {
        settingBG.SetActive(false);
        if(prevLanguage != UserData.myLanguage)
        {
            UserData.SaveLanguage(UserData.myLanguage);
            UserData.LoadString();
        }
    }
}
