using UnityEngine.EventSystems;

/// <summary>
/// Exposes the input module's last pointer event, so a panel can release a pressed button itself.
/// </summary>
public class StandardInputEx : StandaloneInputModule
{
    public PointerEventData GetLastPointerEventDataEx(int id)
    {
        return GetLastPointerEventData(id);
    }
}
