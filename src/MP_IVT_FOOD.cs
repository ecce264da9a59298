/// <summary>
/// Picker of an owned food: it leaves the inventory and is recorded as the "MP_IVT_FOOD" choice.
/// </summary>
public class MP_IVT_FOOD : MP_IVT_ITEM
{
    protected override void Fill()
    {
        for (int i = 0; i < UserData.userFoodList.Count; i++)
        {
            SOFood food = UserData.FoodDic[UserData.userFoodList[i]];
            AddCell(i, "Imgs/items/food/" + food.image);
        }
    }

    protected override void Pick(int key)
    {
        int foodIndex = UserData.userFoodList[key];
        UserData.userFoodList.RemoveAt(key);
        UserData.SaveUserFood();

        Global.Instance.UserChoiceType = "MP_IVT_FOOD";
        Global.Instance.UserChoiceIndex = foodIndex;
    }
}
