/*
 * Animated popup that awards level points. Show adds addedExps to UserData.exps and saves it at
 * once, then slides the panel in from x -500 to 0. Once it arrives, Update counts the shown total
 * up by one every 0.3 s while a number sprite counts the remaining award down. When none are left,
 * it slides out to x 500, hides itself and calls the callback with 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class MP_ANI_EXP:MonoBehaviour 
{
    [SerializeField]
    Text expText;

    [SerializeField]
    Image numberImage;

    int currentExp;
    int expsget;

    bool expAniStart = false;
    float exptm = 0;
    float chkTM = 0.3f;

    DelegateParamInt conditionCB;
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if(expAniStart)
        {
            exptm -= Time.deltaTime;
            if(exptm<=0)
            {
                // Example: total 4 with award 2 shows 5 with R1 after 0.3 s, then 6 with R0 after
                // 0.6 s, and the slide-out starts at 0.9 s.
                if (expsget>0)
                {
                    expsget--;
                    currentExp++;
                    expText.text = "" + currentExp;
                    string path = "Imgs/ui/R" + expsget;
                    numberImage.sprite = Global.Instance.GetSprite(path);

                    // Adding to the timer instead of resetting it keeps the steps evenly spaced
                    // when a frame overshoots.
                    exptm += chkTM;
                }
                else
                {
                    expAniStart = false;
                    gameObject.transform.localPositionTo(1.0f, Vector3.right * 500).setOnCompleteHandler(x =>
                    {
                        AniEnd();
                    });
                }
            }
        }
	}

    public void Show(DelegateParamInt nextCB,int addedExps)
    {
        conditionCB = nextCB;
        gameObject.SetActive(true);
        currentExp = UserData.exps.GetInt();
        expText.text = "" + currentExp;

        numberImage.gameObject.SetActive(false);
        string path = "Imgs/ui/R" + addedExps;
        numberImage.sprite = Global.Instance.GetSprite(path);

        // The award is saved before the animation, so the stored total already holds it while the
        // count-up plays.
        UserData.exps = UserData.exps.AddEncInt(addedExps); UserData.SaveEXPS();
        expsget = addedExps;

        gameObject.transform.localPosition = Vector3.left * 500;
        gameObject.transform.localPositionTo(1.0f, Vector3.zero).setOnCompleteHandler(x=>
        {
            AniStart();
        });

    }

    void AniStart()
    {
        
        expAniStart = true;
        exptm = chkTM;
        numberImage.gameObject.SetActive(true);
    }

    void AniEnd()
    {
        gameObject.SetActive(false);
        conditionCB.Invoke(0);
    }

}
