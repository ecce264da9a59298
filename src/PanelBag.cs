/*
 * Each OnEnable clears the content and rebuilds one ListGood cell for every owned medal, food,
 * item and good, in that order, each wired for tap, press and release. Cell keys are list
 * positions or ids into the UserData collections, so after any change that shifts a list the page
 * has to be rebuilt before those keys are used again, which is why eating a food and setting a
 * good call Refresh. A medal tap only changes that cell's equip mark in place, because medal keys
 * are ids and stay valid.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Menu page 1: the owned medals, foods, items and goods as ListGood cells, refreshed when shown.
/// A tap equips or unequips a medal, eats a food or wears a good; press and release show the spec.
/// </summary>
public class PanelBag : MonoBehaviour
{
    [SerializeField]
    private GameObject content;
    [SerializeField]
    private GameObject cellPrefab;
    [SerializeField]
    private PanelAni panelAni;
    [SerializeField]
    private SpecUI spec;

    private void OnEnable()
    {
        Refresh();
    }

    void Refresh()
    {
        // DestroyImmediate removes the children at once, so the new cells added in the same frame
        // are the only children of content, and going from last to first keeps each index valid
        // while removing.
        for (int i = content.transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(content.transform.GetChild(i).gameObject);
        }

        // Medals are keyed by their owned-medal id, foods and items by their place in the list,
        // goods by their idx.
        foreach (KeyValuePair<int, int> item in UserData.userMedalDic)
        {
            int room;
            ListGood cell = AddCell(item.Key, "Imgs/items/medal/" + UserData.MedalDic[item.Value].image);
            cell.SetEquip(UserData.checkMedalEquiped(item.Key, out room));
        }
        for (int i = 0; i < UserData.userFoodList.Count; i++)
        {
            AddCell(i, "Imgs/items/food/" + UserData.FoodDic[UserData.userFoodList[i]].image);
        }
        for (int i = 0; i < UserData.userItemList.Count; i++)
        {
            AddCell(i, "Imgs/items/item/" + UserData.ItemDic[UserData.userItemList[i]].image);
        }
        foreach (KeyValuePair<int, SOGood> item in UserData.userGoodDic)
        {
            ListGood cell = AddCell(item.Key, "Imgs/ui/" + item.Value.image);
            cell.SetEquip(item.Value.onoff == 1);
        }
    }

    ListGood AddCell(int key, string path)
    {
        GameObject go = Instantiate(cellPrefab);
        go.transform.SetParent(content.transform);
        go.transform.localScale = Vector3.one;
        ListGood cell = go.GetComponent<ListGood>();
        cell.Show(key, path, OnClickCell);
        cell.SetPointDownCB(OnPressCell);
        cell.SetPointUpCB(OnReleaseCell);
        return cell;
    }

    void OnClickCell(object param)
    {
        ListGood cell = ((GameObject)param).GetComponent<ListGood>();
        int key = cell.m_key;
        // cell.where tells which collection the key belongs to: 0 medal, 1 food and 3 good are
        // handled here, while an item cell (2) gets no tap action.
        if (cell.where == 0)
        {
            int room;
            // checkMedalEquiped also reports room through out; it is read only when the medal is
            // not equipped, and a value above 0 lets the medal go into a slot.
            if (UserData.checkMedalEquiped(key, out room))
            {
                UserData.SetMedalSlot(key, false);
                cell.SetEquip(false);
            }
            else if (room > 0)
            {
                UserData.SetMedalSlot(key, true);
                cell.SetEquip(true);
            }
            else
            {
                Global.Instance.CallToast(UserData.GetString(E_STRING.STR_NO_ROOM));
                return;
            }
            Sound.Instance.play(SoundName.SOUND_MenuChoice);
        }
        else if (cell.where == 1)
        {
            int foodIndex = UserData.userFoodList[key];
            SOFood food = UserData.FoodDic[foodIndex];
            // Removing by position shifts every later food's key down by one, so the Refresh below
            // rebuilds the cells with matching keys.
            UserData.userFoodList.RemoveAt(key);
            UserData.SaveUserFood();

            UserData.fp += food.fp;
            UserData.SaveFP();
            // fp is a plain sum, while experience is kept encoded and is added through AddEncInt.
            UserData.experience = UserData.experience.AddEncInt(food.exp);
            UserData.SaveExperience();

            // The food's table index and the cell's position are read here, before Refresh
            // destroys the cell.
            panelAni.ShowEat(foodIndex, cell.transform.position);
            Refresh();
        }
        else if (cell.where == 3)
        {
            UserData.SetGood(key);
            Refresh();
        }
    }

    /// <summary>
    /// The spec takes the table index of the pressed cell.
    /// </summary>
    void OnPressCell(object param)
    {
        ListGood cell = ((GameObject)param).GetComponent<ListGood>();
        int key = cell.m_key;
        // Turns a position or owned id into a table index: a medal cell with key 5 shows MedalDic
        // entry userMedalDic[5], and a good passes its idx unchanged.
        if (cell.where == 0)
            key = UserData.userMedalDic[key];
        else if (cell.where == 1)
            key = UserData.userFoodList[key];
        else if (cell.where == 2)
            key = UserData.userItemList[key];
        spec.Show(true, cell.transform.position, cell.where, key);
    }

    void OnReleaseCell(object param)
    {
        spec.Show(false, Vector3.zero, 0, 0);
    }
}
