/*
 * Shows the HP, attack and DX stats and lets the player spend banked level points to fill "ball"
 * slots, which turn into permanent stat increases. OnEnable turns raw experience into level points
 * at 100 each, redraws the gauges and texts, and shows or hides the plus buttons. Pressing a plus
 * button calls OnPressed, which spends one point at once; while statIndex stays non-zero, Update
 * repeats IncreaseBall every 0.2 seconds. Each IncreaseBall first runs procBalls, which trades 3
 * HP balls, 3 AT balls or 5 DX balls for +1 in that stat. Releasing the button or running out of
 * points calls finalProc, which stops the repeat and runs procBalls once more half a second later.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class BalloonProfile : MonoBehaviour
{
    [SerializeField]
    GameObject[] hp_balls;

    [SerializeField]
    GameObject[] at_balls;

    [SerializeField]
    GameObject[] dx_balls;

    [SerializeField]
    Text hpText;

    [SerializeField]
    Text atText;

    [SerializeField]
    Text dxText;

    [SerializeField]
    GameObject hpPlusButton;
    [SerializeField]
    GameObject atPlusButton;
    [SerializeField]
    GameObject dxPlusButton;

    [SerializeField]
    Image hpGage;

    [SerializeField]
    Image fpGage;

    [SerializeField]
    Image expGage;

    [SerializeField]
    Text expText;

    [SerializeField]
    GameObject levelPlus;

    /// <summary>
    /// Stat being fed while the button is held: 1 HP, 2 attack, 3 DX. 0 stops the auto-repeat in
    /// Update.
    /// </summary>
    int statIndex;
    /// <summary>
    /// Seconds left before Update spends the next point; IncreaseBall sets it back to 0.2 after
    /// each spend.
    /// </summary>
    float feedTime;

    private void OnEnable()
    {
        drawGUIHP();
        drawGUIAT();
        drawGUIDX();

        fpGage.fillAmount = UserData.fp / 100f ;

        //1 level == 100 exps
        int exp = UserData.experience.GetInt();
        // Whole hundreds of experience move into level points and the rest stays as experience.
        // For example, 250 exp gives 2 points, saves 50 and draws the gauge at 0.5.
        if (exp >= 100)
        {
            int exps = exp / 100;
            exp = exp % 100;
            UserData.experience = exp.ToString().Encrypt(); UserData.SaveExperience();

            UserData.exps = UserData.exps.AddEncInt(exps); UserData.SaveEXPS();
        }
        expGage.fillAmount = exp / 100f;

        int exps_re = UserData.exps.GetInt();
        expText.text = exps_re.ToString();

        
        // With points to spend, the HP and attack buttons show, but the DX button stays hidden
        // once dx has reached EVal.MAX_DX.
        if (exps_re > 0)
        {

            int dx = UserData.dx.GetInt();
            levelPlus.SetActive(true);
            hpPlusButton.SetActive(true);
            atPlusButton.SetActive(true);
            if (dx >= (int)EVal.MAX_DX)
                dxPlusButton.SetActive(false);
            else
            {
                dxPlusButton.SetActive(true);
            }
        }
        else
        {
            levelPlus.SetActive(false);
            hpPlusButton.SetActive(false);
            atPlusButton.SetActive(false);
            dxPlusButton.SetActive(false);
        }
        

        drawBallHP();
        drawBallAT();
        drawBallDX();


    }

    private void OnDisable()
    {
    }

    /// <summary>
    /// Clears all three slots, then lights the first ball_hp of them, so ball_hp must not exceed
    /// the array length.
    /// </summary>
    void drawBallHP()
    {
        for(int i = 0; i < 3; i++ )
        {
            hp_balls[i].SetActive(false);
        }
        for (int i = 0; i < UserData.ball_hp; i++)
        {
            hp_balls[i].SetActive(true);
        }
    }
    void drawBallAT()
    {
        for (int i = 0; i < 3; i++)
        {
            at_balls[i].SetActive(false);
        }
        for (int i = 0; i < UserData.ball_at; i++)
        {
            at_balls[i].SetActive(true);
        }
    }
    /// <summary>
    /// DX has five slots, which matches procBalls converting DX balls five at a time.
    /// </summary>
    void drawBallDX()
    {
        for (int i = 0; i < 5; i++)
        {
            dx_balls[i].SetActive(false);
        }
        for (int i = 0; i < UserData.ball_dx; i++)
        {
            dx_balls[i].SetActive(true);
        }
    }

    
    // Update is called once per frame
    void Update () {
        // Auto-repeat while a button is held: when feedTime runs out, another point is spent, and
        // IncreaseBall restarts the 0.2 s wait only if a point was actually spent.
        if (statIndex > 0)
        {
            feedTime -= Time.deltaTime;
            if(feedTime <= 0 )
            {
                IncreaseBall(statIndex);
            }
        }
	}

    void drawGUIHP()
    {
        int hp = UserData.hp;
        int mhp = UserData.GetHPMax();
        if (hp > mhp)
            hp = mhp;
        hpText.text = hp.ToString() + " / " + mhp.ToString();

        // hp is clamped to mhp first, so the fill stays at or below 1.
        hpGage.fillAmount = (hp *1.0f) / (mhp*1.0f);
    }

    void drawGUIAT()
    {
        int mat_c = UserData.GetAPMax();
        // Attack shows as a range from 80% of the maximum up to the maximum, e.g. max 25 gives "20
        // - 25".
        int mat = (int)(mat_c * 0.8f);

        atText.text = mat.ToString() + " - " + mat_c.ToString();

    }

    void drawGUIDX()
    {
        int dp = UserData.GetDPMax();
        dxText.text = dp.ToString() ;
    }

    /// <summary>
    /// Each stat converts one full set of balls into +1 on its own, then saves and redraws both the
    /// balls and the stat. It is also called by name through Invoke in finalProc, so renaming it
    /// breaks that call.
    /// </summary>
    void procBalls()
    {
        if (UserData.ball_hp >= 3)
        {
            UserData.ball_hp -= 3;
            UserData.SaveBall_hp();
            drawBallHP();

            UserData.hp_max = UserData.hp_max.AddEncInt(1);
            UserData.SaveHPMax();
            drawGUIHP();
        }

        if (UserData.ball_at >= 3)
        {
            UserData.ball_at -= 3;
            UserData.SaveBall_at();
            drawBallAT();

            UserData.at =UserData.at.AddEncInt(1);
            UserData.SaveAT();
            drawGUIAT();
        }

        if (UserData.ball_dx >= 5)
        {
            UserData.ball_dx -= 5;
            UserData.SaveBall_dx();
            drawBallDX();

            UserData.dx = UserData.dx.AddEncInt(1);
            UserData.SaveDX();
            drawGUIDX();
            
            // Reaching the DX cap ends the auto-repeat and hides the DX button; IncreaseBall then
            // sees statIndex 0 and spends nothing.
            int dp = UserData.dx.GetInt();
            if (dp >= (int)EVal.MAX_DX)
            {
                statIndex = 0;
                feedTime = 0;
                dxPlusButton.SetActive(false);
            }
        }

    }
    /// <summary>
    /// Converting full sets before adding a new ball empties the slots first, so a fourth HP ball
    /// is never drawn into a three-slot row.
    /// </summary>
    void IncreaseBall(int stat)
    {
        procBalls();

        if (stat == 3)
        {
            int dp = UserData.dx.GetInt();
            // At the DX cap, pressing DX only runs the final conversion; no point is spent.
            if (dp >= (int)EVal.MAX_DX)
            {
                finalProc();
                dxPlusButton.SetActive(false);
                return;
            }
        }

        // procBalls may have cleared statIndex on reaching the DX cap, and a release may already
        // have stopped the repeat.
        if (statIndex == 0)
            return;

        int exps = UserData.exps.GetInt();
        if (exps > 0)
        {
            expText.text = (exps - 1).ToString();
            UserData.exps = UserData.exps.AddEncInt(-1); UserData.SaveEXPS();

            Sound.Instance.play(SoundName.SOUND_profilePlus);

            if (stat == 1)
            {
                UserData.ball_hp++; UserData.SaveBall_hp();

                drawBallHP();
            }
            else if (stat == 2)
            {
                UserData.ball_at++; UserData.SaveBall_at();

                drawBallAT();
            }
            else if (stat == 3)
            {
                UserData.ball_dx++; UserData.SaveBall_dx();
                drawBallDX();
            }

            // Next repeat comes 0.2 s later.
            feedTime = 0.2f;
        }

        exps = UserData.exps.GetInt();
        // When points are gone, every plus button hides and finalProc schedules the last
        // conversion.
        if (exps <= 0)
        {
            finalProc();
            levelPlus.SetActive(false);
            hpPlusButton.SetActive(false);
            atPlusButton.SetActive(false);
            dxPlusButton.SetActive(false);
        }
    }

    /// <summary>
    /// Called with index 1 to 3 when a plus button is pressed. The first point is spent right away
    /// and later ones come from Update.
    /// </summary>
    public void OnPressed(int index)
    {
        statIndex = index;
        feedTime = 0.2f;


        IncreaseBall(statIndex);

    }

    /// <summary>
    /// Stops the repeat and runs procBalls after 0.5 s, so a ball added on the final step is still
    /// turned into a stat point.
    /// </summary>
    void finalProc()
    {
        statIndex = 0;
        feedTime = 0;
        Invoke("procBalls", 0.5f);
    }

    /// <summary>
    /// The index is ignored; any release stops the repeat.
    /// </summary>
    public void OnRelease(int index)
    {
        finalProc();
    }
}
