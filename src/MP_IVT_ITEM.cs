using UnityEngine;

/// <summary>
/// Picker of an owned item, shown as ListGood cells. A pick takes the item out of the inventory,
/// hides the panel and calls back 0; close calls back 1, and so does an empty list after a toast.
/// The other pickers change what is listed (Fill) and what a pick does (Pick).
/// </summary>
public class MP_IVT_ITEM : MonoBehaviour
{
    [SerializeField]
    protected GameObject content;
    [SerializeField]
    protected GameObject cellPrefab;

    protected DelegateParamInt conditionCB;

    public void Show(DelegateParamInt nextCB)
    {
        conditionCB = nextCB;

        for (int i = content.transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(content.transform.GetChild(i).gameObject);
        }
        Fill();

        if (content.transform.childCount == 0)
        {
            Global.Instance.CallToast(UserData.GetString(E_STRING.STR_EMPTY_LIST));
            nextCB(1);
            return;
        }

        gameObject.SetActive(true);
    }

    protected void AddCell(int key, string path)
    {
        GameObject go = Instantiate(cellPrefab);
        go.transform.SetParent(content.transform);
        go.transform.localScale = Vector3.one;
        go.GetComponent<ListGood>().Show(key, path, OnClickCell);
    }

    /// <summary>
    /// Cells are keyed by their place in userItemList.
    /// </summary>
    protected virtual void Fill()
    {
        for (int i = 0; i < UserData.userItemList.Count; i++)
        {
            SOItem item = UserData.ItemDic[UserData.userItemList[i]];
            AddCell(i, "Imgs/items/item/" + item.image);
        }
    }

    protected virtual void Pick(int key)
    {
        int itemIndex = UserData.userItemList[key];
        UserData.userItemList.RemoveAt(key);
        UserData.SaveUserItem();

        Global.Instance.UserChoiceType = "MP_IVT_ITEM";
        Global.Instance.UserChoiceIndex = itemIndex;
    }

    void OnClickCell(object param)
    {
        GameObject go = (GameObject)param;
        gameObject.SetActive(false);
        Pick(go.GetComponent<ListGood>().m_key);
        Sound.Instance.play(SoundName.SOUND_MenuChoice);
        conditionCB(0);
    }

    public void OnClickClose()
    {
        gameObject.SetActive(false);
        conditionCB(1);
    }
}
