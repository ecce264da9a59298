/*
 * Plays the ending sequence from elapsed time. Texts filled from UserData strings 33 onward appear
 * one per second, the image switches to the second sprite at five seconds, and at seven seconds a
 * close-open transition hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelEnding : MonoBehaviour
{
    [SerializeField]
    private Text[] textArray;
    [SerializeField]
    private Sprite endSprite1;
    [SerializeField]
    private Sprite endSprite2;
    [SerializeField]
    private Image image;

    private int index;
    private float etime;

    void Start ()
    {
		
	}

	void Update ()
    {
        etime += Time.deltaTime;

        index = (int)etime;

        if (index >= 1 && index < 5)
        {
            textArray[index - 1].gameObject.SetActive(true);
        }
        else if(index == 5)
        {
            image.sprite = endSprite2;
        }
        else if (index == 7)
        {
            // Jumps elapsed time past every branch, so the transition is requested only once.
            etime += 10f;
            Global.Instance.CallCloseOpen(CloseOpen);
        }
    }

    private void CloseOpen()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        etime = 0f;
        image.sprite = endSprite1;

        for(int i=0; i < textArray.Length; i++)
        {
            textArray[i].text = "" + UserData.GetString(33 + i);
            textArray[i].gameObject.SetActive(false);
        }
    }
}
