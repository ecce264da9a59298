/*
 * Runs one encounter on the battle panel, from the first approach to closing. Show sets up an
 * ordinary enemy, an NPC or a boss. MoveStart and AfterMoveStart then slide the background and
 * scale in the enemy image. enemyShow either steps through a story script with UpdateStory and
 * OnClickTalk, or calls BattleBegin. During a fight, Update calls BattleUpdate every frame: each
 * idle side fills its dx_time gauge up to DXTIME, which starts an attack, and the end of that
 * attack animation calls Hit. Hit rolls medal-based passive modifiers, applies damage and sends a
 * finished fight to the win or lose close path. State lives in this panel's fields, in the two
 * per-fight SOBattleData objects and in static UserData values that are saved as they change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

using UnityEngine.UI;

using Security;

/// <summary>
/// Single panel whose Instance is published in Start. Other panels reach it through Instance, and
/// mini panels report back through OnClickTalk.
/// </summary>
public class PanelBattle : MonoBehaviour {
	//배틀 씬의 메인.
	//배틀전 대화 등 인터렉션이 끝나고 배틀 시작 시 BattleUpdate()로 애니메이션 진행.
	//Enemy와 User는 BattleUpdate 진행간 Attack or Defence -> Hit, 공격자는 '나' 또는 '적'이라고 표현
	//Hit는 '피격'
	//저장 변수는 UserData에서 접근
	
    public static PanelBattle Instance = null;

    /// <summary>
    /// Outcome that EnemyDamageEnd records once the enemy dies. Show resets it to None, and a Win
    /// stops repeated death handling.
    /// </summary>
    private enum EBattleResut
    {
        None = 0,
        Win = 1,
        Lose = 2,
    }

    /// <summary>
    /// Set by Hit the first time either HP reaches zero, and compared there with 0, which is None.
    /// Once set, damage popups stop and the kill count is saved only once.
    /// </summary>
    private enum EResult
    {
        None = 0,
        Win = 1,
        Lose = 2,
    }

    //프리팹에서 가져오는 변수
    [SerializeField]
    private GameObject txtDisplayPrefab;
    [SerializeField]
    private GameObject imageDisplayPrefab;
    
    public SpecUI spec;

    //BattleUI battle이 끝나고 정보를 보여주기 위한 변수
    private BattleUI battleUI;

    //Enemy의 이미지
    [SerializeField]
    private Image enemyImage;

    //대화창
    [SerializeField]
    private Talk talk;

    /// <summary>
    /// Indexed by direction. BattleBegin hides both entries and then shows the one at
    /// battleUIs[direction].
    /// </summary>
    [SerializeField]
    private BattleUI[] battleUIs;//2개(앞서고 있는사람, 뒤서고 있는사람)

    [SerializeField]
    private MP_SHOW_JEWELRY mp_show_jewelry;
    [SerializeField]
    private MP_RULLET mp_rullet;
    [SerializeField]
    private MP_IVT_ITEM mp_ivt_item;
    [SerializeField]
    private MP_IVT_MEDAL mp_ivt_medal;
    [SerializeField]
    private MP_ANI_EXP mp_ani_exp;
    [SerializeField]
    private MP_IVT_FOOD mp_ivt_food;
    [SerializeField]
    private MP_SHOP mp_shop;
    [SerializeField]
    private MP_MEDAL_SHOP mp_medal_shop;
    [SerializeField]
    private MP_IVT_MEDAL_PASS mp_ivt_medal_pass;
    [SerializeField]
    private MP_IVT_ITEM_RAN_ITEM mp_ivt_item_ran_item; //원래 내 아이템이었다가 분해당하고 랜덤 아이템을 받게 되는 아이
    [SerializeField]
    private PanelPuzzle panelPuzzle;

    /// <summary>
    /// Parent of the pooled BattleEffect objects. CleanBattleEffect destroys every child under it.
    /// </summary>
    [SerializeField]
    private GameObject battleEffectRoot;
    [SerializeField]
    private GameObject battleEffectPrefab;

    //배틀
    private int battleType;//배틀하는 종류(에너미,스토리,엔피씨)
    /// <summary>
    /// Index passed to Show. It is used again when a story END step calls SetAniFromEnemy, and
    /// Update treats the value 10 as a special case for when the animation callback fires.
    /// </summary>
    private int enemyIndex;
    private EResult result;

    private float _dxtime = 20.0f;
    /// <summary>
    /// Attack gauge threshold for both sides: 20 + stage + nEnding × 20. For example, stage 3 in
    /// the second cycle (nEnding 1) gives 20 + 3 + 20 = 43, so a side with dx 10 needs about 4.3
    /// seconds of idle time to attack.
    /// </summary>
    private float DXTIME {
        get {
            return _dxtime + UserData.stage + UserData.nEnding * _dxtime; //dxtime은 20초, 단계가 지나면 보스가 쌜라진다
        }
    }

    /// <summary>
    /// Set to ±150 horizontally in MoveStart and kept after the slide. Story reward images use it
    /// as their landing point, dropping from 500 units above it.
    /// </summary>
    private Vector3 moveAmount = Vector3.zero;

    /// <summary>
    /// Enemy image offset. MoveStart uses it as-is for direction 0 and negated for direction 1.
    /// </summary>
    private Vector3 enemyLocalPos = new Vector3(60.0f, 0.0f, 0);

    //애니메이션
    private float enemyTime;
    private int enemyMax;//에너미 프레임의 최대치
    private int userMax;
    /// <summary>
    /// Maps each animation state the current opponent supports to its sprite name prefix.
    /// GetObjSprite returns null for a state with no entry here.
    /// </summary>
    Dictionary<ECHARANI, string> enemyAniDic = new Dictionary<ECHARANI, string>();
    /// <summary>
    /// Frame count for each state in enemyAniDic. Update and GetObjSprite read it with the current
    /// enemyAni, so every state assigned to enemyAni needs an entry.
    /// </summary>
    Dictionary<ECHARANI, int> enemyAniFrameDic = new Dictionary<ECHARANI, int>();

    private ECHARANI _enemyAni;
    /// <summary>
    /// The setter stores the old value in enemyAniPrev. EnemyAttackEnd and EnemyDamageEnd restore
    /// from it, so two assignments in a row lose the earlier state.
    /// </summary>
    private ECHARANI enemyAni {
        get { return _enemyAni; }
        set { enemyAniPrev = _enemyAni; _enemyAni = value; }
    }

    private ECHARANI enemyAniPrev;

    private ECHARANI _userAni;
    /// <summary>
    /// The setter also calls SetUserAnimation, so every assignment restarts the main character's
    /// animation. Assigning Attack is how UserAttackEnd, and through it Hit(0), gets scheduled.
    /// </summary>
    private ECHARANI userAni {
        get { return _userAni; }
        set { userAniPrev = _userAni; _userAni = value; SetUserAnimation(); }
    }

    private ECHARANI userAniPrev;


    //Story 데이터
    private bool bStory;        //스토리 진행중이냐
    /// <summary>
    /// True after SetAniFromEnemy or when the NPC's fight value is nonzero. It decides whether a
    /// story END step starts BattleBegin or closes the panel.
    /// </summary>
    private bool bFight;        //스토리상 전투를 해야하냐
    /// <summary>
    /// Key of the current row in storyDic. It starts at 1 in enemyShow and is moved by OnClickTalk
    /// and the COND branch.
    /// </summary>
    private int storyIndex;     //스토리의 인덱스
    /// <summary>
    /// The current story's rows keyed by nIndex, filled by MakeStory.
    /// </summary>
    Dictionary<int, SOStory> storyDic = new Dictionary<int, SOStory>();

    /// <summary>
    /// 0 when the main character faces Left or Up, else 1. Adding it to a side number modulo 2
    /// turns "user or enemy" into a screen side, for text positions, effects and talk bubbles.
    /// </summary>
    private int direction; //0,1 (0,1 번째 in, Battle positon)

    private SOEnemy enemyData;
    /// <summary>
    /// One-shot callback that Update fires at the end of an enemy animation. Update clears it
    /// before calling it, so the callback can install the next one, as a repeated enemy attack
    /// does.
    /// </summary>
    private DelegateParam0 enemyEndCB;

    /// <summary>
    /// Per-fight combat state created with ScriptableObject.CreateInstance in BattleBegin and
    /// destroyed in OnDisable.
    /// </summary>
    private SOBattleData BattleEnemy;
    private SOBattleData BattleUser;

    private EBattleResut gameResult;

    /// <summary>
    /// Inactive pooled effect objects ready for use. PoolBattleEffectGet removes from it and
    /// PoolBattleEffectClose adds back.
    /// </summary>
    List<GameObject> PoolBattleEffectList = new List<GameObject>();

    // Use this for initialization
    void Start ()
    {
        // Instance is set only here, so callers need this component to have started before they
        // use it.
        Instance = this;
    }

    /// <summary>
    /// Clears the pool list and destroys every child under the root, going from the last index down
    /// because DestroyImmediate removes a child at once and shifts later indices. Show calls this
    /// so a previous fight's effects are gone before BattleBegin builds a new pool.
    /// </summary>
    void CleanBattleEffect()
    {
        PoolBattleEffectList.Clear();
        int nChildCount = battleEffectRoot.transform.childCount;
        if (nChildCount <= 0) return;

        for (int i=nChildCount-1; i>=0; i--){
            GameObject go = battleEffectRoot.transform.GetChild(i).gameObject;
            DestroyImmediate(go);
        }
    }
    /// <summary>
    /// Builds a fixed pool of 20 effects. Each one registers PoolBattleEffectClose, so closing an
    /// effect returns it to the list. The pool never grows: once all 20 are in use,
    /// MakeBattleEffect returns null.
    /// </summary>
    void InitBattleEffect()
    {
        for (int i = 0; i < 20; i++) {
            GameObject go = Instantiate(battleEffectPrefab);
            go.GetComponent<BattleEffect>().SettingCloseCallback(PoolBattleEffectClose);
            // Scale is reset after parenting so the effect keeps unit scale under the root.
            go.transform.parent = battleEffectRoot.transform;
            go.transform.localScale = Vector3.one;
            go.SetActive(false);

            PoolBattleEffectList.Add(go);
        }
    }

    /// <summary>
    /// Destroys the SOBattleData objects that BattleBegin created and clears the fields. Every
    /// close path deactivates this panel, so each fight's data is released when it ends.
    /// </summary>
    void OnDisable()
    {
        if (BattleUser != null) {
            DestroyImmediate(BattleUser);
            BattleUser = null;
        }
        if (BattleEnemy != null) {
            DestroyImmediate(BattleEnemy);
            BattleEnemy = null;
        }
    }

    /// <summary>
    /// Does nothing until BattleBegin has assigned battleUI; the close paths set it back to null.
    /// While a side's animation is Idle, its dx_time grows by deltaTime × modified dx. When dx_time
    /// reaches DXTIME it is clamped there and an attack starts. For the enemy, enemyEndCB is set so
    /// Update calls EnemyAttackEnd at the end of the animation. For the user, the userAni setter
    /// starts the attack animation with UserAttackEnd as its callback.
    /// </summary>
    void BattleUpdate() {

        if (battleUI != null) {
            if (enemyAni == ECHARANI.Idle) {
                float fdx = BattleEnemy.dx;
                // Haste or slow is applied first and stun second. A stunned side gets a rate of 0
                // whatever the haste, so its gauge stays frozen.
                fdx = GetPassiveMicroFDX(1, fdx);
                fdx = GetPassiveDX(1, fdx);
                BattleEnemy.dx_time += Time.deltaTime * fdx;

                // The enemy's gauge can start anywhere from 0 to 80 (set in BattleBegin). Any
                // start at or above DXTIME makes it attack on the first fight frame.
                if (BattleEnemy.dx_time >= DXTIME) {
                    BattleEnemy.dx_time = DXTIME;
                    enemyAni = ECHARANI.Attack;
                    enemyTime = 0;
                    enemyEndCB = EnemyAttackEnd;
                }
                // Gauge slot 1 always shows the enemy and slot 0 the user, each as a 0 to 1
                // fraction of DXTIME.
                battleUI.SetGageDX(1, BattleEnemy.dx_time / DXTIME);//enemy는 1번에 그린다
            }
            if (userAni == ECHARANI.Idle) {
                float fdx = BattleUser.dx;
                fdx = GetPassiveMicroFDX(0, fdx);
                fdx = GetPassiveDX(0, fdx);
                BattleUser.dx_time += Time.deltaTime * fdx;

                if (BattleUser.dx_time >= DXTIME) {
                    BattleUser.dx_time = DXTIME;
                    userAni = ECHARANI.Attack;
                }
                battleUI.SetGageDX(0, BattleUser.dx_time / DXTIME);
            }

            // HP and FP bars are refreshed every frame, even while both sides are busy attacking
            // or defending.
            battleUI.SetGageHP(0, BattleUser.hp / BattleUser.hpMax);
            battleUI.SetGageHP(1, BattleEnemy.hp / BattleEnemy.hpMax);
            // fp is shown as a fraction of 100, the value that NPC index 6 fills it to.
            battleUI.SetGageFP(UserData.fp / 100.0f);

            // Cooldowns and status timers run only while a fight is active, because this point is
            // reached only when battleUI is set.
            medalSlotUpdate();
            updateAttribute();
        }
    }
    /// <summary>
    /// Counts down each positive status timer on both sides by the frame time. A timer can end
    /// slightly below zero, and every check uses &gt; 0, so any non-positive value means the status
    /// is off. The matching effect objects have their own durations.
    /// </summary>
    void updateAttribute() {
        float deltaTime = Time.deltaTime;
        if (BattleUser.ftime_haste > 0) {
            BattleUser.ftime_haste -= deltaTime;
        }
        if (BattleUser.ftime_poison > 0) {
            BattleUser.ftime_poison -= deltaTime;
        }
        if (BattleUser.ftime_stun > 0) {
            BattleUser.ftime_stun -= deltaTime;
        }
        if (BattleUser.ftime_slow > 0) {
            BattleUser.ftime_slow -= deltaTime;
        }

        if (BattleEnemy.ftime_haste > 0) {
            BattleEnemy.ftime_haste -= deltaTime;
        }
        if (BattleEnemy.ftime_poison > 0) {
            BattleEnemy.ftime_poison -= deltaTime;
        }
        if (BattleEnemy.ftime_stun > 0) {
            BattleEnemy.ftime_stun -= deltaTime;
        }
        if (BattleEnemy.ftime_slow > 0) {
            BattleEnemy.ftime_slow -= deltaTime;
        }
    }

    /// <summary>
    /// For each of the three slots with a cooldown running, counts it down, clamps it at 0 and, for
    /// active medals (actpass nonzero), sets the slot's fill to the elapsed fraction. With a
    /// cooldown of 10 and 4 seconds left, the fill is (10 − 4) / 10 = 0.6. Only OnClickActive
    /// starts a cooldown, and only on a filled slot.
    /// </summary>
    void medalSlotUpdate() {
        for (int i=0; i<3; i++) {
            if (BattleUser.medalCooltm[i] > 0) {
                BattleUser.medalCooltm[i] -= Time.deltaTime;
                if (BattleUser.medalCooltm[i] <= 0) {
                    BattleUser.medalCooltm[i] = 0;
                }
                int userMedalIdx = UserData.medalSlot[i];
                // Slot value → user medal entry → medal table index → SOMedal. BattleBegin and
                // OnClickActive use the same lookup chain.
                int medalTableIdx = UserData.userMedalDic[userMedalIdx];
                SOMedal medal = UserData.MedalDic[medalTableIdx];
                if (medal.actpass != 0) {
                    float cycleTime = medal.cooldown;
                    battleUI.SetMedal(i, (cycleTime - BattleUser.medalCooltm[i]) / cycleTime);
                }
            }
        }
    }
    // Update is called once per frame
    void Update ()
    {
        // BattleUpdate runs first so that an enemy attack started this frame begins its animation
        // timer here as well.
        BattleUpdate();

        enemyTime += Time.deltaTime;

        // Enemy animations play at two frames per second. For example, enemyTime 1.6 gives frame
        // 3.
        int frame = (int)(enemyTime * 2f);

        enemyImage.sprite = GetObjSprite(enemyAni, frame);
        if (enemyEndCB != null)
        {
            // For enemyIndex 10 the callback fires only while frame equals 3, whatever the current
            // animation's frame count.
            if(enemyIndex == 10)
            {
                if (frame == 3)
                {
                    DelegateParam0 dg = enemyEndCB;
                    enemyEndCB = null;
                    dg();
                }
            }
            else if (frame + 1 >= enemyAniFrameDic[enemyAni])
            {
                // The callback is copied and the field cleared before the call, so a callback that
                // sets enemyEndCB again is not wiped afterwards.
                DelegateParam0 dg = enemyEndCB;
                enemyEndCB = null;
                dg();
            }
        }
    }

    private Sprite GetObjSprite(ECHARANI anikey, int frame)
    {
        if (enemyAniDic.ContainsKey(anikey) == false)
        {
            return null;
        }

        // The frame count must be positive, since it is the divisor used to wrap the frame number.
        int imageCnt = enemyAniFrameDic[anikey];
        // Frames loop. With 4 images, frame 5 wraps to 1 and loads suffix 2, because file suffixes
        // start at 1.
        frame = frame % imageCnt;

        string path = string.Empty;
        // NPC encounters (battleType 1) load from the npc folder. Every other type, including a
        // boss that opens with an NPC story, loads from the enemy folder.
        if (battleType == 0) {
            path = "Imgs/enemy/" + enemyAniDic[anikey] + (frame + 1);
        } else if (battleType == 1) {
            path = "Imgs/npc/" + enemyAniDic[anikey] + (frame + 1);
        } else {
            path = "Imgs/enemy/" + enemyAniDic[anikey] + (frame + 1);
        }
        return Global.Instance.GetSprite(path);
    }

    /// <summary>
    /// Linear search by display name that returns the first matching NPC's idx in dictionary order,
    /// or 0 when none matches. Show then checks the result with NpcDic.ContainsKey before using it.
    /// </summary>
    private int FindNpcByName(string npcName)
    {
        foreach (KeyValuePair<int, SONpc> item in UserData.NpcDic)
        {
            SONpc npc = item.Value;

            if (npc.sname.Equals(npcName))
            {
                return npc.idx;
            }
        }
        return 0;
    }


    #region Story
    private void MakeStory(int storyId)
    {
        // Rebuilds from scratch, keyed by each row's nIndex. Two rows of the same story with the
        // same nIndex would make Dictionary.Add throw.
        storyDic.Clear();

        foreach (KeyValuePair<int, SOStory> item in UserData.StoryDic)
        {
            SOStory story = item.Value;
            if(story.storyid == storyId)
            {
                storyDic.Add(story.nIndex, story);
            }
        }
    }
    #endregion

    /// <summary>
    /// Loads an enemy's idle, attack, damage and defense animations from EnemyAniDic under the same
    /// index as EnemyDic. It also marks the encounter as a fight and stores enemyData for
    /// BattleBegin. It clears both dictionaries first, so after an NPC story its speak and surprise
    /// entries are replaced.
    /// </summary>
    private void SetAniFromEnemy(int index)
    {
        enemyAniDic.Clear();
        enemyAniFrameDic.Clear();

        bFight = true;

        SOEnemy enemy = UserData.EnemyDic[index];
        SOEnemyAni ani = UserData.EnemyAniDic[index];

        enemyAniDic.Add(ECHARANI.Idle, ani.idle);
        enemyAniFrameDic.Add(ECHARANI.Idle, ani.idlecnt);

        enemyAniDic.Add(ECHARANI.Attack, ani.atk);
        enemyAniFrameDic.Add(ECHARANI.Attack, ani.atkcnt);

        enemyAniDic.Add(ECHARANI.Damage, ani.dam);
        enemyAniFrameDic.Add(ECHARANI.Damage, ani.damcnt);

        enemyAniDic.Add(ECHARANI.Defense, ani.def);
        enemyAniFrameDic.Add(ECHARANI.Defense, ani.defcnt);

        enemyImage.sprite = GetObjSprite(ECHARANI.Idle, 0);
        // Both states are reset to Idle. The userAni assignment also restarts the main character's
        // stand animation.
        enemyAni = ECHARANI.Idle;
        userAni = ECHARANI.Idle;

        enemyData = enemy;
    }

    void Close()
    {
        if (battleUI != null) {
            battleUI.Hide();
            battleUI = null;
        }

        enemyImage.gameObject.SetActive(false);
        PanelBg.Instance.CloneGround(false);

        // Deactivating the panel runs OnDisable, which releases the battle data. Resume(true) is
        // the non-losing return, compared with Resume(false) in CloseLose.
        this.gameObject.SetActive(false);
        PanelPlay.Instance.Resume(true);
    }

    /// <summary>
    /// Ends a won fight (through DisplayEXPGet) or a story without a fight. A boss encounter (type
    /// 2) goes through CallCloseOpen to CloseOpenNextStage. Other types slide the background back
    /// to zero over 0.5 seconds and then call Close.
    /// </summary>
    void CloseBattle() {
        if (battleType == 2) {
            //맨 마지막 스테이지였을떄만 들어옴
            Global.Instance.CallCloseOpen(CloseOpenNextStage);
        } else {
            if (battleUI != null) {
                battleUI.Hide();
                battleUI = null;
            }

            enemyImage.gameObject.SetActive(false);

            PanelBg.Instance.MoveBG(0.5f, Vector3.zero, null, (x) => { Close(); });
        }
    }

    /// <summary>
    /// Boss exit. It hides the panel, resets the background, advances the stage, hands out
    /// first-cycle free goods, wraps to the ending after the last stage, saves the stage and asks
    /// PanelPlay for a new stage.
    /// </summary>
    void CloseOpenNextStage() {
        if (battleUI != null) {
            battleUI.Hide();
            battleUI = null;
        }

        enemyImage.gameObject.SetActive(false);
        this.gameObject.SetActive(false);

        PanelBg.Instance.bgGo.transform.localPosition = Vector3.zero;
        PanelBg.Instance.CloneGround(false);

        UserData.stage++;

        //Free Item 선물
        if (UserData.nEnding == 0){
            // Only in the first cycle (nEnding 0): reaching stage 3 grants good 1 and empties
            // medal slot 1, and reaching stage 5 grants good 2 and empties slot 2. Each happens
            // only if the good is not already owned.
            if (UserData.stage == 3) {
                if (UserData.userGoodDic.ContainsKey(1) == false) {
                    SOGood item1 = UserData.GoodDic[1];
                    UserData.SaveUserGood(item1);

                    // The second check keeps Dictionary.Add from throwing if the entry is already
                    // present by this point.
                    if (UserData.userGoodDic.ContainsKey(item1.idx) == false) {
                        UserData.userGoodDic.Add(item1.idx, item1);
                    }

                    UserData.SetGood(item1.idx);
                    //샌드위치를 주면서 분리해 버린다.
                    UserData.medalSlot[1] = 0;
                    UserData.SaveSlots();
                }
            } else if (UserData.stage == 5) {
                if (UserData.userGoodDic.ContainsKey(2) == false) {
                    SOGood item2 = UserData.GoodDic[2];
                    UserData.SaveUserGood(item2);

                    if (UserData.userGoodDic.ContainsKey(item2.idx) == false) {
                        UserData.userGoodDic.Add(item2.idx, item2);
                    }

                    UserData.SetGood(item2.idx);
                    //버섯을 주면서 분리해 버린다.
                    UserData.medalSlot[2] = 0;
                    UserData.SaveSlots();
                }
            }
        }
        
        // Stages run from 0 to 7 in each cycle. Clearing stage 7 makes stage 8, which resets it to
        // 0 and raises nEnding, so the next cycle's DXTIME and enemy stats are scaled up.
        if (UserData.stage >= 8) {
            UserData.stage = 0;
            UserData.nEnding ++;
            UserData.SaveEnding();
            Global.Instance.CallEnding();
        }
        // Saved after the wrap, so a finished cycle is stored as stage 0 rather than 8.
        UserData.SaveStage();
        PanelPlay.Instance.NewStage();
	}

	/// <summary>
	/// Lose exit, reached through CallCloseOpen from UserDamageEnd. The background snaps back over
	/// 0.1 seconds, the character plays its down animation, and PanelPlay resumes with false.
	/// </summary>
	void CloseLose()
	{
        if (battleUI != null)
        {
            battleUI.Hide();
            battleUI = null;
        }

        enemyImage.gameObject.SetActive(false);

        PanelBg.Instance.MoveBG(0.1f, Vector3.zero, null, null);

        PanelBg.Instance.CloneGround(false);

        PanelBg.Instance.mainChar.GetComponent<Char>().SetAnimation(1.0f, EANIMATION.EANI_DOWNSEE, null);

        this.gameObject.SetActive(false);
        PanelPlay.Instance.Resume(false);
    }
    /// <summary>
    /// Entry point for an encounter. It resets all per-encounter state, then configures by type: 0
    /// is an ordinary enemy, 1 is an NPC looked up by index with its story, and anything else is a
    /// boss that may first run the story of the NPC named in its data. It then stops PanelPlay,
    /// shows the panel and plays the main character's surprise animation, which continues into
    /// MoveStart.
    /// </summary>
    public void Show(int type, int index)
    {
        result = EResult.None;
        CleanBattleEffect();
        enemyEndCB = null;
        // Hides the spec popup left from any earlier interaction.
        spec.Show(false, Vector3.zero, 0, 0);
        gameResult = EBattleResut.None;
        closeTalks();
        enemyImage.gameObject.SetActive(false);

        bStory = false;
        bFight = false;
        enemyAniDic.Clear();
        enemyAniFrameDic.Clear();
        storyDic.Clear();

        // battleType and enemyIndex are stored before branching because GetObjSprite, Update and
        // the story END step read them later.
        battleType = type;
        enemyIndex = index;
        if (battleType == 0){

            /* 단순 전투 (동공치기) */
            SetAniFromEnemy(index);
            
            Sound.Instance.playBGM(SoundName.BGM_Battle1);
        } else if (battleType == 1){

            /* NPC 전투 및 스토리 (동공치기) */
            if (UserData.NpcDic.ContainsKey(index)){

                Sound.Instance.playBGM(SoundName.BGM_NPC);

                this.bStory = true;
                SONpc npc = UserData.NpcDic[index];
                // A nonzero fight value means the story's END step starts a battle instead of
                // closing the panel.
                if (npc.fight != 0) {
                    bFight = true;
                }
                MakeStory(npc.story);

                enemyAniDic.Add(ECHARANI.Idle, npc.nImgIdle);
                enemyAniFrameDic.Add(ECHARANI.Idle, npc.nFrameIdle);

                enemyAniDic.Add(ECHARANI.Speak, npc.nImgSpeak);
                enemyAniFrameDic.Add(ECHARANI.Speak, npc.nFrameSpeak);

                enemyAniDic.Add(ECHARANI.Surprise, npc.nImgSurprise);
                enemyAniFrameDic.Add(ECHARANI.Surprise, npc.nFrameSurprise);

                enemyImage.sprite = GetObjSprite(ECHARANI.Idle, 0);
                enemyAni = ECHARANI.Idle;
                userAni = ECHARANI.Idle;

                // Meeting the NPC at index 6 restores HP to GetHPMax and fp to 100, and saves
                // both.
                if (index == 6) {
                    UserData.hp = UserData.GetHPMax();
                    UserData.SaveHP();

                    UserData.fp = 100;//fp는 최대치로 채우고
                    UserData.SaveFP();
                }
            }
        } else {

            /* Boss 동공치기 bfight = 1 */
            SOEnemy enemy = UserData.EnemyDic[index];


            Sound.Instance.playBGM(SoundName.BGM_StoryBOSS);

            //대사가 있음 && (배틀이면, 아니면 스토리만 진행)
            if (enemy.npc.Length > 0){
                int npcIndex = FindNpcByName(enemy.npc);
                // The name is resolved first, then checked. An unmatched name falls through to a
                // plain boss fight.
                if (UserData.NpcDic.ContainsKey(npcIndex)) {

                    this.bStory = true;
                    SONpc npc = UserData.NpcDic[npcIndex];
                    if (npc.fight != 0){
                        bFight = true;
                    }
                    MakeStory(npc.story);

                    enemyAniDic.Add(ECHARANI.Idle, npc.nImgIdle);
                    enemyAniFrameDic.Add(ECHARANI.Idle, npc.nFrameIdle);

                    enemyAniDic.Add(ECHARANI.Speak, npc.nImgSpeak);
                    enemyAniFrameDic.Add(ECHARANI.Speak, npc.nFrameSpeak);

                    enemyAniDic.Add(ECHARANI.Surprise, npc.nImgSurprise);
                    enemyAniFrameDic.Add(ECHARANI.Surprise, npc.nFrameSurprise);

                    enemyImage.sprite = GetObjSprite(ECHARANI.Idle, 0);
                    enemyAni = ECHARANI.Idle;
                    userAni = ECHARANI.Idle;
                } else {
                //스토리에 없음. 배틀만 실행
                    //배틀할 에너미만 정해지면 바로 진입 가능.
                    SetAniFromEnemy(index);                    
                }
            } else {
                //배틀할 에너미만 정해지면 바로 진입 가능.
                SetAniFromEnemy(index);
            }
        }

        // PanelPlay's automatic progress is stopped before this panel takes over. Close or
        // CloseLose resumes it.
        PanelPlay.Instance.Stop(); //자동 진행을 멈춘다
        this.gameObject.SetActive(true);
        // MoveStart is passed as this animation's callback and continues the entry sequence.
        PanelBg.Instance.mainChar.GetComponent<Char>().SetAnimation(2.0f, EANIMATION.EANI_SURPRISE,  MoveStart);  
    }

    /// <summary>
    /// Starts the approach. The enemy image is activated at scale zero. Then the side is chosen
    /// from the main character's facing, and the background slides 150 units over 0.3 seconds,
    /// showing the cloned ground as it starts and calling AfterMoveStart when it ends.
    /// </summary>
    private void MoveStart() {
        enemyImage.gameObject.SetActive(true);
        PanelBg.Instance.mainChar.GetComponent<Char>().SetAnimation(1.0f, EANIMATION.EANI_STAND, null);
        Vector3 orgPos = PanelBg.Instance.bgGo.transform.localPosition;
        if (Global.Instance.MainCharDir == EDir.Left || Global.Instance.MainCharDir == EDir.Up){
            direction = 0;
            moveAmount = Vector3.left * 150.0f;
            enemyImage.transform.localRotation = Quaternion.Euler(0, 0, 0);
            enemyImage.transform.localPosition = enemyLocalPos;
        } else {
            direction = 1;
            moveAmount = Vector3.right * 150.0f;
            // For direction 1 the enemy is mirrored with a 180° turn around Y and placed at −60
            // instead of +60.
            enemyImage.transform.localRotation = Quaternion.Euler(0, 180, 0);
            enemyImage.transform.localPosition = -enemyLocalPos;
        }
        enemyImage.transform.localScale = Vector3.zero;
        
        PanelBg.Instance.MoveBG(0.3f, orgPos + moveAmount, (x) => { PanelBg.Instance.CloneGround(true); }, (x) => { AfterMoveStart(); });
    }

    void AfterMoveStart() {
        // The enemy grows from zero to full size over 0.3 seconds, and only then does the story or
        // battle begin.
        enemyImage.transform.scaleTo(0.3f, Vector3.one).setOnCompleteHandler((x) => { enemyShow(); });
    }

    void closeTalks()
    {
        talk.Hide();
    }
    /// <summary>
    /// Spawns an image popup under this panel at double scale. It moves from spos to epos and calls
    /// endcb, which story rewards set to OnClickTalk so the script advances once the animation
    /// completes.
    /// </summary>
    public void CreateImageDisplay(float dur, string path, Vector3 spos, Vector3 epos, DelegateParamInt endcb)
    {
        GameObject go = Instantiate(imageDisplayPrefab);
        go.transform.SetParent(this.transform);
        go.transform.localScale = Vector3.one * 2;
        go.transform.rotation = Quaternion.identity;
        go.GetComponent<ImageDisplay>().Show(dur, path, spos, epos, endcb);
    }
    /// <summary>
    /// Same as CreateImageDisplay, but with text and no callback. It is used for damage numbers and
    /// the exp gain.
    /// </summary>
    public void CreateTextDisplay(float dur, string text, Vector3 spos, Vector3 epos) {
        GameObject go = Instantiate(txtDisplayPrefab);
        go.transform.SetParent(this.transform);
        go.transform.localScale = Vector3.one * 2;
        go.transform.rotation = Quaternion.identity;
        go.GetComponent<TextDisplay>().Show(dur, text, spos, epos);
    }

    private void Hit(int who)//나 or 적 (정보는 나)
    {

        Vector3 textSPos;
        Vector3 textEPos;
        // Screen side of the defender. With direction 0 and who 0 (the user strikes), (0 + 0 + 1)
        // % 2 = 1, so the number appears at x = 150, where the enemy stands, and rises 100.
        int deffender = (direction + who + 1) % 2;
        if (deffender == 0) {
            textSPos = new Vector3(-150, 0, 0);
            textEPos = textSPos + Vector3.up * 100;
        } else {
            textSPos = new Vector3(150, 0, 0);
            textEPos = textSPos + Vector3.up * 100;
        }


        // Status rolls come before damage, so a poison applied by this very hit already multiplies
        // its damage by 1.25 below.
        SetPassiveTime(who);//가장 먼저 계산하여 시간에 영향을 흐림
        // A result of 1 means the attack pierces a raised guard, skipping the halving.
        int defensebychance = GetPassivePenet(who);

        if (who == 0) {
            // Base damage is 80 to 100% of attack. With at 50: 40 to 50, halved to 20 to 25 by a
            // guard, ×1.25 if the enemy is poisoned, 0 on a no-damage roll, ×0.9 on a shield roll,
            // then at least 1.
            float damage = BattleUser.at * UnityEngine.Random.Range(0.8f, 1.0f);
            if (BattleEnemy.bDefense == true && defensebychance == 0) {
                damage /= 2.0f;
                Sound.Instance.play(SoundName.SOUND_Defence);
            } else {
                Sound.Instance.play(SoundName.SOUND_Defeat);
            }

            damage = GetPassivePoisonDemage(1, damage); //포이즌
            damage = GetPassiveNoDemage(1, damage); //노히트
            // The shield roll is skipped when the no-damage roll already zeroed the damage. The
            // floor below still raises that 0 to 1.
            if (damage != 0) {
                damage = GetPassiveDefenceDemage(1, damage); //방패
            }

            if (damage < 1)
                damage = 1;

            // Drain heals the attacker: 0 without drain medals, otherwise at least 1 HP, capped at
            // hpMax.
            BattleUser.hp += GetPassiveDrainHP(0, damage);
            if (BattleUser.hp >= BattleUser.hpMax) {
                BattleUser.hp = BattleUser.hpMax;
            }

            BattleEnemy.hp -= damage;
            // Only the first drop to zero saves a kill and records the win. Later hits on a dead
            // enemy just keep HP at 0.
            if (BattleEnemy.hp <= 0) {
                if (result == 0) {
                    UserData.SaveKills();
                    result = EResult.Win;
                }

                BattleEnemy.hp = 0;
            }

            // A killing blow goes straight to EnemyDamageEnd and skips the damage number and
            // blink.
            if (BattleEnemy.hp <= 0 && result == EResult.Win)
            {
                EnemyDamageEnd();
                return;
            }

            if (result == 0) {
                CreateTextDisplay(1.0f, "<color=#ff0000ff>-" + (int)damage + "</color>", textSPos, textEPos);
                enemyImage.gameObject.GetComponent<DamageBlink>().SetBlink(1.0f, 10.0f);
            }

            // The damage pose is shown only if the enemy was idle, so a hit during its attack does
            // not interrupt that animation. EnemyDamageEnd restores the previous state after 0.5
            // seconds.
            if (enemyAni == ECHARANI.Idle) {
                enemyAni = ECHARANI.Damage;
                enemyTime = 0;
                Invoke("EnemyDamageEnd", 0.5f);
            }

            // SetPassiveAttack may grant extra swings. Reassigning Attack replays the user's
            // attack animation, whose callback calls Hit(0) again.
            SetPassiveAttack(who);
            if (BattleUser.attack_again > 0) {
                userAni = ECHARANI.Attack;
            }
        } else {
            // Enemy attack on the user. It mirrors the branch above with the roles swapped. The
            // user's defend button state (bDefense) halves damage unless the enemy's penetration
            // roll succeeds.
            float damage = BattleEnemy.at * UnityEngine.Random.Range(0.8f, 1.0f);

            if (BattleUser.bDefense == true && defensebychance == 0) {
                damage /= 2.0f;
                Sound.Instance.play(SoundName.SOUND_Defence);
            } else {
                Sound.Instance.play(SoundName.SOUND_Defeat);
            }

            damage = GetPassivePoisonDemage(0, damage); //포이즌
            damage = GetPassiveNoDemage(0, damage); //노히트
            if (damage != 0) {
                damage = GetPassiveDefenceDemage(0, damage); //방패
            }

            if (damage < 1) {
                damage = 1;
            }

            BattleEnemy.hp += GetPassiveDrainHP(1, damage);
            if (BattleEnemy.hp >= BattleEnemy.hpMax) {
                BattleEnemy.hp = BattleEnemy.hpMax;
            }

            BattleUser.hp -= damage;
            if (BattleUser.hp <= 0) {
                if (result == 0) {
                    result = EResult.Lose;
                }
                BattleUser.hp = 0;
            }
            // User HP is written back and saved after every enemy hit, truncated to an int, so
            // losses persist after the battle.
            UserData.hp = (int)BattleUser.hp;
            UserData.SaveHP();

            if (result == 0) {
                CreateTextDisplay(1.0f, "<color=#ff0000ff>-" + (int)damage + "</color>", textSPos, textEPos);
                PanelBg.Instance.mainChar.GetComponent<DamageBlink>().SetBlink(1.0f, 10.0f);
            }

            // A lethal hit goes straight to UserDamageEnd, which starts the lose exit.
            if (BattleUser.hp <= 0 && result == EResult.Lose) {
                UserDamageEnd();
                return;
            }

            // The damage pose is applied only from Idle, so a guarding or attacking character
            // keeps its current animation.
            if (userAni == ECHARANI.Idle) {
                userAni = ECHARANI.Damage;
                Invoke("UserDamageEnd", 0.5f);
            }
            SetPassiveAttack(who);
            // Repeated enemy attacks are scheduled directly through enemyEndCB, because assigning
            // enemyAni only changes sprites.
            if (BattleEnemy.attack_again > 0) {
                enemyAni = ECHARANI.Attack;
                enemyTime = 0;
                enemyEndCB = EnemyAttackEnd;
            }
        }
    }

    private void EnemyAttackEnd()
    {
        // Restores the pre-attack state and resets the gauge before Hit. This way a repeat attack
        // that Hit starts is not overwritten afterwards.
        enemyAni = enemyAniPrev;
        enemyTime = 0;
        BattleEnemy.dx_time = 0;
        Hit(1);
    }

    private void EnemyDamageEnd()
    {
        // A kill closes once: later hits on the dead enemy and a pending Invoke end here.
        if (gameResult == EBattleResut.Win)
            return;

        // The previous state is restored first. On a kill it is then replaced with the Damage
        // pose, which leaves enemyAniPrev holding the restored state.
        enemyAni = enemyAniPrev;
        enemyTime = 0;

        if(BattleEnemy.hp <= 0)
        {
            gameResult = EBattleResut.Win;
            Sound.Instance.play(SoundName.SOUND_Death);
            enemyAni = ECHARANI.Damage;

            // Exp reward. With enemy exp 30, nEnding 1 and stage 2 it is 30 + 100 + 20 = 150.
            int exp = enemyData.exp + UserData.nEnding * 100 + 10 * UserData.stage;
            UserData.experience = SecurityIII.AddEncInt(UserData.experience, exp);
            UserData.SaveExperience();
            // The dead enemy sinks 200 units over one second, and only then is the exp popup
            // shown.
            enemyImage.transform.localPositionTo(1.0f, enemyImage.transform.localPosition - Vector3.up * 200).setOnCompleteHandler((x) => { DisplayEXPGet(exp); });
        }
    }

    private void DisplayEXPGet(int exp) {
        CreateTextDisplay(1.0f, "<color=#000000ff>+ " + exp + " exp</color>", Vector3.up * 50, Vector3.up * 200);
        // CloseBattle is invoked by name one second after the popup, which lets the text play
        // before the panel closes.
        Invoke("CloseBattle", 1.0f);
    }

    private void UserAttackEnd()
    {
        // Registered as the attack animation's callback by SetUserAnimation. Restoring userAniPrev
        // replays that state's animation, and the gauge is reset before the hit lands.
        userAni = userAniPrev;
        BattleUser.dx_time = 0.0f;
        Hit(0);
    }

    private void UserDamageEnd()
    {
        userAni = userAniPrev;

        // At zero HP the character stays in its damage pose, and the lose exit runs through
        // CallCloseOpen.
        if (BattleUser.hp <= 0)
        {
            Sound.Instance.play(SoundName.SOUND_Death);
            userAni = ECHARANI.Damage;
            Global.Instance.CallCloseOpen(CloseLose);
        }
    }

    // Story
    private ECHARANI GetCharAniByStory(string anistr)
    {
        // Maps a story row's animation token to a state. Any unrecognised token, including an
        // empty one, falls back to Idle.
        ECHARANI ret = ECHARANI.Idle;

        if (anistr == "STY_idle") {
            ret = ECHARANI.Idle;
        } else if (anistr == "STY_speak") {
            ret = ECHARANI.Speak;
        } else if (anistr == "STY_surprise") {
            ret = ECHARANI.Surprise;
        }

        return ret;
    }

    private void SetUserAnimation()
    {
        // Each state plays a main-character animation at speed 2.0. Only Attack passes a callback
        // (UserAttackEnd), so it is the only state that leads to a hit.
        if (userAni == ECHARANI.Idle) {
            PanelBg.Instance.mainChar.GetComponent<Char>().SetAnimation(2.0f, EANIMATION.EANI_STAND, null);
        } else if (userAni == ECHARANI.Attack) {
            PanelBg.Instance.mainChar.GetComponent<Char>().SetAnimation(2.0f, EANIMATION.EANI_ATTACK, UserAttackEnd);
        } else if (userAni == ECHARANI.Damage) {
            PanelBg.Instance.mainChar.GetComponent<Char>().SetAnimation(2.0f, EANIMATION.EANI_DAMAGE, null);
        } else if (userAni == ECHARANI.Defense) {
            PanelBg.Instance.mainChar.GetComponent<Char>().SetAnimation(2.0f, EANIMATION.EANI_DEFENSE, null);
        } else if (userAni == ECHARANI.Speak) {
            // The Speak state is shown with the EANI_EAT clip.
            PanelBg.Instance.mainChar.GetComponent<Char>().SetAnimation(2.0f, EANIMATION.EANI_EAT, null);
        } else if (userAni == ECHARANI.Surprise) {
            PanelBg.Instance.mainChar.GetComponent<Char>().SetAnimation(2.0f, EANIMATION.EANI_SURPRISE, null);
        }
    }

    /// <summary>
    /// Runs the story row at storyIndex. It hides the talk box, sets both characters' animations
    /// from the row and dispatches on nCommand. Each branch ends either by waiting for a panel or
    /// talk to call OnClickTalk, by calling OnClickTalk directly, by jumping with recursion, or
    /// with END.
    /// </summary>
    private void UpdateStory()
    {
        closeTalks();

        // Stops with a log once the index passes the row count, so nIndex values are expected to
        // run from 1 to Count.
        if (storyIndex > storyDic.Count)
        {
            Debug.Log("UpdateStory 범위오류");
            return;
        }

        // A missing index is skipped by moving to the next one. The Count check above ends the
        // recursion.
        if (storyDic.ContainsKey(storyIndex) == false)
        {
            ++storyIndex;
            UpdateStory();
            return;
        }

        SOStory story = storyDic[storyIndex];

        enemyAni = GetCharAniByStory(story.nAniAI);
        enemyTime = 0;

        userAni = GetCharAniByStory(story.nAniUser);

        // only 0 ~1 index
        int who = (story.nDir + direction) % 2;
        // The speaker side is the row's nDir shifted by direction. Checks use Contains, so the
        // longer TEXT_SEL and TEXT_RANDOM commands must be tested before plain TEXT, which they
        // contain.
        if (story.nCommand.Contains("TEXT_SEL")) {
            talk.Show(who, story.nCommand, story.comidx, story.comidx2);
        } else if (story.nCommand.Contains("TEXT_RANDOM")) {
            talk.Show(who, story.nCommand, story.comidx, story.comidx2);
        } else if (story.nCommand.Contains("TEXT")) {
            talk.Show(who, story.nCommand, story.comidx, story.comidx2);
        } else if(story.nCommand.Contains("MINIGM"))//MINIGM 작은게임
        {
            // Each puzzle variant opens the puzzle panel with OnClickTalk as its finish callback.
            if(story.nImg.Contains("GM_PUZZLE1_DOT") == true)
            {
                panelPuzzle.ShowWithACon(OnClickTalk);
            }else if(story.nImg.Contains("GM_PUZZLE1_EXP") == true)
            {
                panelPuzzle.ShowWithEXP(OnClickTalk);
            }
        } else if (story.nCommand.Contains("MINIP")) {
            // The order of the Contains checks matters. Longer names such as MP_IVT_MEDAL_PASS,
            // MP_IVT_ITEM_RAN_ITEM and MP_ANI_EXP_SHOP are tested before the shorter names they
            // contain.
            if (story.nImg.Contains("MP_SHOP")) {
                mp_shop.Show(OnClickTalk);
            } else if (story.nImg.Contains("MP_IVT_MEDAL_PASS")) {
                mp_ivt_medal_pass.Show(OnClickTalk);
            } else if (story.nImg.Contains("MP_IVT_MEDAL_AIDE")) {
            }else if (story.nImg.Contains("MP_IVT_ITEM_RAN_ITEM")) {
                mp_ivt_item_ran_item.Show(OnClickTalk);
            } else if (story.nImg.Contains("MP_RULLET")) {
                mp_rullet.Show(OnClickTalk);
            } else if (story.nImg.Contains("MP_IVT_ITEM")) {
                mp_ivt_item.Show(OnClickTalk);
            } else if (story.nImg.Contains("MP_IVT_MEDAL")) {
                mp_ivt_medal.Show(OnClickTalk);
            } else if (story.nImg.Contains("MP_IVT_FOOD")) {
                mp_ivt_food.Show(OnClickTalk);
            } else if (story.nImg.Contains("MP_ANI_EXP_SHOP")) {
                mp_ani_exp.Show(OnClickTalk, 1);
            } else if (story.nImg.Contains("MP_ANI_EXP_0525")) {
                // The integer Range excludes its upper bound, so this grants 5 to 25 exp.
                int exp = UnityEngine.Random.Range(5, 26);
                mp_ani_exp.Show(OnClickTalk, exp);
            } else if (story.nImg.Contains("MP_ANI_EXP")) {
                // Uses the item recorded as the last choice and clears the choice so it is
                // consumed once. The exp range depends on the item's stars: 0 gives 1 to 2, 1
                // gives 2 to 4, 2 gives 4 to 6, and 3 or more gives 7 to 9.
                if(Global.Instance.UserChoiceType == "MP_IVT_ITEM") {
                    Global.Instance.UserChoiceType = string.Empty;
                    int itemIndex = Global.Instance.UserChoiceIndex;
                    SOItem item = UserData.ItemDic[itemIndex];

                    int exp = 0;
                    if (item.nstar == 0) {
                        exp = UnityEngine.Random.Range(1, 3);
                    } else if (item.nstar == 1) {
                        exp = UnityEngine.Random.Range(2, 5);
                    } else if (item.nstar == 2) {
                        exp = UnityEngine.Random.Range(4, 7);
                    } else {
                        exp = UnityEngine.Random.Range(7, 10);
                    }

                    mp_ani_exp.Show(OnClickTalk, exp);
                }
            } else if (story.nImg.Contains("MP_SHOW_JEWELRY_7")) {
                mp_show_jewelry.Show(OnClickTalk);
            } else if (story.nImg.Contains("MP_MEDAL_SHOP")) {
                mp_medal_shop.Show(OnClickTalk);
            } else if (story.nImg.Contains("MP_BURGET_SHOP")) {
            } else if (story.nImg.Contains("MP_ANI_MEDAL")) {
                // After an item choice, a random medal is rolled from the item's stars, saved and
                // shown. After a medal choice, the chosen medal is shown. In both cases the image
                // drops from 500 above moveAmount, and OnClickTalk is its end callback.
                if (Global.Instance.UserChoiceType == "MP_IVT_ITEM") {
                    int itemIndex = Global.Instance.UserChoiceIndex;
                    SOItem item = UserData.ItemDic[itemIndex];

                    int medalIndex = UserData.GetRandomMedal(item.nstar);
                    UserData.SaveUserMedal(medalIndex);
                    Global.Instance.UserChoiceType = string.Empty;
                    SOMedal medal = UserData.MedalDic[medalIndex];
                    string path = "Imgs/items/medal/" + medal.image;
                    CreateImageDisplay(1.0f, path, moveAmount + Vector3.up * 500, moveAmount, OnClickTalk);
                } else if(Global.Instance.UserChoiceType == "MP_IVT_MEDAL"){
                    int medalIndex = Global.Instance.UserChoiceIndex;
                    Global.Instance.UserChoiceType = string.Empty;
                    SOMedal medal = UserData.MedalDic[medalIndex];
                    string path = "Imgs/items/medal/" + medal.image;
                    CreateImageDisplay(1.0f, path, moveAmount + Vector3.up * 500, moveAmount, OnClickTalk);
                }
            } else if (story.nImg.Contains("MP_ANI_ITEM")) {
                // Runs only after a successful COND_RANDOM_30 roll has stored an item index. The
                // item is added to the inventory, saved and shown dropping in.
                if (Global.Instance.UserChoiceType == "COND_RANDOM_30") {
                    Global.Instance.UserChoiceType = string.Empty;
                    int itemIndex = Global.Instance.UserChoiceIndex;
                    UserData.userItemList.Add(itemIndex);
                    UserData.SaveUserItem();
                    SOItem item = UserData.ItemDic[itemIndex];
                    string path = "Imgs/items/item/" + item.image;
                    CreateImageDisplay(1.0f, path, moveAmount + Vector3.up * 500, moveAmount, OnClickTalk);
                }
            } else if (story.nImg.Contains("MP_ANI_GOODMEDAL")) {
                // Takes the yes branch at once.
                OnClickTalk(0);
            }
        } else if(story.nCommand.Contains("COND"))
        {
            // At or above the jewelry maximum, all jewelry is spent and the story takes the yes
            // branch. Otherwise it takes no.
            if(story.nImg.Contains("COND_JEWELRY_7") == true)
            {
                if (UserData.jewelry >= (int)EVal.MAX_JEWELRY)
                {
                    UserData.jewelry = 0;
                    UserData.SaveJewelry();
                    OnClickTalk(0);
                }
                else
                {
                    OnClickTalk(1);
                }
            } else if(story.nImg.Contains("COND_RANDOM_30")){
                // On success the won item's index is stored under the COND_RANDOM_30 type for a
                // later MP_ANI_ITEM step. On failure the choice is cleared.
                if (Global.Instance.UserChoiceType == "MP_IVT_FOOD") {
                    int foodIndex = Global.Instance.UserChoiceIndex;
                    SOFood food = UserData.FoodDic[foodIndex];

                    // Success chance is 0.3 per food star, with a star-0 food raised to 0.2. Two
                    // stars give 0.6, and four stars give 1.2, which always succeeds.
                    float pt = 0.3f * food.nstar;
                    if (pt < 0.1f) {
                        pt = 0.2f;
                    }
                    float rnd = UnityEngine.Random.value;
                    if (rnd < pt) {
                        int itemIndex = UserData.GetRandomItem_OverOneStar();
                        Global.Instance.UserChoiceType = "COND_RANDOM_30";
                        Global.Instance.UserChoiceIndex = itemIndex;
                        OnClickTalk(0);
                    } else {
                        Global.Instance.UserChoiceType = string.Empty;
                        OnClickTalk(1);
                    }
                }
            } else if (story.nImg.Contains("COND_FOOD_STAR_1")) {
                // A food with at least one star passes. A starless food still passes 30% of the
                // time. On a pass the food choice is left in place.
                if (Global.Instance.UserChoiceType == "MP_IVT_FOOD") {
                    int foodIndex = Global.Instance.UserChoiceIndex;
                    SOFood food = UserData.FoodDic[foodIndex];
                    if (food.nstar >= 1) {
                        OnClickTalk(0);
                    } else {
                        float pt = UnityEngine.Random.value;
                        if (pt < 0.3f) {
                            OnClickTalk(0);
                        }else {
                            Global.Instance.UserChoiceType = string.Empty;
                            OnClickTalk(1);
                        }
                    }
                }
            } else if (story.nImg.Contains("COND_DUNGEON_STAR")) {
            } else if(story.nImg.Contains("COND_DUNGEON30")) {
            } else if (story.nImg.Contains("COND_SAMEITEM")) {
                // The choice type holds the prefix followed by the earlier item's index as digits,
                // for example the prefix then 12. Stripping the prefix and parsing gives 12, which
                // is compared with the newly chosen index. int.Parse throws if the remainder is
                // not a number.
                if (Global.Instance.UserChoiceType.Contains("MP_IVT_ITEM_RAN_ITEM")) {
                    string PrevIndex = Global.Instance.UserChoiceType.Replace("MP_IVT_ITEM_RAN_ITEM", string.Empty);
                    Global.Instance.UserChoiceType = string.Empty;
                    int PrevItemIndex = int.Parse(PrevIndex);
                    if (Global.Instance.UserChoiceIndex == PrevItemIndex) {
                        OnClickTalk(0);
                    }else {
                        OnClickTalk(1);
                    }
                }
            } else {
                // Any other condition jumps to nYes. Skipping a row that links to itself prevents
                // endless recursion.
                if (this.storyIndex != story.nYes) {
                    this.storyIndex = story.nYes;
                    UpdateStory();
                }
            }
        } else if(story.nCommand.Contains("END"))
        {
            // End of the script. With a fight pending, the enemy's battle animations replace the
            // NPC ones and the battle starts. Otherwise the panel closes, which for a boss
            // encounter advances the stage.
            this.bStory = false;
            if (bFight)
            {
                Sound.Instance.playBGM(SoundName.BGM_BattleBOSS);
                SetAniFromEnemy(enemyIndex);
            
                BattleBegin();
            }
            else
            {
                CloseBattle();
            }
        }
    }

    /// <summary>
    /// Sets up combat. It rebuilds the effect pool, shows the battle UI for the current side and
    /// creates fresh stats for both sides. Enemy attack and HP scale by (1 + nEnding), so attack 10
    /// becomes 30 at nEnding 2, and its dx gains nEnding × 20. The user's stats come from UserData.
    /// Passive medals in the three slots are counted per attribute, and each copy stacks in the
    /// later probability rolls.
    /// </summary>
    private void BattleBegin()
    {

            InitBattleEffect();

            battleUIs[0].gameObject.SetActive(false);
            battleUIs[1].gameObject.SetActive(false);
            battleUI = battleUIs[direction];
            battleUI.Show();

        BattleEnemy = ScriptableObject.CreateInstance<SOBattleData>();
        BattleEnemy.at = enemyData.at + (UserData.nEnding * enemyData.at);
        BattleEnemy.dx = enemyData.dx + UserData.nEnding * _dxtime;
        BattleEnemy.hp = enemyData.hp + (UserData.nEnding * enemyData.hp);
        BattleEnemy.hpMax = BattleEnemy.hp;
        // The float Range includes both ends, so the enemy's gauge starts somewhere from 0 to 80
        // and may already be full.
        BattleEnemy.dx_time = UnityEngine.Random.Range(0.0f, 80.0f);

        BattleUser = ScriptableObject.CreateInstance<SOBattleData>();
        BattleUser.at = UserData.GetAPMax();
        BattleUser.dx = UserData.GetDPMax();

        BattleUser.hp = UserData.hp;
        BattleUser.hpMax = UserData.GetHPMax();
        // Saved HP can exceed the current maximum, for example after equipment changes, so it is
        // clamped for this fight.
        if (BattleUser.hp > BattleUser.hpMax) {
            BattleUser.hp = BattleUser.hpMax;
        }

        BattleUser.dx_time = 0;

        for (int i = 0; i < 3; i++) {
            // A slot value of 0 or below means the slot is empty, which is what CloseOpenNextStage
            // writes when it takes a medal away.
            if (UserData.medalSlot[i] <= 0) {
                continue;
            }

            int userMedalIdx = UserData.medalSlot[i];
            int medalTableIdx = UserData.userMedalDic[userMedalIdx];
            SOMedal medal = UserData.MedalDic[medalTableIdx];
            // Only passive medals (actpass 0) are counted here. Active medals are used through
            // OnClickActive.
            if (medal.actpass == 0) {
                if (medal.medal_attr == EMedalAttr.MEDAL_PENET1) {
                    BattleUser.m_penet1++;
                } else if (medal.medal_attr == EMedalAttr.MEDAL_PENET2) {
                    BattleUser.m_penet2++;
                } else if (medal.medal_attr == EMedalAttr.MEDAL_DEFENCE) {
                    BattleUser.m_defence++;
                } else if (medal.medal_attr == EMedalAttr.MEDAL_ULTRA) {
                    BattleUser.m_nodemage++;
                } else if (medal.medal_attr == EMedalAttr.MEDAL_POISON) {
                    BattleUser.m_poison++;
                } else if (medal.medal_attr == EMedalAttr.MEDAL_SLOW) {
                    BattleUser.m_slow++;
                } else if (medal.medal_attr == EMedalAttr.MEDAL_STUN) {
                    BattleUser.m_stun++;
                } else if (medal.medal_attr == EMedalAttr.MEDAL_POISONANTI) {
                    BattleUser.m_anti_poison++;
                } else if (medal.medal_attr == EMedalAttr.MEDAL_STUNANTI) {
                    BattleUser.m_anti_stun++;
                } else if (medal.medal_attr == EMedalAttr.MEDAL_ATDOUBLE) {
                    BattleUser.m_double_at++;
                } else if (medal.medal_attr == EMedalAttr.MEDAL_ATTRIPLE) {
                    BattleUser.m_triple_at++;
                } else if (medal.medal_attr == EMedalAttr.MEDAL_SLOWANTI) {
                    BattleUser.m_anti_slow++;
                } else if (medal.medal_attr == EMedalAttr.MEDAL_DRAIN) {
                    BattleUser.m_drain++;
                }
            }
        }
    }

    /// <summary>
    /// Runs once the enemy is fully scaled in. Stories always start at row index 1.
    /// </summary>
    void enemyShow()
    {
        if (this.bStory)
        {
            storyIndex = 1;
            UpdateStory();
        }
        else{
            BattleBegin();
        }
    }

    /// <summary>
    /// 인터페이스에서 호출
    /// </summary>
    public void OnPressedDefence()
    {
        // Ignored mid-attack, so the attack animation and its UserAttackEnd callback are not
        // replaced. Otherwise the guard flag is set, and Hit uses it to halve enemy damage unless
        // the enemy's attack pierces.
        Debug.Log("OnPressedDefence : " + userAni.ToString());
        if (userAni == ECHARANI.Attack)
            return;

        BattleUser.bDefense = true;
        userAni = ECHARANI.Defense;
        Sound.Instance.play(SoundName.SOUND_Shield);
    }

    public void OnReleaseDefence() {
        // Releasing always returns the character to Idle, which lets the gauge fill again.
        userAni = ECHARANI.Idle;
        BattleUser.bDefense = false;
    }

    /// <summary>
    /// Uses an active medal in a slot. Requests are ignored while the slot is cooling down, when it
    /// is empty or when it holds a passive medal. With enough fp, the cost is paid and saved, the
    /// cooldown starts and the medal's effect is applied. Otherwise a warning toast is shown.
    /// </summary>
    public void OnClickActive(int slotIdx) {
        if (BattleUser.medalCooltm[slotIdx] > 0) {
            return;
        }

        int userMedalIdx = UserData.medalSlot[slotIdx];
        if (userMedalIdx > 0) {
            int medalTableIdx = UserData.userMedalDic[userMedalIdx];
            SOMedal medal = UserData.MedalDic[medalTableIdx];
            if (medal.actpass != 0) {
                if (UserData.fp >= medal.foodpoint) {
                    UserData.fp -= medal.foodpoint;
                    UserData.SaveFP();

                    BattleUser.medalCooltm[slotIdx] = medal.cooldown;
                    MakeBattleEffect(0, EBattleEffect.ActMedal, 0);

                    if (medal.medal_attr == EMedalAttr.MEDAL_HP) {
                        BattleUser.hp += medal.value;
                        if(BattleUser.hp > BattleUser.hpMax) {
                            BattleUser.hp = BattleUser.hpMax; 
                        }
                    }else if(medal.medal_attr == EMedalAttr.MEDAL_HP_PERCENT){
                        // Heals a percentage of max HP, capped at max. With hpMax 200 and value
                        // 25, this adds 50.
                        BattleUser.hp += (BattleUser.hpMax * medal.value / 100);
                        if(BattleUser.hp > BattleUser.hpMax) {
                            BattleUser.hp = BattleUser.hpMax; 
                        }
                    }else if(medal.medal_attr == EMedalAttr.MEDAL_STUN_MUST){
                        // Stuns the enemy for 3 seconds, which freezes its gauge through
                        // GetPassiveDX.
                        BattleEnemy.ftime_stun = 3.0f;
                        MakeBattleEffect(1, EBattleEffect.StatusStun, 3);
                    }else if(medal.medal_attr == EMedalAttr.MEDAL_HASTE){
                        BattleUser.ftime_haste = 100.0f;
                        MakeBattleEffect(0, EBattleEffect.StatusHaste, 100);
                    }else if(medal.medal_attr == EMedalAttr.MEDAL_REFRESH){
                        // Clears the user's slow, poison and stun timers and closes their effect
                        // objects early, so the visuals match the cleared state.
                        BattleUser.ftime_slow = 0;
                        BattleUser.ftime_poison = 0;
                        BattleUser.ftime_stun = 0;

                        if (BattleUser.egoSlow != null) {
                            BattleUser.egoSlow.GetComponent<BattleEffect>().Close();
                            BattleUser.egoSlow = null;
                        }
                        if (BattleUser.egoPoison != null) {
                            BattleUser.egoPoison.GetComponent<BattleEffect>().Close();
                            BattleUser.egoPoison = null;
                        }
                        if (BattleUser.egoStun != null) {
                            BattleUser.egoStun.GetComponent<BattleEffect>().Close();
                            BattleUser.egoStun = null;
                        }
                    }
                    Sound.Instance.play(SoundName.SOUND_ACTmedal_use);
                }else {
                    Sound.Instance.play(SoundName.SOUND_Warning);
                    Global.Instance.CallToast("Need Food point");
                }
            }
        }
    }

    public void OnClickTalk(int answer)
    {
        // 0 follows the row's yes link and any other answer follows its no link. Both read the row
        // at the current storyIndex, so it must exist.
        if (answer == 0)
        {
            SOStory story = storyDic[storyIndex];
            if (story.nCommand == "TEXT_RANDOM")
            {
                // Picks a random row from nYes to nNo inclusive, since the integer upper bound is
                // exclusive and gets +1. With nYes 4 and nNo 6, the result is 4, 5 or 6.
                storyIndex = UnityEngine.Random.Range(story.nYes, story.nNo+1);
            //예스 or 노 하나만 랜덤으로 뽑아
                UpdateStory();
            } else {
                storyIndex = story.nYes;
                UpdateStory();
            }
        } 
        else
        {
            SOStory story = storyDic[storyIndex];
            storyIndex = story.nNo;
            UpdateStory();
        }
    }

    public void PoolBattleEffectClose(GameObject go) {
        // Registered on every pooled effect, so an effect closing by itself or through Close
        // returns here to be reused.
        go.SetActive(false);
        PoolBattleEffectList.Add(go);
    }
    public GameObject PoolBattleEffectGet() {
        GameObject go = null;
        // Takes the first free effect. When all 20 are in use, it logs and returns null.
        if (PoolBattleEffectList.Count > 0) {
            go = PoolBattleEffectList[0];
            go.SetActive(true);
            PoolBattleEffectList.Remove(go);
        }
        if (go == null) {
            Debug.Log("Fail to get GameObject from PoolList() : " + PoolBattleEffectList.Count);
        }

		return go;
    }
    /// <summary>
    /// Places a pooled effect 120 units above the root on the screen side for who, and returns it.
    /// Callers keep status effects in egoPoison, egoSlow and egoStun so they can close them early.
    /// </summary>
    public GameObject MakeBattleEffect(int who, EBattleEffect eBattle, float duration) {
        GameObject go = PoolBattleEffectGet();
        if (go == null) {
            return null;
        }

        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.up * 120.0f;
        go.transform.localRotation = Quaternion.identity;

        BattleEffect battleEffect = go.GetComponent<BattleEffect>();
        battleEffect.Show((who + direction)%2, eBattle, duration);
        return go;
    }

    /// <summary>
    /// Haste multiplies the gauge rate by 1.5 and slow by 0.4, and haste wins when both are active.
    /// A dx of 10 becomes 15 or 4.
    /// </summary>
    float GetPassiveMicroFDX(int id, float a_fdx) {
        if (id == 0) {
            if (BattleUser.ftime_haste > 0) {
                return a_fdx * (1.0f + 0.50f);
            }

            if (BattleUser.ftime_slow > 0) {
                return a_fdx * (1.0f - 0.6f);
            }
        } else {
            if (BattleEnemy.ftime_haste > 0) {
                return a_fdx * (1.0f + 0.5f);
            }
            if (BattleEnemy.ftime_slow > 0) {
                return a_fdx * (1.0f - 0.6f);
            }
        }
        return a_fdx;
    }

    /// <summary>
    /// A stunned side's gauge rate becomes 0.
    /// </summary>
    float GetPassiveDX(int id, float a_fdx) {
        id = id % 2;
        if (id == 0) {

            if (BattleUser.ftime_stun > 0) {
                return 0;
            }
        } else {
            if (BattleEnemy.ftime_stun > 0) {
                return 0;
            }
        }
        return a_fdx;
    }

    /// <summary>
    /// id is the defender. An active poison raises incoming damage by 25%, so 40 becomes 50.
    /// </summary>
    float GetPassivePoisonDemage(int id, float a_fdemage) {
        id = id % 2;
        if (id == 0) {
            if (BattleUser.ftime_poison > 0) {
                return a_fdemage * (1.0f + 0.25f);
            }
        } else {
            if (BattleEnemy.ftime_poison > 0) {
                return a_fdemage * (1.0f + 0.25f);
            }
        }
        return a_fdemage;
    }

    /// <summary>
    /// Penetration roll for the attacker id. Each penetration medal type gives its value × copies
    /// as a percent chance, capped at 60. penet1 is rolled first, then penet2 with a fresh roll.
    /// With a value of 15 and two copies, each roll has a 30% chance.
    /// </summary>
    int GetPassivePenet(int id) {
        int oProb = 0;
        int tProb = 0;

        SOMedal medal;
        SOBattleData bdata;
        if (id == 0) {
            bdata = BattleUser;
        } else {
            bdata = BattleEnemy;
        }

        if (bdata.m_penet1 <= 0 && bdata.m_penet2 <= 0) {
            return 0;
        }

            tProb = UnityEngine.Random.Range(0, 100);
        if (bdata.m_penet1 > 0) {
            medal = UserData.GetMedalByName("medal_pas_penet1");
            if (medal == null) {
                return 0;
            }
            // The chance is checked against a roll from 0 to 99, so 30 passes on rolls 0 to 29.
            oProb = medal.value * bdata.m_penet1;
            if (oProb > 60) {
                oProb = 60;
            }
            if (tProb < oProb) {
                bdata.m_effect_penet = 1;
                MakeBattleEffect(id, EBattleEffect.AttackPenet, 1);
                return 1;
            }
        }

            tProb = UnityEngine.Random.Range(0, 100);
        if (bdata.m_penet2 > 0) {
            medal = UserData.GetMedalByName("medal_pas_penet2");
            if (medal == null) {
                return 0;
            }
            oProb = medal.value * bdata.m_penet2;
            if (oProb > 60) {
                oProb = 60;
            }
            if (tProb < oProb) {
                bdata.m_effect_penet = 1;
                MakeBattleEffect(id, EBattleEffect.AttackPenet, 1);
                return 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// Decides extra swings for attacker id. While a pending count remains, one is consumed instead
    /// of rolling. Otherwise a single roll is tested against triple (2 extra swings), then double
    /// (1 extra). With triple at 20% and double at 30%, a roll of 25 grants a double. Hit keeps
    /// swinging while the count is above zero, so a triple gives three hits in total.
    /// </summary>
    void SetPassiveAttack(int id) {
        int oProb = 0;
        int tProb = 0;

        SOMedal medal;
        SOBattleData bdata;
        if (id == 0) {
            bdata = BattleUser;
        } else {
            bdata = BattleEnemy;
        }

        if (bdata.attack_again > 0) {
            bdata.attack_again--;
            return;
        }

        if (bdata.m_double_at <= 0 && bdata.m_triple_at <= 0) {
            return;
        }

            tProb = UnityEngine.Random.Range(0, 100);

        if (bdata.m_triple_at > 0 ) {
            medal = UserData.GetMedalByName("medal_pas_tripleat");
            oProb = medal.value * bdata.m_triple_at;
            if(oProb > 60) {
                oProb = 60;
            }
            if (tProb < oProb) {
                bdata.attack_again = 2;
                return;
            }
        }
        if (bdata.m_double_at > 0) {
            medal = UserData.GetMedalByName("medal_pas_doubleat");
            oProb = medal.value * bdata.m_double_at;
            if (oProb > 60) {
                oProb = 60;
            }
            if (tProb < oProb) {
                bdata.attack_again = 1;
                return;
            }
        }
    }

    /// <summary>
    /// id is the defender. A successful roll turns the damage into 0 and shows the no-damage
    /// effect.
    /// </summary>
    float GetPassiveNoDemage(int id, float a_fdemage) {

        int oProb = 0;
        int tProb = 0;

        SOMedal medal;
        SOBattleData bdata;
        if (id == 0) {
            bdata = BattleUser;
        } else {
            bdata = BattleEnemy;
        }

        if (bdata.m_nodemage <= 0) {
            return a_fdemage;
        }

        tProb = UnityEngine.Random.Range(0, 100);

        if (bdata.m_nodemage > 0) {
            medal = UserData.GetMedalByName("medal_pas_nodamage");
            oProb = medal.value * bdata.m_nodemage;
            if (oProb > 60) {
                oProb = 60;
            }
            if (tProb < oProb) {
                bdata.m_effect_nodemage = 1;
                MakeBattleEffect(id, EBattleEffect.DefendNoDamage, 1.0f);
                return (a_fdemage - (a_fdemage * 1.0f));
            }
        }

        return a_fdemage;
    }

    /// <summary>
    /// id is the defender. A successful roll removes 10% of the damage, so 50 becomes 45.
    /// </summary>
    float GetPassiveDefenceDemage(int id, float a_fdemage) {

        int oProb = 0;
        int tProb = 0;

        SOMedal medal;
        SOBattleData bdata;
        if (id == 0) {
            bdata = BattleUser;
        } else {
            bdata = BattleEnemy;
        }

        if (bdata.m_defence <= 0) {
            return a_fdemage;
        }

        tProb = UnityEngine.Random.Range(0, 100);

        if (bdata.m_defence > 0) {
            medal = UserData.GetMedalByName("medal_pas_defence");
            oProb = medal.value * bdata.m_defence;
            if (oProb > 60) {
                oProb = 60;
            }
            if (tProb < oProb) {
                return (a_fdemage - (a_fdemage * 0.1f));
            }
        }

        return a_fdemage;
    }

    /// <summary>
    /// No roll decides drain: with any drain medals the attacker heals 5% of the damage per copy,
    /// at least 1. Damage 30 with one copy gives 1.5, which becomes 1, and damage 80 with two
    /// copies gives 8.
    /// </summary>
    float GetPassiveDrainHP(int id, float a_fdemage) {

        int oProb = 0;
        int tProb = 0;

        SOMedal medal;
        SOBattleData bdata;
        if (id == 0) {
            bdata = BattleUser;
        } else {
            bdata = BattleEnemy;
        }

        if (bdata.m_drain <= 0) {
            return 0;
        }

        tProb = UnityEngine.Random.Range(0, 100);

        if (bdata.m_drain > 0) {
            medal = UserData.GetMedalByName("medal_pas_drain");
            if (a_fdemage * 0.05f * bdata.m_drain < 2.0f) {
                return 1.0f;
            }
            return (a_fdemage * 0.05f * bdata.m_drain);
        }

        return 0;
    }

    /// <summary>
    /// Status rolls for one hit, with id as the attacker. For poison, slow and stun in turn, the
    /// defender's resist medals may first clear an active status. If they did not, the attacker's
    /// medal may apply it, but only when the defender is not already affected. Durations are 40, 30
    /// and 10 seconds.
    /// </summary>
    void SetPassiveTime(int id) {

        int oProb = 0;
        int tProb = 0;

        SOMedal medal;
        SOBattleData ndata;//나(보유한 메달 값)
        SOBattleData bdata;//적(효과 보는 사람)
        if (id == 0) {
            ndata = BattleUser;
            bdata = BattleEnemy;
        } else {
            ndata = BattleEnemy;
            bdata = BattleUser;
        }

        // An already poisoned defender shows the poison-hit effect, placed from id.
        if (bdata.ftime_poison > 0) {
            bdata.m_effect_poisonhit = 1;
            MakeBattleEffect(id, EBattleEffect.StatusPoisionHit, 1);
        }

        int poisonProcessed = 0;

        if (bdata.m_anti_poison > 0) {
            medal = UserData.GetMedalByName("medal_pas_resistpoison");
            oProb = medal.value * bdata.m_anti_poison;//방지력 = 밸류값
            if (oProb > 60) {
                oProb = 60;//최대 방지력은 60을 넘지 않고
            }

            tProb = UnityEngine.Random.Range(0, 100);//랜덤으로 방지되면 poision은 0
            if (tProb < oProb) {
                bdata.ftime_poison = 0;
                if (bdata.egoPoison != null) {
                    bdata.egoPoison.GetComponent<BattleEffect>().Close();
                    bdata.egoPoison = null;
                }
                poisonProcessed = 1;
            }
        }

        // A cure on this hit blocks reapplication, and an active poison is not refreshed.
        if (ndata.m_poison > 0 && poisonProcessed == 0 && bdata.ftime_poison <= 0) {
            medal = UserData.GetMedalByName("medal_pas_poison");
            oProb = medal.value * ndata.m_poison;
            if (oProb > 60) {
                oProb = 60;
            }

            tProb = UnityEngine.Random.Range(0, 100);
            if (tProb < oProb) {
                bdata.ftime_poison = 40;
                bdata.egoPoison = MakeBattleEffect((id + 1) % 2, EBattleEffect.StatusPoision, 40);
            }
        }


        int slowProcessed = 0;

        if (bdata.m_anti_slow > 0) {
            medal = UserData.GetMedalByName("medal_pas_resistslow");
            oProb = medal.value * bdata.m_anti_slow;//방지력 = 밸류값
            if (oProb > 60) {
                oProb = 60;//최대 방지력은 60을 넘지 않고
            }

            tProb = UnityEngine.Random.Range(0, 100);
            if (tProb < oProb) {
                if (bdata.egoSlow != null) {
                    bdata.egoSlow.GetComponent<BattleEffect>().Close();
                    bdata.egoSlow = null;
                }
                bdata.ftime_slow = 0;
                slowProcessed = 1;
            }
        }

        if (ndata.m_slow > 0 && slowProcessed == 0 && bdata.ftime_slow <= 0) {
            medal = UserData.GetMedalByName("medal_pas_slow");
            oProb = medal.value * ndata.m_slow;
            if (oProb > 60) {
                oProb = 60;
            }

            tProb = UnityEngine.Random.Range(0, 100);
            if (tProb < oProb) {
                bdata.ftime_slow = 30;
                bdata.egoSlow = MakeBattleEffect((id + 1) % 2, EBattleEffect.StatusSlow, 30);
            }
        }


        int stunProcessed = 0;

        if (bdata.m_anti_stun > 0) {
            medal = UserData.GetMedalByName("medal_pas_resiststun");
            oProb = medal.value * bdata.m_anti_stun;//방지력 = 밸류값
            if (oProb > 60) {
                oProb = 60;//최대 방지력은 60을 넘지 않고
            }

            tProb = UnityEngine.Random.Range(0, 100);
            if (tProb < oProb) {
                if (bdata.egoStun != null) {
                    bdata.egoStun.GetComponent<BattleEffect>().Close();
                    bdata.egoStun = null;
                }
                bdata.ftime_stun = 0;
                stunProcessed = 1;
            }
        }

        if (ndata.m_stun > 0 && stunProcessed == 0 && bdata.ftime_stun <= 0) {
            medal = UserData.GetMedalByName("medal_pas_stun");
            oProb = medal.value * ndata.m_stun;
            if (oProb > 60) {
                oProb = 60;
            }

            tProb = UnityEngine.Random.Range(0, 100);
            if (tProb < oProb) {
                bdata.ftime_stun = 10;
                bdata.egoStun = MakeBattleEffect((id + 1) % 2, EBattleEffect.StatusStun, 10);
            }
        }
    }
}
