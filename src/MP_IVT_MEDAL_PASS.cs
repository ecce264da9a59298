/// <summary>
/// The medal picker over passive (actpass 0) medals only.
/// </summary>
public class MP_IVT_MEDAL_PASS : MP_IVT_MEDAL
{
    protected override bool Offers(SOMedal medal)
    {
        return medal.actpass == 0;
    }
}
