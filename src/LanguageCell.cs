/*
 * One selectable entry in a language list. Show stores the key and the label, and OnPointerClick
 * writes the key to UserData.myLanguage. Every frame each cell recolours itself: black on white
 * when its key matches the current language, red on black otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LanguageCell : MonoBehaviour,IPointerDownHandler,IPointerUpHandler {
    public Text languageText;
    public Image bgImage;
    SystemLanguage sysLanguage;
    public string keyword = string.Empty;

	// Update is called once per frame
	void Update () {
        if(UserData.myLanguage == keyword)
        {
            languageText.color = Color.black;
            bgImage.color = Color.white;
        }
        else
        {
            languageText.color = Color.red;
            bgImage.color = Color.black;
        }
	}

    /// <summary>
    /// Not part of the pointer interfaces, so it runs only when hooked to a UI event.
    /// </summary>
    public void OnPointerClick()
    {
         UserData.myLanguage = keyword;
        Debug.Log("OnPointerClick : " + UserData.myLanguage);
    }



    public void Show(string key,SystemLanguage sysLan, string lan)
    {
        keyword = key;
        sysLanguage = sysLan;
        languageText.text = lan;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }
}
