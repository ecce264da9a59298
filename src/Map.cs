/*
 * Scrolling background that moves opposite to the character's walk. Horizontal scrolling at
 * velocity × 0.015 per frame wraps between left and right bounds taken from the sprite width.
 * Vertical scrolling at velocity × 0.002 is clamped between bottom 0 and top 300. Show sets the
 * sprite and the bounds, and trans is cached in Start before Update uses it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Map : MonoBehaviour
{
    public Image image;

    Transform trans;
    float right;
    float left;
    float top;
    float bottom;
    // Use this for initialization
    void Start()
    {
        trans = gameObject.transform;
    }

    // Update is called once per frame
    void Update()
    {
        // Walking left moves the map right, so the character seems to travel left.
        if(Global.Instance.charBehavier == EANIMATION.EANI_WALK_LEFT)
        {
            trans.localPosition += Vector3.right * Global.Instance.MainCharVelocity * 0.015f;
            if (trans.localPosition.x >= right)
            {
                // Wraps by twice the bound, e.g. sprite width 100 gives right 300, so x 300.5
                // becomes -299.5.
                trans.localPosition += new Vector3(-right*2, 0, 0);
            }
        }
        else if(Global.Instance.charBehavier == EANIMATION.EANI_WALK_RIGHT)
        {
            trans.localPosition -= Vector3.right * Global.Instance.MainCharVelocity * 0.015f;
            if (trans.localPosition.x <= left)
            {
				trans.localPosition += new Vector3(right*2, 0, 0);
			}
		}
		else if (Global.Instance.charBehavier == EANIMATION.EANI_WALK_DOWN)
		{
			trans.localPosition -= Vector3.up * Global.Instance.MainCharVelocity * 0.002f;
			if (trans.localPosition.y <= bottom)
            {
                trans.localPosition = new Vector3(trans.localPosition.x, bottom, trans.localPosition.z);
			}
		}
		else if (Global.Instance.charBehavier == EANIMATION.EANI_WALK_UP)
		{
			trans.localPosition += Vector3.up * Global.Instance.MainCharVelocity * 0.002f;
			if (trans.localPosition.y >= top)
            {
                trans.localPosition = new Vector3(trans.localPosition.x, top, trans.localPosition.z);
			}
		}
    }

    public void Show(Sprite spr)
    {
        image.sprite = spr;
        image.SetNativeSize();

        // Horizontal bounds are plus and minus three sprite widths.
        right = spr.rect.width * 3;
        left = -right;

        top = 300;
        bottom = 0;
    }
}
