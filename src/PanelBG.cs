/*
 * Builds and animates the scene backdrop. Show loads the stage art for day or night, spawns clouds
 * and ground stones, loads the chosen character's sprites and speed, places the moon, then opens
 * the intro panel. Each frame, Update follows the game clock from UserData: a new minute reruns
 * the weather check over the spawned clouds, and a new hour moves the moon and reloads stage art
 * at the 18→19 and 5→6 boundaries. When two or more map frames exist, Update also cycles them once
 * per second. prevHour is shared: SetStage writes it and the weather check reads it to decide
 * night.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelBg : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest instance, so other code can reach the panel without holding a
    /// reference.
    /// </summary>
    public static PanelBg Instance;

	public PanelIntro panelIntro;

	public GameObject bgGo;
	public GameObject objsGo;
	public Image map_bg;
	public Image ground;
	public Image mainChar;
	public GameObject SunsGo;
	public GameObject RainGo;
	public GameObject MoonGo;
	public GameObject cloudPrefab;
	public GameObject stonePrefab;
	public List<Image> mapList = new List<Image>();
	/// <summary>
	/// Frames that Update cycles across all three mapList images; SetStage fills it from map_1 and
	/// map_2 sprites.
	/// </summary>
	List<Sprite> mapSprite = new List<Sprite>();
	List<GameObject> groundList = new List<GameObject>();
	List<GameObject> cloudList = new List<GameObject>();
	bool bNight;

	int bg_cloud_count;

	/// <summary>
	/// Last hour seen; processWeather also reads it to decide whether it is night.
	/// </summary>
	int prevHour;
	int prevMin;

    private void Awake()
    {
        Instance = this;
    }

	private void Start()
	{
        
	}

	/// <summary>
	/// The moon is visible from 19:00 through 05:59 only. The hour is shifted so 19 maps to 0 and
	/// the early hours continue past midnight, then x = 50 * shifted − 300: 19→−300, 23→−100,
	/// 0→−50, 5→200, so it crosses left to right overnight.
	/// </summary>
	void updateMoon()
	{
		int h = UserData.GetHour();
		if(h >= 19 || h <= 5) 
		{
			if(!MoonGo.activeSelf) 
			{
				MoonGo.SetActive(true);
			}

			int h2 = h;
			if(h2 < 10) h2 += 24;
			h2 -= 19;

			float x = 50 * h2 - 300;
			MoonGo.transform.localPosition = new Vector3(x, 380f, 0f);
		}
		else
		{
			if(MoonGo.activeSelf) 
			{
				MoonGo.SetActive(false);
			}
		}
	}

	int mapIndex;
	float stime;
	private void Update()
	{
		if(prevMin != UserData.GetMin())
		{
			prevMin = UserData.GetMin();
			processWeather();
		}

		if(prevHour != UserData.GetHour())
        {
			int h = UserData.GetHour();
			// Only the dusk and dawn transitions reload stage art. SetStage also sets prevHour,
			// which is then set again to the same hour below.
			if(prevHour == 18 && h == 19)
			{
				SetStage();
			}
			else if(prevHour == 5 && h == 6)
			{
				SetStage();
			}

			updateMoon();

			prevHour = h;
        }

		if(mapSprite.Count > 1)
        {
			stime -= Time.deltaTime;
			if(stime <= 0f)
            {
				// Adding instead of resetting keeps a steady one-second cadence even when a frame
				// overshoots.
				stime += 1;

				mapIndex++;
				mapIndex %= mapSprite.Count;

				mapList[0].sprite = mapSprite[mapIndex];
				mapList[1].sprite = mapSprite[mapIndex];
				mapList[2].sprite = mapSprite[mapIndex];
			}
			
        }
	}

    /// <summary>
    /// A raining cloud anywhere turns rain on and hides the sun. Otherwise the sun is hidden when a
    /// rain cloud lies within 200 units horizontally of the main character, or at night (hour after
    /// 18 or before 6); in every other case it is shown.
    /// </summary>
    void processWeather()
    {
		int cloud_count = 0;
		int sun_hide = 0;

		foreach(GameObject cloud in cloudList)
		{
			Cloud cl = cloud.GetComponent<Cloud>();
			if (cl.bRainning)
			{
				cloud_count++;
			}

			if (cl.isRainCloud)
			{
				if(Global.Instance.MainChar.x > cloud.transform.localPosition.x - 200f)
				{
					if(Global.Instance.MainChar.x < cloud.transform.localPosition.x + 200f)
					{
						sun_hide++;
					}
				}
			}
		}

		if(cloud_count > 0) 
		{
			RainGo.SetActive(true);
			SunsGo.SetActive(false);
		}
		else
		{
			RainGo.SetActive(false);
			if(sun_hide > 0)
			{
				SunsGo.SetActive(false);
			}
			else
			{
				if(prevHour > 18 || prevHour < 6) 
				{
					SunsGo.SetActive(false);
				}
				else 
				{
					SunsGo.SetActive(true);
				}
			}
		}
    }

	public void SetStageBG()
	{
	}

    public void Show()
	{
		gameObject.SetActive(true);
		
		SetStage();
		SetCloude();
		SetGround();
		SetMainChar();
		updateMoon();

		panelIntro.Show();
	} //Show

	public void UpdateMainChar()
	{
		if(Global.Instance.MainCharDir == EDir.Right || Global.Instance.MainCharDir == EDir.Up)
		{
			mainChar.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		}
		else if(Global.Instance.MainCharDir == EDir.Left || Global.Instance.MainCharDir == EDir.Down)
		{
			mainChar.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
		}
	}

	/// <summary>
	/// Caches every sprite in the chosen character's folder by name in Global, then sets that
	/// character's top speed. An index outside 0–7 leaves the previous top speed unchanged.
	/// </summary>
	public void SetMainChar()
	{
		int charIndex = SecurityIII.GetInt(UserData.charIndex);
		string keyword = "Imgs/character/hoglet" + charIndex;
		var loaded = Resources.LoadAll<Sprite>(keyword);
		for (int i=0; i < loaded.Length; ++i)
		{
			Global.Instance.SetSprite(loaded[i].name, loaded[i]);
		}
		mainChar.gameObject.SetActive(true);

		if(charIndex == 0)
		{
			Global.Instance.MainCharVelocityMax = 10f;
		}
		if(charIndex == 1)
		{
			Global.Instance.MainCharVelocityMax = 12f;
		}
		if(charIndex == 2)
		{
			Global.Instance.MainCharVelocityMax = 14f;
		}
		if(charIndex == 3)
		{
			Global.Instance.MainCharVelocityMax = 25f;
		}
		if(charIndex == 4)
		{
			Global.Instance.MainCharVelocityMax = 40f;
		}
		if(charIndex == 5)
		{
			Global.Instance.MainCharVelocityMax = 15f;
		}
		if(charIndex == 6)
		{
			Global.Instance.MainCharVelocityMax = 16f;
		}
		if(charIndex == 7)
		{
			Global.Instance.MainCharVelocityMax = 20f;
		}
	}

	void SetGround()
	{
		if(groundList.Count > 0)
		{
			return;
		}

		string keyword;
		keyword = "Imgs/ui/DOT_ground_01";
		Sprite ground1 = Global.Instance.GetSprite(keyword);
		keyword = "Imgs/ui/DOT_ground_02";
		Sprite ground2 = Global.Instance.GetSprite(keyword);
		keyword = "Imgs/ui/DOT_ground_03";
		Sprite ground3 = Global.Instance.GetSprite(keyword);

		int i;
		// Each pass advances i by 41 to 80 (the random step plus the loop increment), so roughly
		// 20–40 stones are placed. i % 80 gives a column from −40 to 39 and i / 80 gives a row
		// starting at −10. For example, i = 50 gives (10, −10), placed at (50, −20) after scaling.
		for (i = 0; i < 1600; i++)
		{
			int index = (int)(Random.value * 10000) % 3;

			i += Random.Range(40,80);

			int x = -40 + i % 80;
			int y = -10 + i / 80;

			var stone = GameObject.Instantiate(stonePrefab);
			stone.transform.SetParent(ground.transform);
			stone.transform.localScale = Vector3.one;
			stone.transform.localPosition = new Vector2(x * 5, y * 2);
			if(index == 0)
			{
				stone.GetComponent<Stone>().Show(ground1);
			}
			else if(index == 1)
			{
				stone.GetComponent<Stone>().Show(ground2);
			}
			else if(index == 2)
			{
				stone.GetComponent<Stone>().Show(ground3);
			}
		}
	}

	public GameObject CloneGroundGo;
	/// <summary>
	/// Keeps at most one copy of the ground. Any earlier copy is destroyed first; when bCreate is
	/// true, a new copy is placed 640 units ahead in the facing direction (right for Right or Up,
	/// left otherwise).
	/// </summary>
	public void CloneGround(bool bCreate)
	{
		if(CloneGroundGo != null)
		{
			Destroy(CloneGroundGo);
			CloneGroundGo = null;
		}

		if(bCreate)
		{
			var go = GameObject.Instantiate(ground.gameObject);
			go.name = ground.gameObject.name;
			go.transform.SetParent(ground.transform.parent);
			go.transform.localScale = ground.transform.localScale;
			if(Global.Instance.MainCharDir == EDir.Right || Global.Instance.MainCharDir == EDir.Up)
			{
				go.transform.localPosition = ground.transform.localPosition + Vector3.right * 640;
			}
			else
			{
				go.transform.localPosition = ground.transform.localPosition + Vector3.left * 640;
			}

			CloneGroundGo = go;
		}
	}

	/// <summary>
	/// Runs only once, because later calls find cloudList already filled.
	/// </summary>
	void SetCloude()
	{
		if(cloudList.Count > 0)
		{
			return;
		}

		bg_cloud_count = Random.Range(7,15);

		if(bg_cloud_count > 0)
		{
			// Integer division happens first: 10 clouds give 720/10*2 = 144. The loop runs from
			// −count/2 up to count/2 exclusive, so an odd count such as 7 spawns only 6 clouds.
			// Each x is its slot plus a jitter in steps of 4 below the spacing, before doubling.
			// Each y lands between 200 and 476.
			int spacing = 720 / bg_cloud_count * 2;
			for(int index = -bg_cloud_count/2; index < bg_cloud_count/2; ++index)
			{
				int x = index * spacing + (int)(Random.value * 10000) % (spacing/4) * 4;
				int y = (50 + (int)(Random.value * 10000) % 70) * 4;
				int cloudIndex = (int)(Random.value * 10000) % 8;

				var cloud = Instantiate(cloudPrefab);
				cloud.transform.SetParent(objsGo.transform);
				cloud.transform.localScale = Vector3.one * 2f;
				cloud.transform.localPosition = new Vector2(x * 2, y);
				cloud.GetComponent<Cloud>().Show(cloudIndex);

				cloudList.Add(cloud);
			}
		}
	}

	/// <summary>
	/// Loads every sprite for stage UserData.stage + 1. It keeps night-named sprites from 19:00 to
	/// 05:59 and day sprites otherwise. Names are tested in the order ground, map_bg, map_1, map_2,
	/// so a name that matches several goes to the first. map_1 is shown on all three maps, and
	/// together with map_2 it fills the animation frames.
	/// </summary>
	public void SetStage()
	{
		bool bExist = false;
		int stage = UserData.stage + 1;
		string keyword = "Imgs/map/map" + stage;
		Sprite[] list = Resources.LoadAll<Sprite>(keyword);

		prevHour = UserData.GetHour();

		mapSprite.Clear();

		if(prevHour > 18 || prevHour < 6)
		{
			bNight = true;

			for(int i=0; i<list.Length; i++)
			{
				if(list[i].name.Contains("night"))
				{
					if(list[i].name.Contains("ground"))
					{
						ground.sprite = list[i];
					}
					else if(list[i].name.Contains("map_bg"))
					{
						map_bg.sprite = list[i];
					}
					else if(list[i].name.Contains("map_1"))
					{
						mapSprite.Add(list[i]);
						mapList[0].GetComponent<Map>().Show(list[i]);
						mapList[1].GetComponent<Map>().Show(list[i]);
						mapList[2].GetComponent<Map>().Show(list[i]);
					}
					else if(list[i].name.Contains("map_2"))
					{
						mapSprite.Add(list[i]);
					}
				}
			}
		}
		else
		{
			bNight = false;

			for(int i=0; i<list.Length; i++)
			{
				if(!list[i].name.Contains("night"))
				{
					if(list[i].name.Contains("ground"))
					{
						ground.sprite = list[i];
					}
					else if(list[i].name.Contains("map_bg"))
					{
						map_bg.sprite = list[i];
					}
					else if(list[i].name.Contains("map_1"))
					{
						mapSprite.Add(list[i]);
						mapList[0].GetComponent<Map>().Show(list[i]);
						mapList[1].GetComponent<Map>().Show(list[i]);
						mapList[2].GetComponent<Map>().Show(list[i]);
					}
					else if(list[i].name.Contains("map_2"))
					{
						mapSprite.Add(list[i]);
						bExist = true;
					}
				}
			}
		}
	} //SetStage

	/// <summary>
	/// Tweens bgGo's local position; the start and finish handlers are attached only when given.
	/// </summary>
	public void MoveBG(float duration, Vector3 endValue, System.Action<AbstractGoTween> onStart = null, System.Action<AbstractGoTween> onFinish = null)
	{
		AbstractGoTween t = bgGo.transform.localPositionTo(duration, endValue);
		if(onStart != null)
		{
			t.setOnStartHandler(onStart);
		}
		if(onFinish != null)
		{
			t.setOnCompleteHandler(onFinish);
		}
	}
}//PanelBG
