using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Marker on the map for a boss, a mission or an NPC. Show picks a sprite from the type and size,
/// where size 0 is a small dot and any other value a larger icon. SetPosition keeps the raw
/// coordinates and scales them into a local position by that size, so Show must run first. With
/// bFlash set, Update blinks the image.
/// </summary>
public class MapObject : MonoBehaviour {
    float time = 0;
    [SerializeField]
    bool bFlash;
    [SerializeField]
    Image image;

    public EMapType mapType;
    public float px;
    public float py;

    public int m_size;
    // Use this for initialization
    void Start () {
	}

	// Update is called once per frame
	void Update () {
        if (bFlash)
        {
            // time grows by 2 per second, so the image switches on or off every 0.5 s.
            time += Time.deltaTime*2 ;
            if(time >= 1.0f)
            {
                time -= 1.0f;
                if (image.enabled)
                    image.enabled = false;
                else
                    image.enabled = true;
            }
        }
	}

    public void Show( EMapType type, int size = 0 )
    {
        mapType = type;

        m_size = size;
        // Types other than these three keep the empty path.
        string path = string.Empty;
        if(mapType == EMapType.Boss)
        {
            if(size == 0)
                path = "Imgs/ui/DOT_map_boss";
            else
                path = "Imgs/ui/boss";

        }

        else if(mapType == EMapType.Mission)
        {
            if (size == 0)
                path = "Imgs/ui/DOT_map_mission";
            else
                path = "Imgs/ui/random";
        }
        else if (mapType == EMapType.NPC)
        {
            if (size == 0)
                path = "Imgs/ui/DOT_map_npc";
            else
                path = "Imgs/ui/npc";
        }

        image.sprite = Global.Instance.GetSprite(path);

    }

    public void SetPosition(float x,float y)
    {
        px = x;
        py = y;

        // Coordinates are divided by 720, then scaled to the marker's map: x 360 gives 16 for a
        // dot and 50 for a large icon.
        x = x / 720;
        y = y / 720;

        if (m_size == 0)
            gameObject.transform.localPosition = new Vector3(32*x,32*y,0);
        else
            gameObject.transform.localPosition = new Vector3(100 * x, 100 * y, 0);
    }
}
