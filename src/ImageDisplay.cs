using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A sprite that flies from spos to epos, then is destroyed and calls back with 0.
/// </summary>
public class ImageDisplay : MonoBehaviour
{
    public Image image;

    public void Show(float dur, string path, Vector3 spos, Vector3 epos, DelegateParamInt end)
    {
        image.sprite = Global.Instance.GetSprite(path);
        transform.localPosition = spos;
        transform.localPositionTo(dur, epos).setOnCompleteHandler(x =>
        {
            Destroy(gameObject);
            if (end != null)
                end(0);
        });
    }
}
