using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A puzzle chip: its type picks the sprite, x and y its cell, off the cells it still has to slide.
/// </summary>
public class Chip : MonoBehaviour
{
    public Image image;

    public int m_type;
    public int x;
    public int y;
    public int off;

    DelegateParamGo OnClickCB;

    public void Show(int type, int ax, int ay, DelegateParamGo cb)
    {
        m_type = type;
        x = ax;
        y = ay;
        off = 0;
        OnClickCB = cb;

        image.sprite = Global.Instance.GetSprite("Imgs/puzzle/chip" + type);
        image.color = Color.white;
        transform.localScale = Vector3.one;
    }

    public void OnClick()
    {
        if (OnClickCB != null)
            OnClickCB(gameObject);
    }

    /// <summary>
    /// The chip is about to break: it darkens and grows a little.
    /// </summary>
    public void OnSelected()
    {
        image.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        transform.scaleTo(0.2f, 1.2f);
    }

    public void Close()
    {
        OnClickCB = null;
        Global.Instance.PoolChipClose(gameObject);
    }
}
