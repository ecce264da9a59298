/// <summary>
/// Picker of an owned item that is broken up for a random item of the same star. The choice type
/// carries the old ItemDic index after "MP_IVT_ITEM_RAN_ITEM", the choice index the new one.
/// </summary>
public class MP_IVT_ITEM_RAN_ITEM : MP_IVT_ITEM
{
    protected override void Pick(int key)
    {
        int oldIndex = UserData.userItemList[key];
        UserData.userItemList.RemoveAt(key);

        int newIndex = UserData.GetRandomItem_byStar(UserData.ItemDic[oldIndex].nstar);
        UserData.userItemList.Add(newIndex);
        UserData.SaveUserItem();

        Global.Instance.UserChoiceType = "MP_IVT_ITEM_RAN_ITEM" + oldIndex;
        Global.Instance.UserChoiceIndex = newIndex;
    }
}
