/// <summary>
/// Picker of an owned medal: it is handed over (removed, and emptied from its slot) and recorded
/// as the "MP_IVT_MEDAL" choice with its MedalDic index.
/// </summary>
public class MP_IVT_MEDAL : MP_IVT_ITEM
{
    protected virtual bool Offers(SOMedal medal)
    {
        return true;
    }

    /// <summary>
    /// Cells are keyed by the owned-medal id.
    /// </summary>
    protected override void Fill()
    {
        foreach (var item in UserData.userMedalDic)
        {
            SOMedal medal = UserData.MedalDic[item.Value];
            if (Offers(medal))
            {
                AddCell(item.Key, "Imgs/items/medal/" + medal.image);
            }
        }
    }

    protected override void Pick(int key)
    {
        int medalIndex = UserData.userMedalDic[key];
        if (UserData.checkMedalEquiped(key, out int room))
        {
            UserData.SetMedalSlot(key, false);
        }
        UserData.userMedalDic.Remove(key);
        UserData.SaveUserMedal();

        Global.Instance.UserChoiceType = "MP_IVT_MEDAL";
        Global.Instance.UserChoiceIndex = medalIndex;
    }
}
