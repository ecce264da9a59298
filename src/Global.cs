/*
 * Holds the hero's shared movement state and the player's last pick, and passes toast, popup,
 * close/open, battle and ending calls on to serialized panels. Other components reach it only
 * through Instance, so they can use it once this Awake has run. Sprites are cached in one
 * dictionary, filled both by Resources loads keyed by path and by SetSprite keyed by name, and
 * hero frames are counted from keys in that same dictionary. Two stack-style pools reuse chip and
 * effect objects: PoolGet takes the last parked object or instantiates the prefab, and PoolClose
 * deactivates it and parks it under poolRoot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared state of the hero and the calls every panel makes: sprites, toast, popup, close/open,
/// battle, ending, and the puzzle's chip and effect pools. Awake stores the single instance.
/// </summary>
public class Global : MonoBehaviour
{
    public static Global Instance;

    public EANIMATION charBehavier = EANIMATION.EANI_STAND;
    public float MainCharVelocity;
    public float MainCharVelocityMax = 10f;
    public Vector2 MainChar;
    public EDir MainCharDir = EDir.Right;

    public string UserChoiceType = string.Empty;
    public int UserChoiceIndex;

    [SerializeField]
    private PanelPopup panelPopup;
    [SerializeField]
    private PanelCloseOpen panelCloseOpen;
    [SerializeField]
    private PanelBattle panelBattle;
    [SerializeField]
    private PanelEnding panelEnding;
    [SerializeField]
    private GameObject toastGo;
    [SerializeField]
    private Text toastText;
    [SerializeField]
    private GameObject chipPrefab;
    [SerializeField]
    private GameObject effectPrefab;
    [SerializeField]
    private GameObject poolRoot;

    Dictionary<string, Sprite> spriteDic = new Dictionary<string, Sprite>();
    List<GameObject> poolChipList = new List<GameObject>();
    List<GameObject> poolEffectList = new List<GameObject>();

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        UserData.ProcessGood(Time.deltaTime);
    }

    /// <summary>
    /// Loads a sprite from Resources once and keeps it; a missing one gives null.
    /// </summary>
    public Sprite GetSprite(string path)
    {
        Sprite spr;
        if (!spriteDic.TryGetValue(path, out spr))
        {
            spr = Resources.Load<Sprite>(path);
            // A null result from a failed load is stored too, so a missing path goes to Resources
            // only once and keeps returning null until SetSprite replaces that key.
            spriteDic[path] = spr;
        }
        return spr;
    }

    public void SetSprite(string name, Sprite spr)
    {
        // Overwrites any earlier entry, including one cached from Resources under the same key.
        spriteDic[name] = spr;
    }

    /// <summary>
    /// Hero frames are registered by PanelBg.SetMainChar as hoglet_&lt;ani&gt;_&lt;n&gt;, n from 1.
    /// </summary>
    public int GetCharFrame(int ani)
    {
        int count = 0;
        // Counts consecutive frames from 1 and stops at the first gap: with _1, _2 and _4
        // registered, the count is 2.
        while (spriteDic.ContainsKey("hoglet_" + ani + "_" + (count + 1)))
        {
            count++;
        }
        return count;
    }

    /// <summary>
    /// The frame wraps at the animation's frame count.
    /// </summary>
    public Sprite GetCharSprite(int ani, int frame)
    {
        int count = GetCharFrame(ani);
        if (count == 0)
            return null;
        // Example: with 3 frames, frame 7 gives 7 % 3 + 1 = 2, so hoglet_<ani>_2. The frame must
        // be zero or more, since a negative remainder gives a key below _1.
        return spriteDic["hoglet_" + ani + "_" + (frame % count + 1)];
    }

    public void CallToast(string message)
    {
        Debug.Log("Toast : " + message);
        toastText.text = message;
        toastGo.SetActive(true);
        // CancelInvoke with no arguments cancels every pending Invoke on this component, so a new
        // toast restarts the two-second timer instead of being hidden early by an earlier toast's
        // HideToast.
        CancelInvoke();
        Invoke("HideToast", 2.0f);
    }

    void HideToast()
    {
        toastGo.SetActive(false);
    }

    public void CallPopup(string message, DelegateParamGo cb)
    {
        panelPopup.Show(message, cb);
    }

    public void CallCloseOpen(DelegateParam0 close)
    {
        panelCloseOpen.Show(close);
    }

    public void CallBattle(int type, int index)
    {
        panelBattle.Show(type, index);
    }

    public void CallEnding()
    {
        panelEnding.Show();
    }

    public GameObject PoolChipGet()
    {
        return PoolGet(poolChipList, chipPrefab);
    }

    public void PoolChipClose(GameObject go)
    {
        PoolClose(poolChipList, go);
    }

    public GameObject PoolEffectGet()
    {
        return PoolGet(poolEffectList, effectPrefab);
    }

    public void PoolEffectClose(GameObject go)
    {
        PoolClose(poolEffectList, go);
    }

    GameObject PoolGet(List<GameObject> pool, GameObject prefab)
    {
        GameObject go;
        // Taking from the end keeps RemoveAt cheap, so the pool works as a stack: the last object
        // parked is the first reused.
        if (pool.Count > 0)
        {
            go = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
        }
        else
        {
            go = Instantiate(prefab);
        }
        // The parent is not changed here, so a reused object is still under poolRoot until the
        // caller moves it.
        go.SetActive(true);
        return go;
    }

    void PoolClose(List<GameObject> pool, GameObject go)
    {
        go.SetActive(false);
        go.transform.SetParent(poolRoot.transform);
        // The Contains check stops a second close of the same object from adding it twice, which
        // would hand one object to two callers.
        if (!pool.Contains(go))
            pool.Add(go);
    }
}
