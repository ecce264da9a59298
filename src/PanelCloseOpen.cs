/*
 * Plays a shutter transition. Show slides Top and Bottom from ±750 to ±250 over half a second and
 * runs the stored callback once Bottom arrives. It then waits half a second, slides both back out
 * over one second and deactivates the panel. The callback therefore runs while the screen is
 * covered.
 */
using UnityEngine;

public class PanelCloseOpen : MonoBehaviour
{
    [SerializeField]
    private GameObject Top;
    [SerializeField]
    private GameObject Bottom;

    DelegateParam0 CloseCB;

	void Start ()
    {
		
	}

	void Update ()
    {
		
	}

    public void Show(DelegateParam0 close)
    {
        Sound.Instance.play(SoundName.SOUND_ScreenShutdownFull);

        gameObject.SetActive(true);
        CloseCB = close;

        Top.transform.localPosition = Vector3.up * 750;
        Bottom.transform.localPosition = Vector3.up * -750;

        Top.transform.localPositionTo(0.5f, Vector3.up * 250);
        Bottom.transform.localPositionTo(0.5f, Vector3.up * -250).setOnCompleteHandler(x=> Opened());
    }

    private void Opened()
    {
        if (CloseCB != null)
            CloseCB();
        Invoke("closing", 0.5f);
    }

    private void closing()
    {
        Top.transform.localPositionTo(1.0f, Vector3.up * 750);
        Bottom.transform.localPositionTo(1.0f, Vector3.up * -750).setOnCompleteHandler(x => Closed());
    }

    private void Closed()
    {
        gameObject.SetActive(false);
    }
}
