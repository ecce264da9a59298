/*
 * Keeps the player's saved state and the game's lookup tables in static fields that any code can
 * reach without an instance. Awake runs in a fixed order: it resets the pick counters, sets the
 * data path and language, and reads each stat from PlayerPrefs, writing some defaults back on
 * first run. It then calls Loadings, which fills the read-only tables from JSON text assets before
 * loading the user's goods, foods, items and medals, and only after that adjusts the medal slots.
 * Each Save method writes one value back and flushes PlayerPrefs, and a few of them also report a
 * leaderboard score. The stat getters add equipped medal bonuses to stored base values, and the
 * random pickers draw from the tables using star filters and per-session counters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Security;
using SimpleJSON;


/// <summary>
/// Every field is static, so the data outlives the component. The table loaders call Dictionary.Add
/// without clearing first, so Awake must run only once per process, or the first repeated idx
/// throws.
/// </summary>
public class UserData : MonoBehaviour
{

    public static bool bIntroStory = false;

    public static int Sound = 0;
    /// <summary>
    /// ProcessGood sets this to 123 on every tick while good 8 is active and running, and sets it
    /// back to 0 when good 8 expires.
    /// </summary>
    public static int AI = 0;

    /// <summary>
    /// Each slot holds a key into userMedalDic. The value 0 marks an empty slot, and -1 marks a
    /// slot that is not open. SetMedalSlot fills only slots holding 0, and the stat getters read
    /// only slots holding a value above 0, so a -1 slot takes no part in either.
    /// </summary>
    public static int[] medalSlot = new int[3];
    public static SOMedalPas userMDPAS = null;

    /// <summary>
    /// Goods the player owns, keyed by idx and rebuilt from the .god files by LoadUserGood. When
    /// good 0 is missing, LoadUserGood inserts the GoodDic[0] object itself, so changes to that
    /// entry's nTime or onoff also change the table entry.
    /// </summary>
    public static Dictionary<int, SOGood> userGoodDic = new Dictionary<int, SOGood>();
    /// <summary>
    /// Food idx values the player holds, stored as a JSON array under USFOOD. Because it is a list,
    /// the same idx can appear more than once.
    /// </summary>
    public static List<int> userFoodList = new List<int>();
    public static List<int> userItemList = new List<int>();
    /// <summary>
    /// Maps a user medal key, issued by GetUserMedalIndex, to a MedalDic idx. This lets the player
    /// own several copies of one medal, and medalSlot stores these keys rather than MedalDic
    /// indices.
    /// </summary>
    public static Dictionary<int, int> userMedalDic = new Dictionary<int, int>();

    /// <summary>
    /// The read-only tables below are filled once by Loadings from Resources. StringDic is the
    /// exception: LoadString rebuilds it for the current language.
    /// </summary>
    public static Dictionary<int, SOEnemyAni> EnemyAniDic = new Dictionary<int, SOEnemyAni>();
    public static Dictionary<int, SOEnemy> EnemyDic = new Dictionary<int, SOEnemy>();
    public static Dictionary<int, SOFood> FoodDic = new Dictionary<int, SOFood>();
    public static Dictionary<int, SOGood> GoodDic = new Dictionary<int, SOGood>();
    public static Dictionary<int, SOItem> ItemDic = new Dictionary<int, SOItem>();
    public static Dictionary<int, SOMedal> MedalDic = new Dictionary<int, SOMedal>();
    /// <summary>
    /// Keyed by the attribute name with spaces removed, so two rows with the same name make Add
    /// throw.
    /// </summary>
    public static Dictionary<string, SOMedalAttr> MedalAttrDic = new Dictionary<string, SOMedalAttr>();
    public static Dictionary<int, SONpc> NpcDic = new Dictionary<int, SONpc>();
    public static Dictionary<int, SOStory> StoryDic = new Dictionary<int, SOStory>();
    public static Dictionary<int, SOString> StringDic = new Dictionary<int, SOString>();

    /// <summary>
    /// Per-session pick counters used by GetRandomFood. Index 0 counts every pick, and indices 1 to
    /// 3 count picks of that star rating. Awake zeroes them and they are never saved, so every
    /// nstar in the food table must lie between 0 and 3.
    /// </summary>
    private static int[] g_aGameItemFoodCount = new int[4];
    /// <summary>
    /// The same counters for GetRandomItem, kept apart so food picks and item picks escalate
    /// independently.
    /// </summary>
    private static int[] g_aGameItemItemCount = new int[4];
    /// <summary>
    /// Highest user medal key seen so far. GetUserMedalIndex increments it before returning it, so
    /// the first key issued is 1 and 0 never appears as a key, which keeps 0 free to mean an empty
    /// medal slot.
    /// </summary>
    private static int UserMedalIndex = 0;


    public static int stage ;

    public static int hp = 0;
    /// <summary>
    /// hp_max, at and dx hold strings produced by SecurityIII.Encrypt and are read back through
    /// SecurityIII.GetInt. hp, by contrast, is a plain int.
    /// </summary>
    public static string hp_max;
    public static string at;
    public static string dx;
    /// <summary>
    /// Defaults to 100. Only SaveFP clamps it to that ceiling, and only at the moment of saving.
    /// </summary>
    public static int fp = 100;

    public static int ball_hp = 0;
    public static int ball_at = 0;
    public static int ball_dx = 0;

    public static string exps;
    public static string experience;
    public static string dotory;
    /// <summary>
    /// Persisted under the key CHARSIZE. SetGood replaces it with the SecurityIII.Encrypt form of
    /// the active good's idx, and ProcessGood restores it from PREVCHAR.
    /// </summary>
    public static string charIndex;


    /// <summary>
    /// Any value above 0 makes GameItem_GetEnemy use the full stage-8 enemy pool and makes GetNPC
    /// add both late NPCs.
    /// </summary>
    public static int nEnding = 0;
    public static int nCatchEvent = 0;
    public static int nCatchEventMax;

    /// <summary>
    /// SaveJewelry clamps this to EVal.MAX_JEWELRY before writing it.
    /// </summary>
    public static int jewelry = 0;
    public static int numEvents = 0;

    public static int numKills = 0;


    /// <summary>
    /// Set in Awake before Loadings. SaveUserGood and LoadUserGood build paths from it, so they
    /// must not run before Awake.
    /// </summary>
    public static string DataPath;
    public static string myLanguage;

    /// <summary>
    /// The order of steps matters here. The data path and language must be set before Loadings,
    /// because LoadUserGood and LoadString read them. Loadings must finish before the slot fix-up,
    /// because that step reads userGoodDic.
    /// </summary>
    void Awake()
    {
        // The counters are static and survive the component, so they are cleared here explicitly.
        g_aGameItemFoodCount[0] = 0;
        g_aGameItemFoodCount[1] = 0;
        g_aGameItemFoodCount[2] = 0;
        g_aGameItemFoodCount[3] = 0;

        g_aGameItemItemCount[0] = 0;
        g_aGameItemItemCount[1] = 0;
        g_aGameItemItemCount[2] = 0;
        g_aGameItemItemCount[3] = 0;

        DataPath = Application.persistentDataPath;

        // An empty stored value means no language has been chosen yet. The system language is
        // mapped to a code, and that code is saved at once so later launches keep it.
        myLanguage = PlayerPrefs.GetString("LAN", string.Empty);
        if (myLanguage == string.Empty)
        {
            myLanguage = GetLanguageKeyword(Application.systemLanguage);
            SaveLanguage(myLanguage);
        }

        stage = PlayerPrefs.GetInt("STAGE", 0);

        hp = PlayerPrefs.GetInt("HP", 0);
        hp_max = PlayerPrefs.GetString("HP_MAX", string.Empty);
        // An empty HP_MAX means no stats have been saved yet. Max HP then starts at 12 and current
        // HP is set to 12, and both are written. This is the only place hp is reset this way.
        if (hp_max == string.Empty)
        {
            hp_max = SecurityIII.Encrypt("12");
            hp = 12;

            SaveHPMax();
            SaveHP();
        }

        at = PlayerPrefs.GetString("AT", string.Empty);
        if (at == string.Empty)
        {
            // Default attack of 5, saved at once.
            at = SecurityIII.Encrypt("5");
            SaveAT();
        }

        dx = PlayerPrefs.GetString("DX", string.Empty);
        if (dx == string.Empty)
        {
            // Default DX of 4. It stays in memory only and is written when SaveDX is called.
            dx = SecurityIII.Encrypt("4");
        }

        fp = PlayerPrefs.GetInt("FP", 100);

        ball_hp = PlayerPrefs.GetInt("BALLHP", 0);
        ball_at = PlayerPrefs.GetInt("BALLAT", 0);
        ball_dx = PlayerPrefs.GetInt("BALLDX", 0);

        exps = PlayerPrefs.GetString("EXPS", string.Empty);
        experience = PlayerPrefs.GetString("EXPER", string.Empty);
        dotory = PlayerPrefs.GetString("DOTORY", string.Empty);
        charIndex = PlayerPrefs.GetString("CHARSIZE", string.Empty);

        nEnding = PlayerPrefs.GetInt("ENDING", 0);
        nCatchEvent = PlayerPrefs.GetInt("CATCHEVENT", 0);
        nCatchEventMax = PlayerPrefs.GetInt("EVENTMAX", 20);


        jewelry = PlayerPrefs.GetInt("JEWELRY", 0);
        numEvents = PlayerPrefs.GetInt("EVENTS", 0);

        numKills = PlayerPrefs.GetInt("KILLS", 0);


        // Loads the tables and then the user collections. It must come before the slot fix-up
        // below, which checks userGoodDic.
        Loadings();

        // By default slot 0 is open and empty (0), while slots 1 and 2 are not open (-1).
        medalSlot[0] = PlayerPrefs.GetInt("SLOT0", 0);
        medalSlot[1] = PlayerPrefs.GetInt("SLOT1", -1);
        medalSlot[2] = PlayerPrefs.GetInt("SLOT2", -1);
        // Owning good 1 opens slot 1 and owning good 2 opens slot 2. The check requires the slot
        // to still be -1, so a slot already holding a medal key is left untouched.
        if (userGoodDic.ContainsKey(1) && medalSlot[1] == -1)
        {
            medalSlot[1] = 0;
            PlayerPrefs.SetInt("SLOT1", medalSlot[1]);
            PlayerPrefs.Save();
        }
        if (userGoodDic.ContainsKey(2) && medalSlot[2] == -1)
        {
            medalSlot[2] = 0;
            PlayerPrefs.SetInt("SLOT2", medalSlot[2]);
            PlayerPrefs.Save();
        }


    }

    /// <summary>
    /// Only stores and persists the code. StringDic keeps the old language until LoadString is
    /// called again.
    /// </summary>
    public static void SaveLanguage(string language)
    {
        myLanguage = language;
        PlayerPrefs.SetString("LAN", myLanguage);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Maps the platform language to a two-letter code that LoadString appends to "Lan/json_". The
    /// codes are this project's own, so for example Estonian maps to "es" and Spanish to "sp".
    /// </summary>
    public static string GetLanguageKeyword(SystemLanguage systemLanguage)
    {
        string keyword = string.Empty;
        if( systemLanguage == SystemLanguage.Korean )
        {
            keyword = "kr";
        }
        else if(systemLanguage == SystemLanguage.English )
        {
            keyword = "en";
        }
        else if( systemLanguage == SystemLanguage.Japanese )
        {
            keyword = "jp";
        }
        else if( systemLanguage == SystemLanguage.Afrikaans )
        {
            keyword = "af";
        }
        else if( systemLanguage == SystemLanguage.Arabic )
        {
            keyword = "ar";
        }
        else if( systemLanguage == SystemLanguage.Belarusian )
        {
            keyword = "be";
        }
        else if( systemLanguage == SystemLanguage.Bulgarian )
        {
            keyword = "bu";
        }
        else if( systemLanguage == SystemLanguage.ChineseSimplified || systemLanguage == SystemLanguage.Chinese )
        {
            // Generic Chinese is grouped with Simplified Chinese and shares its string table.
            keyword = "cs";
        }
        else if( systemLanguage == SystemLanguage.ChineseTraditional )
        {
            keyword = "cc";
        }
        else if( systemLanguage == SystemLanguage.Czech )
        {
            keyword = "ch";
        }
        else if( systemLanguage == SystemLanguage.Danish )
        {
            keyword = "dn";
        }
        else if( systemLanguage == SystemLanguage.Dutch )
        {
            keyword = "ne";
        }
        else if( systemLanguage == SystemLanguage.Estonian )
        {
            keyword = "es";
        }
        else if( systemLanguage == SystemLanguage.Finnish )
        {
            keyword = "pn";
        }
        else if( systemLanguage == SystemLanguage.French )
        {
            keyword = "fr";
        }
        else if( systemLanguage == SystemLanguage.German )
        {
            keyword = "ge";
        }
        else if( systemLanguage == SystemLanguage.Greek )
        {
            keyword = "gr";
        }
        else if( systemLanguage == SystemLanguage.Hebrew )
        {
            keyword = "hb";
        }
        else if( systemLanguage == SystemLanguage.Hungarian )
        {
            keyword = "hu";
        }
        else if( systemLanguage == SystemLanguage.Indonesian )
        {
            keyword = "in";
        }
        else if( systemLanguage == SystemLanguage.Italian )
        {
            keyword = "it";
        }
        else if( systemLanguage == SystemLanguage.Latvian )
        {
            keyword = "la";
        }
        else if( systemLanguage == SystemLanguage.Lithuanian )
        {
            keyword = "li";
        }
        else if( systemLanguage == SystemLanguage.Norwegian )
        {
            keyword = "nu";
        }
        else if( systemLanguage == SystemLanguage.Polish )
        {
            keyword = "po";
        }
        else if( systemLanguage == SystemLanguage.Portuguese )
        {
            keyword = "pr";
        }
        else if( systemLanguage == SystemLanguage.Romanian )
        {
            keyword = "rm";
        }
        else if( systemLanguage == SystemLanguage.Russian )
        {
            keyword = "ru";
        }
        else if( systemLanguage == SystemLanguage.SerboCroatian )
        {
            keyword = "cr";
        }
        else if( systemLanguage == SystemLanguage.Slovak )
        {
            keyword = "sk";
        }
        else if( systemLanguage == SystemLanguage.Slovenian )
        {
            keyword = "sn";
        }
        else if( systemLanguage == SystemLanguage.Spanish )
        {
            keyword = "sp";
        }
        else if( systemLanguage == SystemLanguage.Swedish )
        {
            keyword = "sw";
        }
        else if( systemLanguage == SystemLanguage.Thai )
        {
            keyword = "ta";
        }
        else if( systemLanguage == SystemLanguage.Turkish )
        {
            keyword = "tu";
        }
        else if( systemLanguage == SystemLanguage.Ukrainian )
        {
            keyword = "wo";
        }
        else if( systemLanguage == SystemLanguage.Vietnamese )
        {
            keyword = "vt";
        }
        else
        {
            // Any language not listed, including Unknown, falls back to English.
            keyword = "en";
        }

        return keyword;

    }

    /// <summary>
    /// Writes all three slots together, so callers can change several entries and save once.
    /// </summary>
    public static void SaveSlots()
    {
        PlayerPrefs.SetInt("SLOT0", medalSlot[0]);
        PlayerPrefs.SetInt("SLOT1", medalSlot[1]);
        PlayerPrefs.SetInt("SLOT2", medalSlot[2]);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns whole seconds since the Unix epoch as text. The invariant culture makes '.' the
    /// decimal separator, and splitting on it drops the fraction. For example, 12345.678 becomes
    /// "12345". A whole number has no '.', so the split returns it unchanged.
    /// </summary>
    public static string MakeTimeKey()
    {
        string result = null;
        DateTime time = DateTime.UtcNow;
        DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        result = (time - epoch).TotalSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture);
        string[] arStr = result.Split('.');
        result = arStr[0];
        return result;
    }

    /// <summary>
    /// Returns true once at least li_ScheduleTime (2) hours have passed since the mark stored under
    /// TODAY, measured in hours since the epoch, and then moves the mark to the current time. With
    /// a stored 100.5 and a current 102.6, it returns true and stores 102.6. When no mark exists,
    /// the default "0" makes the first call return true.
    /// </summary>
    public static bool isAnotherDay()
    {
        double li_ScheduleTime = 2d;
        
        string today = PlayerPrefs.GetString("TODAY", "0");
        double nextday = double.Parse(today) + li_ScheduleTime;

        DateTime time = DateTime.UtcNow;
        DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        TimeSpan span = time - epoch;
        double hours = span.TotalHours;
        if (hours >= nextday)
        {
            PlayerPrefs.SetString("TODAY", hours.ToString());
            PlayerPrefs.Save();
            return true;
        }
        else
        {
            return false;
        }


    }

    /// <summary>
    /// Uses local time, unlike MakeTimeKey and isAnotherDay, which use UTC.
    /// </summary>
    public static int GetHour()
    {
        return DateTime.Now.Hour;
    }

    public static int GetMin()
    {
        return DateTime.Now.Minute;
    }

    /// <summary>
    /// Increments and saves the count first, then reports only on multiples of 10. Going from 9 to
    /// 10 reports 10, and 11 reports nothing.
    /// </summary>
    public static void SaveEvents()
    {
        numEvents++;
        PlayerPrefs.SetInt("EVENTS", numEvents);
        PlayerPrefs.Save();

        if (numEvents%10 == 0)
        {
            MyGooglePlayServiceManager.Instance.ReportScore(ELeaderBoard.Events, numEvents);
        }
    }

    /// <summary>
    /// Reports the new kill total on every call.
    /// </summary>
    public static void SaveKills()
    {
        numKills++;
        PlayerPrefs.SetInt("KILLS", numKills);
        PlayerPrefs.Save();

        MyGooglePlayServiceManager.Instance.ReportScore(ELeaderBoard.Kill, numKills);
    }

    /// <summary>
    /// Reports the stage to the leaderboard, then saves it.
    /// </summary>
    public static void SaveStage()
    {
        MyGooglePlayServiceManager.Instance.ReportScore(ELeaderBoard.Stage, stage);

        PlayerPrefs.SetInt("STAGE", stage);
        PlayerPrefs.Save();
    }

    public static void SaveHP()
    {
        PlayerPrefs.SetInt("HP", hp);
        PlayerPrefs.Save();
    }

    public static void SaveHPMax()
    {
        PlayerPrefs.SetString("HP_MAX", hp_max);
        PlayerPrefs.Save();
    }

    public static void SaveAT()
    {
        PlayerPrefs.SetString("AT", at);
        PlayerPrefs.Save();
    }

    public static void SaveDX()
    {
        PlayerPrefs.SetString("DX", dx);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Clamps only the upper bound. A negative fp is saved as it is.
    /// </summary>
    public static void SaveFP()
    {
        if (fp > 100)
        {
            fp = 100;
        }
        PlayerPrefs.SetInt("FP", fp);
        PlayerPrefs.Save();
    }

    public static void SaveBall_hp()
    {
        PlayerPrefs.SetInt("BALLHP", ball_hp);
        PlayerPrefs.Save();
    }

    public static void SaveBall_at()
    {
        PlayerPrefs.SetInt("BALLAT", ball_at);
        PlayerPrefs.Save();
    }

    public static void SaveBall_dx()
    {
        PlayerPrefs.SetInt("BALLDX", ball_dx);
        PlayerPrefs.Save();
    }

    public static void SaveEXPS()
    {
        PlayerPrefs.SetString("EXPS", exps);
        PlayerPrefs.Save();
    }

    public static void SaveExperience()
    {
        PlayerPrefs.SetString("EXPER", experience);
        PlayerPrefs.Save();
    }

    public static void SaveDotory()
    {
        PlayerPrefs.SetString("DOTORY", dotory);
        PlayerPrefs.Save();
    }

    public static void SaveCharIndex()
    {
        PlayerPrefs.SetString("CHARSIZE", charIndex);
        PlayerPrefs.Save();
    }

    public static void SaveEnding()
    {
        PlayerPrefs.SetInt("ENDING", nEnding);
        PlayerPrefs.Save();
    }

    public static void SaveCatchEvent()
    {
        PlayerPrefs.SetInt("CATCHEVENT", nCatchEvent);
        PlayerPrefs.Save();
    }

    public static void SaveCatchEventMax()
    {
        PlayerPrefs.SetInt("EVENTMAX", nCatchEventMax);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Clamps only the upper bound, at EVal.MAX_JEWELRY.
    /// </summary>
    public static void SaveJewelry()
    {
        if (jewelry > (int)EVal.MAX_JEWELRY)
        {
            jewelry = (int)EVal.MAX_JEWELRY;
        }
        PlayerPrefs.SetInt("JEWELRY", jewelry);
        PlayerPrefs.Save();
    }


    /// <summary>
    /// Loads the tables first because the user loaders depend on them: LoadUserGood reads
    /// GoodDic[0], and SetGood reads GoodDic. LoadString relies on myLanguage, which Awake sets
    /// beforehand.
    /// </summary>
    private void Loadings()
    {
        LoadEnemyAni();
        LoadEnemy();
        LoadFood();
        LoadGood();
        LoadItem();
        LoadMedal();
        LoadMedalAttr();

        Debug.Log("LoadNpc");
        LoadNpc();

        Debug.Log("LoadStory");
        LoadStory();

        Debug.Log("LoadString");
        LoadString();

        Debug.Log("LoadUserGood");
        LoadUserGood();

        Debug.Log("LoadUserFood");
        LoadUserFood();

        Debug.Log("LoadUserItem");
        LoadUserItem();

        Debug.Log("LoadUserMedal");
        LoadUserMedal();

    }


    /// <summary>
    /// Every table loader follows the same pattern. It parses a JSON array from Resources/Data,
    /// creates one ScriptableObject per element, copies the fields, and adds it under its idx. A
    /// missing asset leaves ta null, and a repeated idx makes Add throw.
    /// </summary>
    public static void LoadEnemyAni()
    {

        TextAsset ta = (TextAsset)Resources.Load("Data/json_enemyani");

        JSONNode node = JSONNode.Parse(ta.text);
        int cnt = node.Count;
        for (int i = 0; i < cnt; i++)
        {
            SOEnemyAni m = ScriptableObject.CreateInstance<SOEnemyAni>();
            m.idx = node[i]["idx"].AsInt;
            m.sname = (string)node[i]["name"];
            // Spaces are removed from names so they match the space-free literals compared in
            // GameItem_GetEnemy, GameItem_GetBoss and GetNPC.
            m.sname = m.sname.Replace(" ", string.Empty);
            m.idle = (string)node[i]["idle"];
            m.idlecnt = node[i]["idlecnt"].AsInt;
            m.atk = (string)node[i]["atk"];
            m.atkcnt = node[i]["atkcnt"].AsInt;
            m.dam = (string)node[i]["dam"];
            m.damcnt = node[i]["damcnt"].AsInt;
            m.def = (string)node[i]["def"];
            m.defcnt = node[i]["defcnt"].AsInt;
            EnemyAniDic.Add(m.idx, m);
        }

        Debug.Log("LoadEnemyAni : " + EnemyAniDic.Count);
    }

    public static void LoadEnemy()
    {

        TextAsset ta = (TextAsset)Resources.Load("Data/json_enemy");

        JSONNode node = JSONNode.Parse(ta.text);
        int cnt = node.Count;
        for (int i = 0; i < cnt; i++)
        {
            SOEnemy m = ScriptableObject.CreateInstance<SOEnemy>();
            m.idx = node[i]["idx"].AsInt;
            m.sname = (string)node[i]["name"];
            m.sname = m.sname.Replace(" ", string.Empty);
            m.npc = (string)node[i]["npc"];
            // Every '0' character is removed, not only a lone zero. A field of "0" becomes empty,
            // and "a10" becomes "a1".
            m.npc = m.npc.Replace("0", string.Empty);
            m.npc = m.npc.Replace(" ", string.Empty);
            m.hp = node[i]["hp"].AsInt;
            m.at = node[i]["at"].AsInt;
            m.dx = node[i]["dx"].AsInt;
            m.defper = node[i]["defper"].AsInt;
            m.defatk = node[i]["defatk"].AsInt;
            m.exp = node[i]["exp"].AsInt;
            m.rate = node[i]["rate"].AsInt;
            m.dietype = node[i]["dietype"].AsInt;
            m.spec = (string)node[i]["spec"];
            m.spec = m.spec.Replace(" ", string.Empty);
            // The same stripping of spaces and every '0' character is applied to spec.
            m.spec = m.spec.Replace("0", string.Empty);
            EnemyDic.Add(m.idx, m);
        }

        Debug.Log("LoadEnemy : " + EnemyDic.Count);
    }

    public static void LoadFood()
    {

        TextAsset ta = (TextAsset)Resources.Load("Data/json_food");

        JSONNode node = JSONNode.Parse(ta.text);
        int cnt = node.Count;
        for (int i = 0; i < cnt; i++)
        {

            SOFood m = ScriptableObject.CreateInstance<SOFood>();
            m.idx = node[i]["idx"].AsInt;
            m.sname = (string)node[i]["name"];
            m.sname = m.sname.Replace(" ", string.Empty);
            m.image = (string)node[i]["image"];
            m.image = m.image.Replace(" ", string.Empty);
            m.nstar = node[i]["nstar"].AsInt;
            // The JSON column foodpoint is stored in fp, and expoint is stored in exp.
            m.fp = node[i]["foodpoint"].AsInt;
            m.exp = node[i]["expoint"].AsInt;
            FoodDic.Add(m.idx, m);
        }

    }

    public static void LoadGood()
    {

        TextAsset ta = (TextAsset)Resources.Load("Data/json_good");

        JSONNode node = JSONNode.Parse(ta.text);
        int cnt = node.Count;
        for (int i = 0; i < cnt; i++)
        {
            SOGood m = ScriptableObject.CreateInstance<SOGood>();
            m.idx = node[i]["idx"].AsInt;
            // The table column for the image is "img". The user .god files written by SaveUserGood
            // use "image" instead.
            m.image = (string)node[i]["img"];
            m.image = m.image.Replace(" ", string.Empty);
            m.nPrice = node[i]["nPrice"].AsInt;
            // The table holds the full duration. ProcessGood counts down only the user's copy, and
            // SetGood compares the two values.
            m.nTime = node[i]["nTime"].AsFloat;
            m.onoff = node[i]["OnOff"].AsInt;
            GoodDic.Add(m.idx, m);
        }

    }

    public static void LoadItem()
    {

        TextAsset ta = (TextAsset)Resources.Load("Data/json_item");

        JSONNode node = JSONNode.Parse(ta.text);
        int cnt = node.Count;
        for (int i = 0; i < cnt; i++)
        {

            SOItem m = ScriptableObject.CreateInstance<SOItem>();
            m.idx = node[i]["idx"].AsInt;
            m.sname = (string)node[i]["name"];
            m.sname = m.sname.Replace(" ", string.Empty);
            m.image = (string)node[i]["image"];
            m.image = m.image.Replace(" ", string.Empty);
            m.nstar = node[i]["nstar"].AsInt;
            ItemDic.Add(m.idx, m);
        }

    }

    public static void LoadMedal()
    {

        TextAsset ta = (TextAsset)Resources.Load("Data/json_medal");

        JSONNode node = JSONNode.Parse(ta.text);
        int cnt = node.Count;
        for (int i = 0; i < cnt; i++)
        {
            SOMedal m = ScriptableObject.CreateInstance<SOMedal>();
            m.idx = node[i]["idx"].AsInt;
            m.sname = (string)node[i]["name"];
            m.sname = m.sname.Replace(" ", string.Empty);
            // Also sets the Unity object name, which GetMedalByName compares against.
            m.name = m.sname;
            m.actpass = node[i]["ActOrPass"].AsInt;
            m.image = (string)node[i]["image"];
            m.image = m.image.Replace(" ", string.Empty);
            m.nstar = node[i]["nstar"].AsInt;
            string s = (string)node[i]["medal_attr"];
            s = s.Replace(" ", string.Empty);
            m.medal_attr = EMedalAttr.MEDAL_NONE;
            // Compares the text against the enum names for values 1 to 20. An attribute outside
            // that range can never be matched, and a row with no match keeps MEDAL_NONE and has
            // its idx and name logged.
            for (int j = 1; j <= 20; j++)
            {
                EMedalAttr attr = (EMedalAttr)j;
                if (s.Equals(attr.ToString()))
                {
                    m.medal_attr = attr;
                }
            }

            if (m.medal_attr == EMedalAttr.MEDAL_NONE)
            {

                Debug.Log(string.Empty + m.idx + "," + m.sname);

            }

            m.value = node[i]["value"].AsInt;
            m.cooldown = node[i]["cooldown"].AsInt;

            m.foodpoint = node[i]["foodpoint"].AsInt;

            MedalDic.Add(m.idx, m);
        }

    }

    public static void LoadMedalAttr()
    {

        TextAsset ta = (TextAsset)Resources.Load("Data/json_medal_attr");

        JSONNode node = JSONNode.Parse(ta.text);
        int cnt = node.Count;
        for (int i = 0; i < cnt; i++)
        {
            SOMedalAttr m = ScriptableObject.CreateInstance<SOMedalAttr>();
            m.idx = node[i]["idx"].AsInt;
            m.sname = (string)node[i]["name"];
            m.sname = m.sname.Replace(" ", string.Empty);
            m.value = node[i]["value"].AsInt;

            // Keyed by name rather than idx, so a repeated name throws.
            MedalAttrDic.Add(m.sname, m);
        }

    }

    public static void LoadNpc()
    {

        TextAsset ta = (TextAsset)Resources.Load("Data/json_npc");

        JSONNode node = JSONNode.Parse(ta.text);
        int cnt = node.Count;
        for (int i = 0; i < cnt; i++)
        {
            SONpc m = ScriptableObject.CreateInstance<SONpc>();
            m.idx = node[i]["idx"].AsInt;
            m.sname = (string)node[i]["name"];
            m.sname = m.sname.Replace(" ", string.Empty);

            m.fight = node[i]["fight"].AsInt;
            m.story = node[i]["story"].AsInt;

            m.nImgIdle = (string)node[i]["nImgIdle"];
            // Removes "01" first, then every remaining '1', then spaces. For example, "idle01"
            // becomes "idle" and "x11" becomes "x". Reversing the first two steps would leave a
            // stray '0' behind from "01".
            m.nImgIdle = m.nImgIdle.Replace("01", string.Empty);
            m.nImgIdle = m.nImgIdle.Replace("1", string.Empty);
            m.nImgIdle = m.nImgIdle.Replace(" ", string.Empty);
            m.nFrameIdle = node[i]["nFrameIdle"].AsInt;

            m.nImgSpeak = (string)node[i]["nImgSpeak"];
            // The speak and surprise names are checked for null before stripping. The idle name
            // above is stripped without that check.
            if (m.nImgSpeak != null)
            {
                m.nImgSpeak = m.nImgSpeak.Replace("01", string.Empty); 
                m.nImgSpeak = m.nImgSpeak.Replace("1", string.Empty); 
                m.nImgSpeak = m.nImgSpeak.Replace(" ", string.Empty);
            }
            m.nFrameSpeak = node[i]["nFrameSpeak"].AsInt;

            m.nImgSurprise = (string)node[i]["nImgSurprise"];
            if (m.nImgSurprise != null)
            {
                m.nImgSurprise = m.nImgSurprise.Replace("01", string.Empty);
                m.nImgSurprise = m.nImgSurprise.Replace("1", string.Empty);
                m.nImgSurprise = m.nImgSurprise.Replace(" ", string.Empty);
            }
            m.nFrameSurprise = node[i]["nFrameSurprise"].AsInt;

            NpcDic.Add(m.idx, m);
        }
    }

    public static void LoadStory()
    {

        TextAsset ta = (TextAsset)Resources.Load("Data/json_story");

        JSONNode node = JSONNode.Parse(ta.text);
        int cnt = node.Count;
        for (int i = 0; i < cnt; i++)
        {
            SOStory m = ScriptableObject.CreateInstance<SOStory>();
            m.idx = node[i]["idx"].AsInt;
            m.storyid = node[i]["storyid"].AsInt;
            m.nIndex = node[i]["nIndex"].AsInt;
            m.nCommand = (string)node[i]["nCommand"];
            m.comidx = node[i]["comidx"].AsInt;
            m.comidx2 = node[i]["comidx2"].AsInt;
            m.nImg = (string)node[i]["nImg"];
            m.nDir = node[i]["nDir"].AsInt;
            m.nYes = node[i]["nYes"].AsInt;
            m.nNo = node[i]["nNo"].AsInt;
            m.nAniAI = (string)node[i]["nAniAI"];
            // The key is read with the exact spelling "nAniUSer", so the data must use that same
            // key.
            m.nAniUser = (string)node[i]["nAniUSer"];
            StoryDic.Add(m.idx, m);
        }

    }

    /// <summary>
    /// Can be called again after the language changes. The previous SOString instances are
    /// destroyed and the dictionary is cleared before the new table is read.
    /// </summary>
    public static void LoadString()
    {

        if (StringDic.Count > 0)
        {
            foreach (KeyValuePair<int, SOString> item in StringDic)
            {
                SOString ss = item.Value;
                ScriptableObject.DestroyImmediate(ss);
            }
            StringDic.Clear();
        }

        // A code shorter than two characters falls back to "en". A longer code with no matching
        // Lan resource leaves ta null.
        if (myLanguage.Length < 2)
        {
            myLanguage = "en";
        }

        string jsonname = "Lan/json_" + myLanguage;

        TextAsset ta = (TextAsset)Resources.Load(jsonname);

        JSONNode node = JSONNode.Parse(ta.text);
        int cnt = node.Count;
        for (int i = 0; i < cnt; i++)
        {
            // The text column is named "kor" in every language file. Rows with empty text are
            // skipped, so GetString returns null for their idx.
            if (node[i]["kor"].Value.Length == 0) continue;

            SOString m = ScriptableObject.CreateInstance<SOString>();
            m.idx = node[i]["idx"].AsInt;
            m.value = (string)node[i]["kor"];
            StringDic.Add(m.idx, m);
        }


    }

    /// <summary>
    /// Returns null for any key with no entry, including skipped empty rows, so callers must handle
    /// null.
    /// </summary>
    public static string GetString(int key)
    {
        if (!StringDic.ContainsKey(key))
        {
            return null;
        }

        SOString m = StringDic[key];
        return m.value;
    }


    /// <summary>
    /// Per-frame timer for owned goods. It only touches goods that are on and still have time left,
    /// so a good that is on with nTime 0 is left alone. Starting from nTime 12 with a delta of 0.5,
    /// the 21st call brings prevTime to 10.5 and saves the good with 1.5 left. The 24th call brings
    /// nTime to 0, turns the good off and saves it.
    /// </summary>
    public static void ProcessGood(float deltaTime)
    {
        foreach (KeyValuePair<int, SOGood> item in userGoodDic)
        {
            SOGood g = item.Value;
            if (g.onoff == 1)
            {
                if (g.nTime > 0f)
                {
                    g.prevTime += deltaTime;
                    g.nTime -= deltaTime;

                    if (g.idx == 8)
                    {
                        // Good 8 drives AI rather than the character, and AI is held at 123 on
                        // every tick while it runs.
                        AI = 123;
                    }
                    
                    // Expiry clamps the time to 0, turns the good off and saves it. Any good other
                    // than 8 then brings back the character that SetGood stored under PREVCHAR.
                    if (g.nTime <= 0f)
                    {
                        g.nTime = 0f;
                        g.onoff = 0;
                        UserData.SaveUserGood(g);
                        if (g.idx != 8)
                        {
                            // If PREVCHAR was never stored, PlayerPrefs returns an empty string,
                            // and that becomes charIndex.
                            charIndex = PlayerPrefs.GetString("PREVCHAR");
                            SaveCharIndex();
                            if (PanelBg.Instance != null)
                            {
                                PanelBg.Instance.SetMainChar();
                            }
                        }
                        else
                        {
                            AI = 0;
                        }
                    }
                    else if (g.prevTime > 10f)
                    {
                        g.prevTime = 0f;
                        UserData.SaveUserGood(g);
                    }
                }
            }
        }

    }


    /// <summary>
    /// Turns on a good the player owns. Indices the player does not own are ignored, and GoodDic
    /// must contain the index or the lookup throws.
    /// </summary>
    public static void SetGood(int index)
    {
        if (!userGoodDic.ContainsKey(index))
        {
            return;
        }

        SOGood oriG = GoodDic[index];
        SOGood g = userGoodDic[index];
        
        // Good 8 is only switched on, and only if it has time left. It is neither saved nor turned
        // into the character here; ProcessGood saves it later, after 10 seconds or on expiry.
        if( index == 8 )
        {
            if (g.nTime > 0f)
            {
                g.onoff = 1;
            }
            return;
        }

        // Refuses a timed good (one whose table nTime is above 0) once the user's copy has run
        // out.
        if (oriG.nTime > 0f && g.nTime <= 0f)
        {
            return;
        }

        g.onoff = 1;
        UserData.SaveUserGood(g);
        // The current character is stored before it is overwritten, so ProcessGood can restore it
        // when this good expires.
        PlayerPrefs.SetString("PREVCHAR", charIndex);
        PlayerPrefs.Save();
        charIndex = SecurityIII.Encrypt(g.idx.ToString());
        UserData.SaveCharIndex();

        // Turns off every other active good except good 8. This leaves at most one active good
        // besides 8, and good 8 can run alongside it.
        foreach (KeyValuePair<int, SOGood> item in userGoodDic)
        {
            SOGood uG = item.Value;
            if (uG.idx == 8 || uG.idx == index)
            {
                continue;
            }

            if (uG.onoff == 1)
            {
                uG.onoff = 0;
                SaveUserGood(uG);
            }
        }

        if (PanelBg.Instance != null)
        {
            PanelBg.Instance.SetMainChar();
        }
    }


    /// <summary>
    /// Writes one JSON file per good to &lt;DataPath&gt;/good/&lt;idx&gt;.god, with every value
    /// stored as a string. prevTime is not written. The good folder must already exist, which
    /// LoadUserGood makes sure of.
    /// </summary>
    public static void SaveUserGood(SOGood item)
    {

        JSONNode node = new JSONClass();
        node["idx"] = item.idx.ToString();
        node["image"] = item.image;
        node["nPrice"] = item.nPrice.ToString();
        node["nTime"] = item.nTime.ToString();
        node["onoff"] = item.onoff.ToString();

        Debug.Log("SaveUserGood : " + node.ToString());


        string datas = UserData.DataPath + "/good";
        string gname = item.idx.ToString() + ".god";

        string filePath = datas + "/" + gname;
        File.WriteAllText(filePath, node.ToString());


    }


    /// <summary>
    /// Rebuilds userGoodDic from every .god file. Values are read back with int.Parse and
    /// float.Parse, so a malformed file throws. When good 0 is missing, as on first run, the
    /// table's good 0 is saved, added and activated through SetGood, which also sets charIndex.
    /// </summary>
    public static void LoadUserGood()
    {
        userGoodDic.Clear();

        string datas = UserData.DataPath + "/good";
        Debug.Log("LoadUserGood : " + UserData.DataPath);
        Debug.Log("LoadUserGood 2: " + datas);

        if (!Directory.Exists(datas))
        {
            Directory.CreateDirectory(datas);
            Debug.Log("LoadUserGood 3: " + datas);
        }

        // The "*.*" pattern returns every file, so the loop below keeps only .god files.
        string[] paths = Directory.GetFiles(datas, "*.*");
        foreach (string path in paths)
        {
            if (path.EndsWith(".god"))
            {
                string parametersStrings = File.ReadAllText(path);
                JSONNode node = JSON.Parse(parametersStrings);

                SOGood s = ScriptableObject.CreateInstance<SOGood>();
                s.idx = int.Parse((string)node["idx"]);
                s.image = (string)node["image"];
                // Strips quote characters that may surround the stored image string.
                s.image = s.image.Replace("\"", string.Empty);
                s.nPrice = int.Parse((string)node["nPrice"]);
                s.nTime = float.Parse((string)node["nTime"]);
                s.onoff = int.Parse((string)node["onoff"]);
                userGoodDic.Add(s.idx, s);

                Debug.Log(string.Empty + s.idx + "," + s.image + "," + s.nPrice + "," + s.nTime + "," + s.onoff);
            }
        }

        if (!userGoodDic.ContainsKey(0))
        {
            // Inserts the table's GoodDic[0] object itself rather than a copy.
            SOGood first = GoodDic[0];
            UserData.SaveUserGood(first);
            userGoodDic.Add(first.idx, first);

            SetGood(first.idx);
        }


    }



    /// <summary>
    /// When USFOOD has never been saved, the default "[]" gives an empty list. Each element is an
    /// object of the form {"idx":n}.
    /// </summary>
    public static void LoadUserFood()
    {
        userFoodList.Clear();

        string strVal = PlayerPrefs.GetString("USFOOD", "[]");
        JSONNode node = JSONNode.Parse(strVal);
        int cnt = node.Count;
        for (int i = 0; i < cnt; i++)
        {
            int irNum = node[i]["idx"].AsInt;
            userFoodList.Add(irNum);
        }
    }

    /// <summary>
    /// Rewrites the whole list on every call, in the same array-of-objects form that LoadUserFood
    /// reads.
    /// </summary>
    public static void SaveUserFood()
    {
        int cnt = userFoodList.Count;
        JSONNode node = new JSONArray();
        for (int i = 0; i < cnt; i++)
        {
            JSONNode sub = new JSONClass();
            sub["idx"].AsInt = userFoodList[i];
            node[i] = sub;
        }

        Debug.Log("SaveUserFood : " + node.ToString());
        PlayerPrefs.SetString("USFOOD", node.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The same format as the food list, stored under USITEM.
    /// </summary>
    public static void LoadUserItem()
    {
        userItemList.Clear();

        string strVal = PlayerPrefs.GetString("USITEM", "[]");
        JSONNode node = JSONNode.Parse(strVal);
        int cnt = node.Count;
        for (int i = 0; i < cnt; i++)
        {
            int irNum = node[i]["idx"].AsInt;
            userItemList.Add(irNum);
        }
    }

    public static void SaveUserItem()
    {
        int cnt = userItemList.Count;
        JSONNode node = new JSONArray();
        for (int i = 0; i < cnt; i++)
        {
            JSONNode sub = new JSONClass();
            sub["idx"].AsInt = userItemList[i];
            node[i] = sub;
        }

        Debug.Log("SaveUserItem : " + node.ToString());
        PlayerPrefs.SetString("USITEM", node.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Besides loading the entries, this raises UserMedalIndex to the highest stored key, so keys
    /// issued later cannot collide. The counter is not reset here, so it only ever rises. A
    /// repeated idx in the stored data makes Add throw.
    /// </summary>
    public static void LoadUserMedal()
    {
        userMedalDic.Clear();

        string strVal = PlayerPrefs.GetString("USMEDAL", "[]");
        JSONNode node = JSONNode.Parse(strVal);
        int cnt = node.Count;
        for (int i = 0; i < cnt; i++)
        {
            int irKey = node[i]["idx"].AsInt;
            int irVal = node[i]["val"].AsInt;
            if (irKey > UserMedalIndex)
            {
                UserMedalIndex = irKey;
            }

            userMedalDic.Add(irKey, irVal);
        }
    }

    /// <summary>
    /// Adds a newly owned medal under a fresh key and then saves the whole dictionary. With stored
    /// keys 1, 2 and 5, the new key is 6.
    /// </summary>
    public static void SaveUserMedal(int medalIndex)
    {
        int medalKey = GetUserMedalIndex();
        userMedalDic.Add(medalKey, medalIndex);

        SaveUserMedal();
    }

    public static int GetUserMedalIndex()
    {
        UserMedalIndex++;
        return UserMedalIndex;
    }


    /// <summary>
    /// Scans the slots in order and stops at the first one holding the key. room counts the empty
    /// (0) slots seen up to that point, and -1 slots count as neither. With slots {0, 7, -1}, key 7
    /// gives true with room 1, and key 9 gives false with room 1.
    /// </summary>
    public static bool checkMedalEquiped(int key, out int room)
    {
        bool equiped = false;
        int nRoom = 0;
        for (int i = 0; i < 3; i++)
        {
            // find equiped
            if (medalSlot[i] > 0)
            {
                if (medalSlot[i] == key)
                {
                    equiped = true;
                    break;
                }
                else
                {
                    continue;
                }
            }

            if (medalSlot[i] == 0)
            {
                nRoom++;
            }

        }

        room = nRoom;
        return equiped;

    }

    /// <summary>
    /// When mounting, the key goes into the first slot holding 0, and the method returns that
    /// slot's index, or -1 if none is free. It does not check whether the key is already mounted,
    /// so checkMedalEquiped is the way to find that out first. When unmounting, it clears the first
    /// slot holding the key and returns that slot's index, or -1.
    /// </summary>
    public static int SetMedalSlot(int key, bool bMount)
    {
        int r = -1;


        if (bMount)
        {
            for (int i = 0; i < 3; i++)
            {
                if (medalSlot[i] == 0)
                {
                    r = i;
                    medalSlot[i] = key;
                    SaveSlots();
                    break;
                }
            }

            return r;
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                if (medalSlot[i] > 0)
                {
                    if (medalSlot[i] == key)
                    {
                        medalSlot[i] = 0;
                        SaveSlots();
                        r = i;
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }
            }

            return r;
        }




    }

    /// <summary>
    /// Saves every owned medal as a JSON array of {"idx":key,"val":MedalDic idx} entries under
    /// USMEDAL.
    /// </summary>
    public static void SaveUserMedal()
    {
        int cnt = userMedalDic.Count;
        JSONNode node = new JSONArray();
        foreach( KeyValuePair<int,int>item in userMedalDic)
        {
            JSONNode sub = new JSONClass();
            int key = item.Key;
            int val = item.Value;
            sub["idx"].AsInt = key;
            sub["val"].AsInt = val;
            node.Add(sub);
        }
        
        Debug.Log("SaveUserMedal : " + node.ToString());
        PlayerPrefs.SetString("USMEDAL", node.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Starts from the base max HP and adds the value of each equipped passive (actpass 0) MEDAL_HP
    /// medal. A slot whose key is no longer in userMedalDic is cleared to 0 in memory only. With a
    /// base of 12 and equipped HP +3 and DX +2 medals, the result is 15.
    /// </summary>
    public static int GetHPMax()
    {
        int max_hp = SecurityIII.GetInt(hp_max);
        for (int i = 0; i < 3; i++)
        {
            if(medalSlot[i] > 0)
            {
                int key = medalSlot[i];
                if (!userMedalDic.ContainsKey(key))
                {
                    
                    Debug.Log("GetHPMax not in dic key : " + key);
                    foreach( KeyValuePair<int,int>item in userMedalDic)
                    {
                        Debug.Log("dic key : " + item.Key + "," + item.Value);
                    }
                    medalSlot[i] = 0;
                    continue;
                }


                int medalIndex = userMedalDic[key];
                SOMedal medal = MedalDic[medalIndex];
                if (medal.actpass == 0)
                {
                    if (medal.medal_attr == EMedalAttr.MEDAL_HP)
                    {
                        max_hp += medal.value;
                    }
                }

            }
        }
        return max_hp;
    }

    /// <summary>
    /// Adds AT medals as they come, and MEDAL_ATDOUBLE and MEDAL_ATTRIPLE multiply the running
    /// total when a roll from 0 to 99 falls below value. Slots are applied in order, so with a base
    /// of 5, slot 0 as ATDOUBLE at 30 and slot 1 as AT +2, a hit gives 12 and a miss gives 7. Each
    /// call rolls again.
    /// </summary>
    public static int GetAPMax()
    {
        int max_ap = SecurityIII.GetInt(at);
        for (int i = 0; i < 3; i++)
        {
            if (medalSlot[i] > 0)
            {
                int key = medalSlot[i];

                if (!userMedalDic.ContainsKey(key))
                {
                    medalSlot[i] = 0;
                    continue;
                }

                int medalIndex = userMedalDic[key];
                SOMedal medal = MedalDic[medalIndex];

                if (medal.actpass == 0)
                {
                    if (medal.medal_attr == EMedalAttr.MEDAL_AT)
                    {
                        max_ap += medal.value;
                    }
                    else if (medal.medal_attr == EMedalAttr.MEDAL_ATDOUBLE)
                    {
                        if (medal.value > 0)
                        {
                            int temp = UnityEngine.Random.Range(0, 100);
                            if (temp < medal.value)
                            {
                                max_ap *= 2;
                            }

                        }
                    }
                    else if (medal.medal_attr == EMedalAttr.MEDAL_ATTRIPLE)
                    {
                        if (medal.value > 0)
                        {
                            int temp = UnityEngine.Random.Range(0, 100);
                            if (temp < medal.value)
                            {
                                max_ap *= 3;
                            }
                        }
                    }
                }

            }
        }
        return max_ap;
    }

    /// <summary>
    /// Works like GetHPMax but for the DX base and MEDAL_DX medals, and it also clears slots whose
    /// keys are unknown.
    /// </summary>
    public static int GetDPMax()
    {
        int max_dp = SecurityIII.GetInt(dx);
        for (int i = 0; i < 3; i++)
        {
            if (medalSlot[i] > 0)
            {
                int key = medalSlot[i];
                if (!userMedalDic.ContainsKey(key))
                {
                    medalSlot[i] = 0;
                    continue;
                }

                int medalIndex = userMedalDic[key];
                SOMedal medal = MedalDic[medalIndex];
                if (medal.actpass == 0)
                {
                    if (medal.medal_attr == EMedalAttr.MEDAL_DX)
                    {
                        max_dp += medal.value;
                    }
                }

            }
        }
        return max_dp;
    }

    /// <summary>
    /// Level 0 draws passive medals below 2 stars. Level 1 draws passive medals below 3 stars plus
    /// active medals with 0 stars. Level -1 draws any medal with 2 or more stars. Any other level
    /// picks a star cap from 0 to 3 and draws passive medals up to that cap plus every active
    /// medal. An empty pool makes Random.Range return 0, and indexing the empty list then throws.
    /// </summary>
    public static int GetRandomMedal(int a_nLevel)
    {
        SOMedal item = null;
        List<SOMedal> searchList = new List<SOMedal>();
        if (a_nLevel == 0)
        {
            foreach (KeyValuePair<int, SOMedal> med in MedalDic)
            {
                item = med.Value;
                if (item.nstar < 2 && item.actpass == 0)
                {
                    searchList.Add(item);
                }
            }
        }else if (a_nLevel == 1)
        {
            foreach (KeyValuePair<int, SOMedal> med in MedalDic)
            {
                item = med.Value;
                if ((item.nstar < 3 && item.actpass == 0) || (item.nstar == 0 && item.actpass == 1))
                {
                    searchList.Add(item);
                }
            }
        }else if (a_nLevel == -1)
        {
            foreach (KeyValuePair<int, SOMedal> med in MedalDic)
            {
                item = med.Value;
                if (item.nstar >= 2)
                {
                    searchList.Add(item);
                }
            }
        }
        else
        {
            // Random.Range(0, 1000) returns 0 to 999, and the remainder by 4 gives a cap from 0 to
            // 3.
            int randMaxNo = UnityEngine.Random.Range(0, 1000) % 4;
            foreach (KeyValuePair<int, SOMedal> med in MedalDic)
            {
                item = med.Value;
                if (item.nstar <= randMaxNo && item.actpass == 0)
                {
                    searchList.Add(item);
                }
                else if (item.actpass == 1)
                {
                    searchList.Add(item);
                }
            }
        }

        int r = UnityEngine.Random.Range(0, searchList.Count);
        item = searchList[r];

        return item.idx;
    }


    /// <summary>
    /// Draws only 0-star food until the total pick count is a non-zero multiple of 10. On those
    /// picks the pool widens to 1 star, or to 2 if the 1-star count is a non-zero multiple of 5, or
    /// to 3 if the 2-star count is also non-zero and even. So the eleventh pick, made when the
    /// total is 10, is the first that can return a 1-star food.
    /// </summary>
    public static int GetRandomFood()
    {
        SOFood item = null;
        List<SOFood> searchList = new List<SOFood>();

        if (g_aGameItemFoodCount[0] % 10 == 0 && g_aGameItemFoodCount[0] > 0)
        {
            if (g_aGameItemFoodCount[1] % 5 == 0 && g_aGameItemFoodCount[1] > 0)
            {
                if (g_aGameItemFoodCount[2] % 2 == 0 && g_aGameItemFoodCount[2] > 0)
                {
                    foreach (KeyValuePair<int, SOFood> entry in FoodDic)
                    {
                        item = entry.Value;
                        if (item.nstar <= 3)
                        {
                            searchList.Add(item);
                        }
                    }
                }
                else
                {
                    foreach (KeyValuePair<int, SOFood> entry in FoodDic)
                    {
                        item = entry.Value;
                        if (item.nstar <= 2)
                        {
                            searchList.Add(item);
                        }
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<int, SOFood> entry in FoodDic)
                {
                    item = entry.Value;
                    if (item.nstar <= 1)
                    {
                        searchList.Add(item);
                    }
                }
            }
        }
        else
        {
            foreach (KeyValuePair<int, SOFood> entry in FoodDic)
            {
                item = entry.Value;
                if (item.nstar == 0)
                {
                    searchList.Add(item);
                }
            }
        }

        int r = UnityEngine.Random.Range(0, searchList.Count);
        item = searchList[r];

        if (item.nstar > 0)
        {
            // The counters are indexed by star, so nstar must stay between 0 and 3.
            g_aGameItemFoodCount[item.nstar]++;
        }

        g_aGameItemFoodCount[0]++;

        return item.idx;
    }

    /// <summary>
    /// Uses the same escalation rules as GetRandomFood, but over ItemDic with its own counters.
    /// </summary>
    public static int GetRandomItem()
    {
        SOItem item = null;
        List<SOItem> searchList = new List<SOItem>();

        if (g_aGameItemItemCount[0] % 10 == 0 && g_aGameItemItemCount[0] > 0)
        {
            if (g_aGameItemItemCount[1] % 5 == 0 && g_aGameItemItemCount[1] > 0)
            {
                if (g_aGameItemItemCount[2] % 2 == 0 && g_aGameItemItemCount[2] > 0)
                {
                    foreach (KeyValuePair<int, SOItem> entry in ItemDic)
                    {
                        item = entry.Value;
                        if (item.nstar <= 3)
                        {
                            searchList.Add(item);
                        }
                    }
                }
                else
                {
                    foreach (KeyValuePair<int, SOItem> entry in ItemDic)
                    {
                        item = entry.Value;
                        if (item.nstar <= 2)
                        {
                            searchList.Add(item);
                        }
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<int, SOItem> entry in ItemDic)
                {
                    item = entry.Value;
                    if (item.nstar <= 1)
                    {
                        searchList.Add(item);
                    }
                }
            }
        }
        else
        {
            foreach (KeyValuePair<int, SOItem> entry in ItemDic)
            {
                item = entry.Value;
                if (item.nstar <= 0)
                {
                    searchList.Add(item);
                }
            }
        }

        int r = UnityEngine.Random.Range(0, searchList.Count);
        item = searchList[r];

        if (item.nstar > 0)
        {
            g_aGameItemItemCount[item.nstar]++;
        }

        g_aGameItemItemCount[0]++;
        return item.idx;

    }

    /// <summary>
    /// Draws from items with 1 or more stars and ignores the counters. An empty pool throws when
    /// indexed.
    /// </summary>
    public static int GetRandomItem_OverOneStar()
    {
        SOItem item = null;
        List<SOItem> searchList = new List<SOItem>();
        Debug.Log("GetRandomItem_OverOneStar dic: " + ItemDic.Count);

        foreach (KeyValuePair<int, SOItem> entry in ItemDic)
        {
            item = entry.Value;
            if (item.nstar > 0)
            {
                searchList.Add(item);
            }
        }

        int r = UnityEngine.Random.Range(0, searchList.Count);
        Debug.Log("GetRandomItem_OverOneStar : " + searchList.Count + "," + r);
        item = searchList[r];
        return item.idx;
    }

    /// <summary>
    /// Draws from items with 2 or more stars. An empty pool throws when indexed.
    /// </summary>
    public static int GetRandomItem_OverTwoStar()
    {
        SOItem item = null;
        List<SOItem> searchList = new List<SOItem>();
        foreach (KeyValuePair<int, SOItem> entry in ItemDic)
        {
            item = entry.Value;
            if (item.nstar > 1)
            {
                searchList.Add(item);
            }
        }
        int r = UnityEngine.Random.Range(0, searchList.Count);
        item = searchList[r];
        return item.idx;
    }

    /// <summary>
    /// Matches the star exactly. If no food has that star, indexing the empty pool throws.
    /// </summary>
    public static int GetRandomFood_byStar(int a_nStar)
    {
        SOFood item = null;
        List<SOFood> searchList = new List<SOFood>();
        foreach (KeyValuePair<int, SOFood> entry in FoodDic)
        {
            item = entry.Value;
            if (item.nstar == a_nStar)
            {
                searchList.Add(item);
            }
        }

        int r = UnityEngine.Random.Range(0, searchList.Count);
        item = searchList[r];
        return item.idx;
    }

    public static int GetRandomItem_byStar(int a_nStar)
    {
        SOItem item = null;
        List<SOItem> searchList = new List<SOItem>();
        foreach (KeyValuePair<int, SOItem> entry in ItemDic)
        {
            item = entry.Value;
            if (item.nstar == a_nStar)
            {
                searchList.Add(item);
            }
        }

        int r = UnityEngine.Random.Range(0, searchList.Count);
        item = searchList[r];
        return item.idx;

    }

    /// <summary>
    /// Matches the star exactly and logs every medal it checks. An empty pool throws when indexed.
    /// </summary>
    public static int GetRandomMedal_byStar(int a_nStar)
    {
        SOMedal item = null;
        List<SOMedal> searchList = new List<SOMedal>();
        foreach (KeyValuePair<int, SOMedal> med in MedalDic)
        {
            item = med.Value;
            Debug.Log(string.Empty + item.nstar + "," + item.image);
            if (item.nstar == a_nStar)
            {
                searchList.Add(item);
            }
        }

        Debug.Log("nStar :" + a_nStar + ",ListCNT :" + searchList.Count);

        int r = UnityEngine.Random.Range(0, searchList.Count);

        Debug.Log("ridx :" + r);

        item = searchList[r];
        return item.idx;
    }
    /// <summary>
    /// Compares against the object name that LoadMedal sets from the space-free name. Returns the
    /// first match in dictionary order, or null when nothing matches.
    /// </summary>
    public static SOMedal GetMedalByName(string medalName)
    {
        SOMedal item = null;
        foreach (KeyValuePair<int, SOMedal> med in MedalDic)
        {
            item = med.Value;
            Debug.Log(string.Empty + item.nstar + "," + item.image);

            if (item.name == medalName)
            {
                return item;
            }
            
        }
        return null;
    }

    /// <summary>
    /// Clamps the stage to 8, and any ending also forces stage 8, whose pool holds every enemy. A
    /// negative stage matches no branch and leaves the list empty, so indexing it throws.
    /// </summary>
    public static int GameItem_GetEnemy(int a_nStage)
    {
        int nStage = a_nStage;
        if (nStage > 8)
        {
            nStage = 8;
        }

        if (nEnding > 0)
        {
            nStage = 8;
        }

        List<string> strList = new List<string>();
        if (nStage == 0)
        {
            strList.Add("ENEMY_mudang");
            strList.Add("ENEMY_snail");
            strList.Add("ENEMY_whitesnake");
        }
        else if (nStage == 1)
        {
            strList.Add("ENEMY_snail");
            strList.Add("ENEMY_whitesnake");
            strList.Add("ENEMY_goldenfrog");
            strList.Add("ENEMY_bee");
            strList.Add("ENEMY_spotsnake");
            strList.Add("ENEMY_scorpion");

        }
        else if (nStage == 2)
        {

            strList.Add("ENEMY_mudang");
            strList.Add("ENEMY_snail");
            strList.Add("ENEMY_whitesnake");
            strList.Add("ENEMY_goldenfrog");
            strList.Add("ENEMY_bee");
            strList.Add("ENEMY_spotsnake");

        }
        else if (nStage == 3)
        {

            strList.Add("ENEMY_spotsnake");
            strList.Add("ENEMY_boxer");
            strList.Add("ENEMY_mudangfrog");

        }
        else if (nStage == 4)
        {

            strList.Add("ENEMY_scorpion");
            strList.Add("ENEMY_mudangfrog");
            strList.Add("ENEMY_ghost");
            strList.Add("ENEMY_goldenfrog");

        }
        else if (nStage == 5)
        {

            strList.Add("ENEMY_scorpion");
            strList.Add("ENEMY_mudangfrog");
            strList.Add("ENEMY_ghost");
            strList.Add("ENEMY_goldenfrog");
            strList.Add("ENEMY_bee");

        }
        else if (nStage == 6)
        {

            strList.Add("ENEMY_bee");
            strList.Add("ENEMY_scorpion");
            strList.Add("ENEMY_mudangfrog");
            strList.Add("ENEMY_ghost");
            strList.Add("ENEMY_noserose");
            strList.Add("ENEMY_goldenfrog");

        }
        else if (nStage == 7)
        {

            strList.Add("ENEMY_boxer");
            strList.Add("ENEMY_noserose");
            strList.Add("ENEMY_mudang");
            strList.Add("ENEMY_snail");
            strList.Add("ENEMY_whitesnake");
            strList.Add("ENEMY_goldenfrog");
            strList.Add("ENEMY_bee");
            strList.Add("ENEMY_spotsnake");

        }
        else if (nStage == 8)
        {

            strList.Add("ENEMY_mudang");
            strList.Add("ENEMY_snail");
            strList.Add("ENEMY_whitesnake");
            strList.Add("ENEMY_goldenfrog");
            strList.Add("ENEMY_cactus");
            strList.Add("ENEMY_bee");
            strList.Add("ENEMY_spotsnake");
            strList.Add("ENEMY_scorpion");
            strList.Add("ENEMY_rose");
            strList.Add("ENEMY_seaurchin");
            strList.Add("ENEMY_boxer");
            strList.Add("ENEMY_mudangfrog");
            strList.Add("ENEMY_ghost");
            strList.Add("ENEMY_spinyturtle");
            strList.Add("ENEMY_thornbush");
            strList.Add("ENEMY_swellfish");
            strList.Add("ENEMY_noserose");
            strList.Add("ENEMY_thornydevil");
            strList.Add("ENEMY_crownofthorns");

        }

        SOEnemy searchItem = null;
        // This loop only logs which names exist in EnemyDic and has no effect on the result.
        for (int i = 0; i < strList.Count; i++)
        {
            string enemyName = strList[i];
            bool bFound = false;

            foreach (KeyValuePair<int, SOEnemy> enemy in EnemyDic)
            {
                searchItem = enemy.Value;
                if (searchItem.sname.Equals(enemyName))
                {
                    bFound = true;
                    Debug.Log("Found! " + enemyName);
                    break;
                }
            }

            if (!bFound)
            {
                Debug.Log("Not Found! " + enemyName);
            }
        }

        int r = UnityEngine.Random.Range(0, strList.Count);
        string findName = strList[r];

        // If no enemy has the chosen name, the loop ends on the last enemy it enumerated, and that
        // enemy's idx is returned.
        foreach (KeyValuePair<int, SOEnemy> enemy in EnemyDic)
        {
            searchItem = enemy.Value;
            if (searchItem.sname.Equals(findName))
            {
                Debug.Log("GameItem_GetEnemy :" + findName);
                break;
            }
        }

        return searchItem.idx;
    }

    /// <summary>
    /// The stage modulo 8 picks the boss by position in the list, so stage 10 gives index 2. A
    /// negative stage gives a negative remainder and the list index throws.
    /// </summary>
    public static int GameItem_GetBoss(int a_nStage)
    {
        int nStage = a_nStage % 8;

        List<string> strList = new List<string>();
        strList.Add("ENEMY_cactus");
        strList.Add("ENEMY_rose");
        strList.Add("ENEMY_seaurchin");
        strList.Add("ENEMY_spinyturtle");
        strList.Add("ENEMY_thornbush");
        strList.Add("ENEMY_swellfish");
        strList.Add("ENEMY_thornydevil");
        strList.Add("ENEMY_crownofthorns");


        string findName = strList[nStage];
        SOEnemy searchItem = null;

        foreach (KeyValuePair<int, SOEnemy> enemy in EnemyDic)
        {
            searchItem = enemy.Value;
            if (searchItem.sname.Equals(findName))
            {
                Debug.Log("GameItem_GetBoss :" + findName);
                break;
            }
        }

        return searchItem.idx;
    }

    /// <summary>
    /// Always offers the eight base NPCs. Duckship is added from stage 3, and child as well from
    /// stage 5 or after any ending. These thresholds compare the raw stage, not its remainder by 8.
    /// </summary>
    public static int GetNPC(int a_nStage)
    {
        int nStage = a_nStage % 8;

        List<string> strList = new List<string>();
        strList.Add("NPC_jewelryking");
        strList.Add("NPC_medalprincess");
        strList.Add("NPC_molesmithy");
        strList.Add("NPC_santa");
        strList.Add("NPC_hunger");
        strList.Add("NPC_oasis");
        strList.Add("NPC_queen");
        strList.Add("NPC_gamy");
        if (nEnding > 0)
        {
            strList.Add("NPC_child");
            strList.Add("NPC_duckship");
        }

        else if (a_nStage >= 5)
        {
            strList.Add("NPC_child");
            strList.Add("NPC_duckship");
        }
        else if (a_nStage >= 3)
        {
            strList.Add("NPC_duckship");
        }

        int r = UnityEngine.Random.Range(0, strList.Count);
        string findName = strList[r];
        SONpc searchItem = null;

        foreach (KeyValuePair<int, SONpc> npc in NpcDic)
        {
            searchItem = npc.Value;
            if (searchItem.sname.Equals(findName))
            {
                Debug.Log("GetNPC :" + findName);
                break;
            }
        }

        // searchItem is still null only when NpcDic is empty, and then 1 is returned. An unknown
        // name instead falls through to the last NPC enumerated.
        if (searchItem == null)
        {
            Debug.Log("GetNPC error");
            return 1;
        }


        return searchItem.idx;
    }

    public static int GetBestScore()
    {
        return PlayerPrefs.GetInt("BestScore", 0);
    }

    /// <summary>
    /// Overwrites the stored best score without comparing, so the caller must check that the new
    /// score is higher. The score is reported to the leaderboard before it is saved.
    /// </summary>
    public static void SetBestScore(int score)
    {
        MyGooglePlayServiceManager.Instance.ReportScore(ELeaderBoard.Puzzle, score);
 
        PlayerPrefs.SetInt("BestScore", score);
        PlayerPrefs.Save();
    }


}
