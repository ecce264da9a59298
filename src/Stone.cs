using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A ground stone of the title map.
/// </summary>
public class Stone : MonoBehaviour
{
    public Image image;

    public void Show(Sprite spr)
    {
        image.sprite = spr;
        image.SetNativeSize();
    }
}
