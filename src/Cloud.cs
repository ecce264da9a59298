/*
 * A cloud drifting across the map backdrop. Show picks the cloud sprite and a random direction and
 * speed; clouds faster than 0.25 become rain clouds with an animated rain mark and a random on/off
 * rain timer run by turnRain. Update moves the cloud a fixed step each frame, wraps it between
 * -2000 and 2000, and while it is raining sets bRainning when the main character is within 300
 * units of it horizontally.
 */
using UnityEngine;
using UnityEngine.UI;

public class Cloud : MonoBehaviour
{
	public Image cloudImage;
	public Image rainMark;
	/// <summary>
	/// True only while rain is on and the character is under the cloud.
	/// </summary>
	public bool bRainning;

	float vel;
	public bool isRainCloud;
	bool isRain;
	float rainCycle;

	Vector3 velVec;

	float rindx = 0;
	int dir = 1;
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

        if (dir > 0)
        {
            // Wraps by 4000 to the opposite edge, e.g. x 2000.2 moving right becomes -1999.8.
            if (gameObject.transform.localPosition.x >= 2000)
                gameObject.transform.localPosition += new Vector3(-2000 * 2, 0, 0);
        }
        else
        {
            if (gameObject.transform.localPosition.x <= -2000)
                gameObject.transform.localPosition += new Vector3(2000 * 2, 0, 0);
        }
		gameObject.transform.localPosition += velVec;

		if (isRainCloud)
		{
			// The rain frame index cycles through 0–2 at two frames per second, giving eff_rain01
			// to eff_rain03.
			rindx += Time.deltaTime * 2;
			if (rindx >= 3.0f)
				rindx = rindx - 3.0f;

			int idx = (int)rindx;
			string path = "Imgs/map/mapcommon/eff_rain0" + (idx + 1);
			rainMark.sprite = Global.Instance.GetSprite(path);
			if (isRain)
			{
                if (Global.Instance.MainChar.x > gameObject.transform.localPosition.x - 300
                    && Global.Instance.MainChar.x < gameObject.transform.localPosition.x + 300)
					bRainning = true;
				else
					bRainning = false;

			}
		}
	}

	public void Show(int idx)
	{
		string path = "Imgs/map/mapcommon/cloud" + (idx + 1);
		Sprite spr = Global.Instance.GetSprite(path);

		cloudImage.sprite = spr;
		cloudImage.SetNativeSize();

		// Random parity gives 0 or 1, and 0 becomes -1 for leftward drift.
		dir = (int)(UnityEngine.Random.value * 100) % 2;
		if (dir == 0)
			dir = -1;

		vel = Random.Range(0.1f, 0.4f);
		velVec = new Vector3(dir * vel, 0, 0);
		isRainCloud = false;
		isRain = false;
		rainMark.gameObject.SetActive(false);
		if (vel > 0.25f)
		{
			rainMark.gameObject.SetActive(true);
			isRainCloud = true;

			// Each rain cloud starts at a random rain frame.
			rindx = Random.Range(0f, 3f);

			// First toggle comes after 10–70 s; turnRain then reschedules itself by name every
			// 20–50 s.
			Invoke("turnRain", Random.Range(10f, 70f));
		}
	}

	void turnRain()
	{
		// Rain toggles on and off. Turning it off clears bRainning here, because Update only
		// updates that flag while it is raining.
		isRain = isRain ? false : true;
		if (!isRain)
            bRainning = false;
            
		Invoke("turnRain", Random.Range(20f, 50f));
	}
}
