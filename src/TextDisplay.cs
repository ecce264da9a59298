using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text (its rich-text colour tags kept) that floats from spos to epos, then is destroyed.
/// </summary>
public class TextDisplay : MonoBehaviour
{
    public Text text;

    public void Show(float dur, string str, Vector3 spos, Vector3 epos)
    {
        text.text = str;
        transform.localPosition = spos;
        transform.localPositionTo(dur, epos).setOnCompleteHandler(x =>
        {
            Destroy(gameObject);
        });
    }
}
