/*
 * A list entry for an owned good whose sprite comes from a resource path. Show sets the sprite,
 * key and click callback and works out the category from the path. Click, press and release pass
 * this GameObject to callbacks set by Show, SetPointDownCB and SetPointUpCB, and each call is
 * skipped when its callback is unset.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class ListGood : MonoBehaviour,IPointerDownHandler,IPointerUpHandler {
    public int m_key;

    /// <summary>
    /// Category from the path: 0 medal, 1 food, 2 item, 3 ui, checked in that order. A path such as
    /// "Imgs/items/medal/x" holds both "item" and "medal" and gets 0. A path matching none keeps
    /// the earlier value.
    /// </summary>
    public int where;
    public string m_path;

    public GameObject equip;


	DelegateParamObject OnClickCB;
	DelegateParamObject OnPressCB;
	DelegateParamObject OnReleaseCB;



    public void SetEquip(bool bEquip)
    {
        equip.SetActive(bEquip);

    }


    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}


    public void Show(int key,string path,DelegateParamObject cb)
    {
        OnClickCB = cb;
        m_key = key;
        m_path = path;
        Image img = GetComponent<Image>();
        img.sprite = Global.Instance.GetSprite(path);
        Debug.Log("Path : " + path + "," + img.sprite);

        if (path.Contains("medal"))
            where = 0;
        else if (path.Contains("food"))
            where = 1;
        else if (path.Contains("item"))
            where = 2;
        else if (path.Contains("ui"))
            where = 3;
        Debug.Log("where = " + where);
    }

    public void SetPointDownCB(DelegateParamObject cb)
    {
        OnPressCB = cb;
    }
    public void SetPointUpCB(DelegateParamObject cb)
    {
        OnReleaseCB = cb;
    }

    /// <summary>
    /// Not an interface member; it runs only when bound to a UI click event.
    /// </summary>
    public void OnClick()
    {
        if (OnClickCB != null)
            OnClickCB(gameObject);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if(OnPressCB != null)
            OnPressCB(gameObject);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (OnReleaseCB != null)
            OnReleaseCB(gameObject);
    }
}
