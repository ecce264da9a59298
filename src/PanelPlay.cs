/*
 * Drives the play screen of the map mode: in each Update it eases the character's speed toward a
 * goal set by the buttons, moves it along one axis inside a ±720 square, spawns map dots and pays
 * out hunger, and when the character is stopped it regains HP instead. checkCollision picks up the
 * first dot within reach, which sends play into a mission reward, a battle or a boss fight.
 * Buttons change the goal speed and direction through moveHoglet and DirectionProc, and slide this
 * panel and the background down to open sub-menus. Stop and Resume gate all timers through
 * active_ratio, and state is shared with Global, UserData and PanelBg.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class PanelPlay : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so other scripts can reach the last PanelPlay that woke.
	/// </summary>
	public static PanelPlay Instance;
	[SerializeField]
	private PanelMenu panelMenu;
	[SerializeField]
	private PanelShop panelShop;
	[SerializeField]
	private PanelAni panelAni;
	[SerializeField]
	private MP_SHOP mp_shop;

	[SerializeField]
	private GameObject topLeftGo;
	[SerializeField]
	private GameObject topRightGo;
	[SerializeField]
	private Text amountDotory;
	[SerializeField]
	private GameObject recoveryGo;
	[SerializeField]
	private Image control_playImage;
	[SerializeField]
	private Text control_display;
	[SerializeField]
	private Sprite control_play;
	[SerializeField]
	private Sprite control_stop;

	[SerializeField]
	private Image control_right;
	[SerializeField]
	private Image control_left;
	[SerializeField]
	private Image control_up;
	[SerializeField]
	private Image control_down;

	[SerializeField]
	private GameObject miniMapGo;
	[SerializeField]
	private GameObject levelPlusGo;

	[SerializeField]
	private Image hpGage;
	[SerializeField]
	private Image fpGage;

	public MapObject dot_hoglet;
	[SerializeField]
	private GameObject dotobjPrefab;
	[SerializeField]
	private GameObject fullImage;

	/// <summary>
	/// Catch-event count that unlocks the boss dot, indexed by stage; once nEnding is nonzero the
	/// code always uses index 8 (value 99).
	/// </summary>
	public int[] g_nMaxCatchEventForBOSS = new int[] { 20, 40, 60, 70, 80, 80, 90, 90, 99, 99 };

	/// <summary>
	/// Rotates the reward pool in generateMission; Show seeds it with a random 0..9 so each session
	/// starts at a different point.
	/// </summary>
	private int m_nSystemEventCount;

	/// <summary>
	/// Live map dots; CreateDotObject caps it at 12, and checkCollision and DeleteMiniMap remove
	/// from it.
	/// </summary>
	public List<MapObject> dotList = new List<MapObject>();

	/// <summary>
	/// NPC dots on the map; CreateDotObject allows at most npcCountMax + UserData.nEnding, and
	/// procEvent frees a slot when one is taken.
	/// </summary>
	private int npcCount;
	private int npcCountMax = 3;

	/// <summary>
	/// 1 while a boss dot is on the map, so only one spawns at a time; procEvent sets it back to 0.
	/// </summary>
	private int bossCount;

	/// <summary>
	/// targetAccVel is the goal speed chosen by the buttons (0 means stopped); acceVel eases toward
	/// it in Update and caps MainCharVelocity.
	/// </summary>
	private float targetAccVel;
	private float acceVel;

	/// <summary>
	/// Turns velocity into map units per frame and also scales the dot-spawn countdown.
	/// </summary>
	private float ratio_vel = 0.02f;
	/// <summary>
	/// 1 while playing, 0 after Stop; it multiplies speed growth and every timer, which freezes
	/// them while paused.
	/// </summary>
	private float active_ratio = 1.0f;

	private bool bFast;

	private float timeToCreateDot;
	/// <summary>
	/// One accumulator shared by foodPointProcess (5 s period) and hpProcess (1 s period),
	/// whichever runs this frame.
	/// </summary>
	private float timeTogrow;

	/// <summary>
	/// Animation that was playing when a dot was taken, put back by Resume after the event screen.
	/// </summary>
	private EANIMATION prevAnimation = EANIMATION.EANI_STAND;

	private int test = 8;
	/// <summary>
	/// White with zero alpha, used to hide the direction icons that are not selected.
	/// </summary>
	private Color transColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

	public DelegateMapData OnCreatedMapData;
	public DelegateMapData OnDeletedMapData;
	public DelegateParam0 OnUpdateHogletMapData;

	/// <summary>
	/// True while the character steers itself toward _target; checkCollision clears it on arrival
	/// and OnClickDirection clears it on manual input.
	/// </summary>
	public bool bTarget;
	public EMapType TargetType;

	private Vector3 _target = Vector3.one;
	/// <summary>
	/// Setting snaps to the nearest dot within a squared distance of 9000 (radius about 94.9) and
	/// starts moving. Example: set (100,0) with dots at (150,0) (sqdist 2500) and (0,50) (sqdist
	/// 12500): only the first counts, so _target becomes (150,0) and TargetType takes its type.
	/// With no dot in range the raw point is kept and TargetType is Hoglet.
	/// </summary>
	public Vector2 Target
	{
		set
		{
			_target = value;
			bTarget = true;

			int index = -1;
			float distance = -1;
			for (int i = 0; i < dotList.Count; i++)
			{
				MapObject dot = dotList[i];

				float sqdist = (_target.x - dot.px) * (_target.x - dot.px) + (_target.y - dot.py) * (_target.y - dot.py);
				if (sqdist < 90 * 100)
				{
					if (distance == -1)
					{
						distance = sqdist;
						index = i;
					}
					else if (distance > sqdist)
					{
						distance = sqdist;
						index = i;
					}
				}
			}

			if (index == -1)
			{
				TargetType = EMapType.Hoglet;
			}
			else
			{
				TargetType = dotList[index].mapType;
				_target = new Vector2(dotList[index].px, dotList[index].py);
			}

			moveHoglet();
		}
		get
		{
			return _target;
		}
	}

	void Awake()
	{
		Instance = this;
	}

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		// Any positive goal speed means the character is moving; otherwise only HP regeneration
		// runs.
		if (targetAccVel > 0)
		{
			// Slowing down happens at half the rate of speeding up. Example: goal 10, acceVel 0,
			// deltaTime 0.1 gives +1 per frame; from 20 it drops by only 0.5 per frame, and both
			// steps clamp to the goal.
			if (acceVel > targetAccVel)
			{
				acceVel -= 0.5f * targetAccVel * Time.deltaTime;
				if (acceVel <= targetAccVel)
				{
					acceVel = targetAccVel;
				}
			}
			else if (acceVel < targetAccVel)
			{
				acceVel += targetAccVel * Time.deltaTime;
				if (acceVel >= targetAccVel)
				{
					acceVel = targetAccVel;
				}
			}

			// Velocity grows by acceVel each second but never passes acceVel, so it trails the
			// eased ceiling.
			Global.Instance.MainCharVelocity += acceVel * Time.deltaTime * active_ratio;
			if (Global.Instance.MainCharVelocity > acceVel)
			{
				Global.Instance.MainCharVelocity = acceVel;
			}

			// Integer division cuts off the fraction, e.g. 12.7 becomes 127 / 10 = 12.
			int cur_speedKM = (int)(Global.Instance.MainCharVelocity * 10) / 10;
			int acc_speedKM = (int)(acceVel * 10) / 10 ;
			control_display.text = "" + cur_speedKM + "/" + acc_speedKM;

			// Movement is along one axis only; reaching ±720 clamps the position and zeroes
			// velocity, so the character stops at the edge until acceleration builds again.
			if (Global.Instance.MainCharDir == EDir.Right)
			{
				Global.Instance.MainChar.x += Global.Instance.MainCharVelocity * ratio_vel;
				if (Global.Instance.MainChar.x >= 720)
				{
					Global.Instance.MainChar.x = 720;
					Global.Instance.MainCharVelocity = 0;
				}
			}
			else if (Global.Instance.MainCharDir == EDir.Left)
			{
				Global.Instance.MainChar.x -= Global.Instance.MainCharVelocity * ratio_vel;
				if (Global.Instance.MainChar.x <= -720)
				{
					Global.Instance.MainChar.x = -720;
					Global.Instance.MainCharVelocity = 0;
				}
			}
			else if (Global.Instance.MainCharDir == EDir.Up)
			{
				Global.Instance.MainChar.y += Global.Instance.MainCharVelocity * ratio_vel;
				if (Global.Instance.MainChar.y >= 720)
				{
					Global.Instance.MainChar.y = 720;
					Global.Instance.MainCharVelocity = 0;
				}
			}
			else if (Global.Instance.MainCharDir == EDir.Down)
			{
				Global.Instance.MainChar.y -= Global.Instance.MainCharVelocity * ratio_vel;
				if (Global.Instance.MainChar.y <= -720)
				{
					Global.Instance.MainChar.y = -720;
					Global.Instance.MainCharVelocity = 0;
				}
			}
			// The marker is synced before checkCollision, which measures from dot_hoglet rather
			// than MainChar.
			dot_hoglet.SetPosition(Global.Instance.MainChar.x, Global.Instance.MainChar.y);

			if (OnUpdateHogletMapData != null)
				OnUpdateHogletMapData();

			checkCollision();

			// The countdown runs down by distance covered: at velocity 25 it drops 25 × 0.02 × 10
			// = 5 per second, so a new dot appears about every second; standing still creates
			// none.
			timeToCreateDot -= Time.deltaTime * Global.Instance.MainCharVelocity * ratio_vel * 10 * active_ratio;
			if (timeToCreateDot <= 0)
			{
				CreateDotObject();
				timeToCreateDot = 5.0f;
			}
			foodPointProcess();
		}
		else
		{
			hpProcess();
		}
	}

	/// <summary>
	/// Every 5 scaled seconds of movement one food point is used and saved; when it hits 0 the goal
	/// speed falls to the 1× base. The leftover time is kept by subtracting 5 instead of resetting.
	/// </summary>
	void foodPointProcess()
	{
		timeTogrow += Time.deltaTime * active_ratio;
		if (timeTogrow >= 5.0f)
		{
			if (UserData.fp > 0)
			{
				UserData.fp--;
				UserData.SaveFP();
				drawGUIFP();
				if (UserData.fp <= 0)
				{
					UserData.fp = 0;
					targetAccVel = Global.Instance.MainCharVelocityMax;
				}
			}
			timeTogrow -= 5.0f;
		}
	}

	/// <summary>
	/// Each scaled second while stopped, HP rises by (nEnding × 8 + stage + 1) / 4, at least 1,
	/// capped at GetHPMax. Example: nEnding 0, stage 2 gives 3/4 = 0, raised to 1; nEnding 1, stage
	/// 3 gives 12/4 = 3.
	/// </summary>
	void hpProcess()
	{
		timeTogrow += Time.deltaTime * active_ratio;
		if (timeTogrow >= 1.0f)
		{
			int nHpMax = UserData.GetHPMax();
			if (UserData.hp < nHpMax)
			{
				int recoveryAmount = (UserData.nEnding * 8 + (UserData.stage + 1)) / 4;
				if (recoveryAmount < 1)
				{
					recoveryAmount = 1;
				}
				UserData.hp += recoveryAmount;
				if (UserData.hp > nHpMax)
				{
					UserData.hp = nHpMax;
				}
				drawGUIHP();
				UserData.SaveHP();
			}

			timeTogrow -= 1.0f;
		}
	}

	/// <summary>
	/// If the sub-menu is open it is closed first and the panel and background slide back to the
	/// origin; the completion callback calls this method again, and that call finds the menu
	/// inactive and starts the battle. generateNPC and generateBoss follow the same two-pass
	/// pattern with kinds 1 and 2.
	/// </summary>
	void generateEnemy(int enemyIndex)
	{
		if (panelMenu.gameObject.activeSelf)
		{
			panelMenu.gameObject.SetActive(false);
			TopMenu(false);
			gameObject.transform.localPositionTo(0.2f, new Vector3(0, 0, 0));
			PanelBg.Instance.MoveBG(0.2f, new Vector3(0, 0, 0), null, (x) =>
			{
				generateEnemy(enemyIndex);
			});
		}
		else
		{
			Global.Instance.CallBattle(0, enemyIndex);
		}
	}

	void generateNPC(int npcIndex)
	{
		if (panelMenu.gameObject.activeSelf)
		{
			panelMenu.gameObject.SetActive(false);
			TopMenu(false);
			gameObject.transform.localPositionTo(0.2f, new Vector3(0, 0, 0));
			PanelBg.Instance.MoveBG(0.2f, new Vector3(0, 0, 0), null, (x) =>
			{
				generateNPC(npcIndex);
			});
		}
		else
		{
			Global.Instance.CallBattle(1, npcIndex);
		}
	}

	void generateBoss(int bossIndex)
	{
		if (panelMenu.gameObject.activeSelf)
		{
			panelMenu.gameObject.SetActive(false);
			TopMenu(false);
			gameObject.transform.localPositionTo(0.2f, new Vector3(0, 0, 0));
			PanelBg.Instance.MoveBG(0.2f, new Vector3(0, 0, 0), null, (x) =>
			{
				generateBoss(bossIndex);
			});
		}
		else
		{
			Global.Instance.CallBattle(2, bossIndex);
		}
	}

	/// <summary>
	/// Counts one more catch event, clamped to the stage's boss threshold (index 8 after an
	/// ending), and saves it before the reward is rolled.
	/// </summary>
	void generateMission()
	{
		int stage = UserData.stage;
		UserData.nCatchEvent++;
		if (UserData.nEnding == 0)
		{
			if (UserData.nCatchEvent >= g_nMaxCatchEventForBOSS[stage])
			{
				UserData.nCatchEvent = g_nMaxCatchEventForBOSS[stage];
			}
		}
		else
		{
			if (UserData.nCatchEvent >= g_nMaxCatchEventForBOSS[8])
			{
				UserData.nCatchEvent = g_nMaxCatchEventForBOSS[8];
			}
		}
		UserData.SaveEvents();
		UserData.SaveCatchEvent();

		List<EMapEvent> eventList = new List<EMapEvent>();
		// The pool depends on the counter: multiples of 12 offer all five types, other multiples
		// of 6 medal or jewelry, other multiples of 4 item or jewelry, and the rest food or enemy.
		// Example: 24 takes the first branch, 18 the second, 8 the third, 7 the last.
		if (m_nSystemEventCount % 12 == 0)
		{
			eventList.Add(EMapEvent.FOOD);
			eventList.Add(EMapEvent.ENEMY);
			eventList.Add(EMapEvent.MEDAL);
			eventList.Add(EMapEvent.ITEM);
			eventList.Add(EMapEvent.JEWELRY);
		}
		else if (m_nSystemEventCount % 6 == 0)
		{
			eventList.Add(EMapEvent.MEDAL);
			eventList.Add(EMapEvent.JEWELRY);
		}
		else if (m_nSystemEventCount % 4 == 0)
		{
			eventList.Add(EMapEvent.ITEM);
			eventList.Add(EMapEvent.JEWELRY);
		}
		else
		{
			eventList.Add(EMapEvent.FOOD);
			eventList.Add(EMapEvent.ENEMY);
		}
		m_nSystemEventCount++;

		int nTypeCount = eventList.Count;
		int index = Random.Range(0, nTypeCount);
		EMapEvent eventType = eventList[index];

		int nIndex = 0;
		// Enemy rolls start a battle and return early, so no reward animation plays for them.
		if (eventType == EMapEvent.ENEMY)
		{
			int enemyIndex = UserData.GameItem_GetEnemy(stage);

			generateEnemy(enemyIndex);
			return;
		}
		else if (eventType == EMapEvent.FOOD)
		{
			nIndex = UserData.GetRandomFood();
			UserData.userFoodList.Add(nIndex);

			UserData.SaveUserFood();
		}
		else if (eventType == EMapEvent.ITEM)
		{
			nIndex = UserData.GetRandomItem();
			UserData.userItemList.Add(nIndex);

			UserData.SaveUserItem();
		}
		else if (eventType == EMapEvent.MEDAL)
		{
			nIndex = UserData.GetRandomMedal(0);
			UserData.userMedalDic.Add(UserData.GetUserMedalIndex(), nIndex);

			UserData.SaveUserMedal();
		}
		else if (eventType == EMapEvent.JEWELRY)
		{
			UserData.jewelry++;
			UserData.SaveJewelry();
		}

		// For jewelry nIndex is still 0.
		panelAni.Show(eventType, nIndex);
	}

	/// <summary>
	/// Saves the current animation for Resume, then routes by the type of dot that was taken;
	/// Network dots do nothing beyond the sound.
	/// </summary>
	void procEvent(EMapType mapType)
	{
		prevAnimation = Global.Instance.charBehavier;
		Sound.Instance.play(SoundName.SOUND_Eventup);
		if (mapType == EMapType.Boss)
		{
			// Clearing the flag lets CreateDotObject spawn a boss dot again while the threshold is
			// still met.
			bossCount = 0;

			int stage = UserData.stage;
			int bossIndex = UserData.GameItem_GetBoss(stage);
			generateBoss(bossIndex);
		}
		else if (mapType == EMapType.Mission)
		{
			generateMission();
		}
		else if (mapType == EMapType.NPC)
		{
			npcCount--;
			int npcIndex = UserData.GetNPC(UserData.stage);
			generateNPC(npcIndex);
		}
		else if (mapType == EMapType.Network)
		{
		}
	}

	public void Play(bool active)
	{
		if (active)
		{
			Resume();
		}
		else
		{
			Stop();
		}
	}

	/// <summary>
	/// Zeroing active_ratio and velocity freezes movement, dot spawning and both timers even though
	/// Update keeps running.
	/// </summary>
	public void Stop()
	{
		TopMenu(false);
		active_ratio = 0.0f;
		Global.Instance.MainCharVelocity = 0;
		control_display.gameObject.SetActive(false);
	}

	public void Resume(bool bWithPrevAnimation = true)
	{
		// The music cycles over three consecutive SoundName entries: stage 4 plays BGM_stage1 + 1.
		Sound.Instance.playBGM(SoundName.BGM_stage1 + UserData.stage % 3);

		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		// The top menu only comes back when the background is at rest at y 0, not while it is slid
		// down for a sub-menu.
		if (PanelBg.Instance.bgGo.transform.localPosition.y == 0)
		{
			TopMenu(true);
		}

		active_ratio = 1.0f;
		if (targetAccVel > 0)
		{
			control_display.gameObject.SetActive(true);
		}

		if (bWithPrevAnimation)
		{
			PanelBg.Instance.mainChar.GetComponent<Char>().SetAnimation(1.0f, prevAnimation);
		}

		// When UserData.AI is 123, steering resumes toward the nearest dot.
		if (UserData.AI == 123)
		{
			Target = FindClosePos();
		}

		// Movement is kept only if a walk animation is active; otherwise, or when HP is gone, the
		// goal speed and velocity are zeroed and the control shows the play sprite.
		if (Global.Instance.charBehavier != EANIMATION.EANI_WALK_RIGHT
			&& Global.Instance.charBehavier != EANIMATION.EANI_WALK_LEFT
			&& Global.Instance.charBehavier != EANIMATION.EANI_WALK_UP
			&& Global.Instance.charBehavier != EANIMATION.EANI_WALK_DOWN)
		{
			control_display.gameObject.SetActive(false);
			control_playImage.sprite = control_play;
			targetAccVel = 0;
			Global.Instance.MainCharVelocity = 0;
		}
		else if (UserData.hp <= 0)
		{
			PanelBg.Instance.mainChar.GetComponent<Char>().SetFeeling();
			control_display.gameObject.SetActive(false);
			control_playImage.sprite = control_play;
			targetAccVel = 0;
			Global.Instance.MainCharVelocity = 0;
		}
	}

	/// <summary>
	/// Returns the position of the dot nearest the character, with no distance limit; with no dots
	/// it returns (0,0).
	/// </summary>
	Vector2 FindClosePos()
	{
		float distance = -1;
		Vector2 pos = Vector2.zero;
		for (int i = 0; i < dotList.Count; i++)
		{
			MapObject dot = dotList[i];

			float sqdist = (dot_hoglet.px - dot.px) * (dot_hoglet.px - dot.px) + (dot_hoglet.py - dot.py) * (dot_hoglet.py - dot.py);
			if (distance < 0)
			{
				distance = sqdist;
				pos = new Vector2(dot.px, dot.py);
			}
			else if (sqdist < distance)
			{
				distance = sqdist;
				pos = new Vector2(dot.px, dot.py);
			}
		}
		return pos;
	}

	/// <summary>
	/// Runs each moving frame: first steers toward the target, then picks up at most one dot.
	/// </summary>
	public void checkCollision()
	{
		if (bTarget)
		{
			float hogletSqdist = (dot_hoglet.px - Target.x) * (dot_hoglet.px - Target.x) + (dot_hoglet.py - Target.y) * (dot_hoglet.py - Target.y);
			// Arriving within the pickup radius ends steering; OnDeletedMapData gets null to
			// signal that the target, not a dot, is gone.
			if (hogletSqdist < 90*100)
			{
				Debug.Log("sqdist : " + hogletSqdist);

				bTarget = false;
				TargetType = EMapType.Hoglet;
				if (OnDeletedMapData != null)
					OnDeletedMapData(null);
			}
			else
			{
				// Steering stays axis-aligned: within 20 units of the target on the current axis
				// the character turns onto the other axis toward it, and past the target it
				// reverses. Example: heading Right at x 100 toward (110, 300): diff 10 is under 20
				// and 300 is above, so it turns Up.
				EDir prevDir = Global.Instance.MainCharDir;

				// Right
				if (Global.Instance.MainCharDir == EDir.Right)
				{
					float diff = Mathf.Abs(Target.x - Global.Instance.MainChar.x);
					if(diff < 20)
					{
						if(Target.y < Global.Instance.MainChar.y)
						{
							Global.Instance.MainCharDir = EDir.Down;
						}
						else
						{
							Global.Instance.MainCharDir = EDir.Up;
						}
					}
					else if(Target.x < Global.Instance.MainChar.x)
					{
						Global.Instance.MainCharDir = EDir.Left;
					}
				}
				// Left
				else if (Global.Instance.MainCharDir == EDir.Left)
				{
					float diff = Mathf.Abs(Target.x - Global.Instance.MainChar.x);
					if (diff < 20)
					{
						if (Target.y < Global.Instance.MainChar.y)
						{
							Global.Instance.MainCharDir = EDir.Down;
						}
						else
						{
							Global.Instance.MainCharDir = EDir.Up;
						}
					}
					else if (Target.x > Global.Instance.MainChar.x)
					{
						Global.Instance.MainCharDir = EDir.Right;
					}
				}
				// Up
				else if (Global.Instance.MainCharDir == EDir.Up)
				{
					float diff = Mathf.Abs(Target.y - Global.Instance.MainChar.y);
					if (diff < 20)
					{
						if (Target.x < Global.Instance.MainChar.x)
						{
							Global.Instance.MainCharDir = EDir.Left;
						}
						else
						{
							Global.Instance.MainCharDir = EDir.Right;
						}
					}
					else if (Target.y < Global.Instance.MainChar.y)
					{
						Global.Instance.MainCharDir = EDir.Down;
					}
				}
				// Down
				else if (Global.Instance.MainCharDir == EDir.Down)
				{
					float diff = Mathf.Abs(Target.y - Global.Instance.MainChar.y);
					if (diff < 20)
					{
						if (Target.x < Global.Instance.MainChar.x)
						{
							Global.Instance.MainCharDir = EDir.Left;
						}
						else
						{
							Global.Instance.MainCharDir = EDir.Right;
						}
					}
					else if (Target.y > Global.Instance.MainChar.y)
					{
						Global.Instance.MainCharDir = EDir.Up;
					}
				}

				// DirectionProc is only called on a real turn, so icons and animation are not
				// reset every frame.
				if(prevDir != Global.Instance.MainCharDir)
				{
					DirectionProc((int)Global.Instance.MainCharDir);
				}
			}
		}

		for (int i = 0; i < dotList.Count; i++)
		{
			MapObject dot = dotList[i];

			float sqdist = (dot_hoglet.px - dot.px) * (dot_hoglet.px - dot.px) + (dot_hoglet.py - dot.py) * (dot_hoglet.py - dot.py);
			if (sqdist < 90 * 100)
			{
				EMapType mapType = dot.mapType;
				Debug.Log("sqdist : " + sqdist);
				Debug.Log("DOT : " + dot.mapType.ToString());

				// The dot is removed and destroyed before the event runs; break is needed because
				// the list has just changed, and it also limits pickups to one per frame.
				dotList.Remove(dot);
				if (OnDeletedMapData != null)
					OnDeletedMapData(dot);
				Destroy(dot.gameObject);

				procEvent(mapType);
				break;
			}
		}
	}

	void drawGUIHP()
	{
		int hp = UserData.hp;
		int nHpMax = UserData.GetHPMax();
		// HP is shown against GetHPMax and food against a fixed 100.
		float ratio = (float)hp / nHpMax;
		hpGage.fillAmount = ratio;
	}

	void drawGUIFP()
	{
		float fp = UserData.fp;
		float ratio = fp / 100.0f;
		fpGage.fillAmount = ratio;
	}

	/// <summary>
	/// Children are destroyed from the last index down because DestroyImmediate removes them at
	/// once and would shift later indices; the child named dot_hoglet is kept.
	/// </summary>
	void DeleteMiniMap()
	{
		dotList.Clear();

		int childCount = miniMapGo.transform.childCount;
		if (childCount <= 0)
		{
			return;
		}

		for (int i = childCount - 1; i >= 0; i--)
		{
			GameObject go = miniMapGo.transform.GetChild(i).gameObject;
			if (go.name == "dot_hoglet")
				continue;

			DestroyImmediate(go);
		}
	}

	/// <summary>
	/// Starts a map session: sets the boss threshold, clears the counters and old dots, resumes,
	/// faces Right in the stopped state, and seeds three dots with a fresh 5-unit spawn countdown.
	/// </summary>
	public void Show()
	{
		int stage = UserData.stage;
		if (UserData.nEnding == 0)
		{
			UserData.nCatchEventMax = g_nMaxCatchEventForBOSS[stage];
		}
		else
		{
			UserData.nCatchEventMax = g_nMaxCatchEventForBOSS[8];
		}

		npcCount = 0;
		bossCount = 0;

		DeleteMiniMap();

		Resume();

		amountDotory.text = "" + SecurityIII.GetInt(UserData.dotory);
		m_nSystemEventCount = UnityEngine.Random.Range(0, 10);

		gameObject.SetActive(true);
		PanelBg.Instance.mainChar.GetComponent<Char>().SetFeeling();
		Global.Instance.MainCharDir = EDir.Right;
		control_playImage.sprite = control_play;
		control_display.gameObject.SetActive(false);

		CreateDotObject();
		CreateDotObject();
		CreateDotObject();
		timeToCreateDot = 5.0f;

		drawGUIHP();
		drawGUIFP();

		Sound.Instance.playBGM(SoundName.BGM_stage1 + UserData.stage % 3);
	}

	/// <summary>
	/// A new stage resets the catch count before Show reads it for the boss check.
	/// </summary>
	public void NewStage()
	{
		UserData.nCatchEvent = 0;
		UserData.SaveCatchEvent();

		PanelBg.Instance.SetStage();
		Show();
	}

	/// <summary>
	/// Does nothing at 12 dots. A boss dot appears once the catch count reaches the threshold and
	/// none is pending; otherwise, while NPC slots remain, there is a 30% chance of an NPC, else a
	/// mission. Positions are uniform in the ±720 square.
	/// </summary>
	void CreateDotObject()
	{
		if (dotList.Count >= 12)
			return;

		GameObject objDot = Instantiate(dotobjPrefab);
		objDot.transform.SetParent(miniMapGo.transform);
		objDot.transform.localScale = Vector3.one;
		objDot.transform.rotation = Quaternion.identity;

		EMapType mapType = EMapType.Mission;
		if (UserData.nCatchEvent >= UserData.nCatchEventMax && bossCount == 0)
		{
			mapType = EMapType.Boss;
			bossCount++;
		}
		else if (npcCount < npcCountMax + UserData.nEnding)
		{
			int ratio = Random.Range(0, 100);
			if (ratio < 30)
			{
				mapType = EMapType.NPC;
				npcCount++;
			}
			else
			{
				mapType = EMapType.Mission;
			}
		}
		else
		{
			mapType = EMapType.Mission;
		}

		MapObject dot = objDot.GetComponent<MapObject>();
		dot.Show(mapType, 0);

		float fx = Random.Range(-720.0f, 720.0f);
		float fy = Random.Range(-720.0f, 720.0f);
		dot.SetPosition(fx, fy);

		dotList.Add(dot);
		if (OnCreatedMapData != null)
			OnCreatedMapData(dot);
	}

	/// <summary>
	/// Starting on its own uses twice the base speed, or the base speed with no food; DirectionProc
	/// with the current direction sets the walk animation and icons.
	/// </summary>
	void moveHoglet()
	{
		targetAccVel = Global.Instance.MainCharVelocityMax * 2;
		if (UserData.fp == 0)
		{
			targetAccVel = Global.Instance.MainCharVelocityMax;
		}

		DirectionProc((int)Global.Instance.MainCharDir);
	}

	/// <summary>
	/// Slides the panel and background down 260 units, then opens the menu at index 3 and the shop,
	/// whose result closes the menu.
	/// </summary>
	public void OnClickHogletShop()
	{
		Debug.Log("OnClickHogletShop");

		TopMenu(false);

		PanelBg.Instance.MoveBG(0.5f, new Vector3(0, -260, 0));
		gameObject.transform.localPositionTo(0.5f, new Vector3(0, -260, 0)).setOnCompleteHandler
			(x =>
			{
				DoneDownMoveAni(3);
				mp_shop.Show(result => panelMenu.OnClickExit());
			});
	}

	void OnReturnFromShop()
	{
		Debug.Log("OnReturnFromShop");
		Play(true);
	}

	/// <summary>
	/// Pauses play while the shop is open; OnReturnFromShop resumes it.
	/// </summary>
	public void OnClickDotoryShop()
	{
		Debug.Log("OnClickDotoryShop");

		Play(false);
		panelShop.Show(OnReturnFromShop);
	}

	/// <summary>
	/// If the dotory balance reaches EConstDotory.Recover, HP goes to max and food to 100, each
	/// saved and redrawn, with the fullImage pop animation; otherwise a toast is shown.
	/// </summary>
	public void OnClickRecovery()
	{
		int amount = SecurityIII.GetInt(UserData.dotory);
		if (amount >= (int)EConstDotory.Recover)
		{
			int nHpMax = UserData.GetHPMax();
			UserData.hp = nHpMax;
			UserData.SaveHP();
			drawGUIHP();

			UserData.fp = 100;
			UserData.SaveFP();
			drawGUIFP();

			fullImage.SetActive(true);
			fullImage.transform.localScale = Vector3.zero;
			fullImage.transform.scaleTo(0.3f, 3.0f);
			fullImage.transform.localPosition = new Vector3(100, 400, 0);
			fullImage.transform.localPositionTo(0.3f, Vector3.up * 70).setOnCompleteHandler
				(x =>
				{
					OffFullImage(0);
				});

			Sound.Instance.play(SoundName.SOUND_ITEMoptain);
		}
		else
		{
			Global.Instance.CallToast(UserData.GetString(E_STRING.STR_FILL_UP_DOTORY));
		}
		Debug.Log("OnClickRecovery");
	}

	/// <summary>
	/// Frame 0 starts the second scale tween, whose completion calls frame 1 to hide the image.
	/// </summary>
	void OffFullImage(int frame)
	{
		if (frame == 0)
		{
			fullImage.transform.scaleTo(0.5f, 3.0f).setOnCompleteHandler(x =>
			{
				OffFullImage(1);
			});
		}
		else if (frame == 1)
		{
			fullImage.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the given object only while it is pressed; OnReleaseProfile hides it again.
	/// </summary>
	public void OnPressedProfile(GameObject go)
	{
		Debug.Log("OnPressedProfile");
		go.SetActive(true);
	}

	public void OnReleaseProfile(GameObject go)
	{
		Debug.Log("OnReleaseProfile");
		go.SetActive(false);
	}

	/// <summary>
	/// The slide-down menu buttons differ only in the menu index passed on: 0 profile, 1 bag, 2
	/// minimap, 3 shop.
	/// </summary>
	public void OnClickProfile()
	{
		Debug.Log("OnClickProfile");

		TopMenu(false);

		PanelBg.Instance.MoveBG(0.5f, new Vector3(0, -260, 0));
		gameObject.transform.localPositionTo(0.5f, new Vector3(0, -260, 0)).setOnCompleteHandler
			(x =>
			{
				DoneDownMoveAni(0);
			});
	}

	public void OnClickBag()
	{
		Debug.Log("OnClickBag");
		TopMenu(false);

		PanelBg.Instance.MoveBG(0.5f, new Vector3(0, -260, 0));
		gameObject.transform.localPositionTo(0.5f, new Vector3(0, -260, 0)).setOnCompleteHandler
			(x =>
			{
				DoneDownMoveAni(1);
			});
	}

	/// <summary>
	/// Toggles movement: a walking character is stopped, otherwise it starts, and when UserData.AI
	/// is 123 it steers to the nearest dot.
	/// </summary>
	public void OnClickPlay()
	{
		Debug.Log("OnClickPlay");

		if (Global.Instance.charBehavier == EANIMATION.EANI_WALK_RIGHT
			|| Global.Instance.charBehavier == EANIMATION.EANI_WALK_LEFT
			|| Global.Instance.charBehavier == EANIMATION.EANI_WALK_UP
			|| Global.Instance.charBehavier == EANIMATION.EANI_WALK_DOWN)
		{
            PanelBg.Instance.mainChar.GetComponent<Char>().SetFeeling();
            control_display.gameObject.SetActive(false);
            control_playImage.sprite = control_play;
            targetAccVel = 0;
            Global.Instance.MainCharVelocity = 0;
        }
		else
        {
            moveHoglet();

            if (UserData.AI == 123)
            {
                Target = FindClosePos();
            }
        }
	}

	/// <summary>
	/// dir maps 0 Right, 1 Left, 2 Up, 3 Down; all icons are made transparent first so only the
	/// chosen one stays white.
	/// </summary>
	void DirectionProc(int dir)
	{
		control_right.color = transColor;
		control_left.color = transColor;
		control_up.color = transColor;
		control_down.color = transColor;

		Global.Instance.MainCharDir = (EDir)dir;
		if (dir == 0)
		{
			control_right.color = Color.white;
		}
		else if (dir == 1)
		{
			control_left.color = Color.white;
		}
		else if (dir == 2)
		{
			control_up.color = Color.white;
		}
		else if (dir == 3)
		{
			control_down.color = Color.white;
		}

		if (Global.Instance.MainCharDir == EDir.Right)
		{
			Global.Instance.charBehavier = EANIMATION.EANI_WALK_RIGHT;
			PanelBg.Instance.UpdateMainChar();
		}
		else if (Global.Instance.MainCharDir == EDir.Left)
		{
			Global.Instance.charBehavier = EANIMATION.EANI_WALK_LEFT;
			PanelBg.Instance.UpdateMainChar();
		}
		else if (Global.Instance.MainCharDir == EDir.Up)
		{
			Global.Instance.charBehavier = EANIMATION.EANI_WALK_UP;
			PanelBg.Instance.UpdateMainChar();
		}
		else if (Global.Instance.MainCharDir == EDir.Down)
		{
			Global.Instance.charBehavier = EANIMATION.EANI_WALK_DOWN;
			PanelBg.Instance.UpdateMainChar();
		}

		control_display.gameObject.SetActive(true);
		control_playImage.sprite = control_stop;
	}

	/// <summary>
	/// Holding a direction cancels auto-steering and raises the goal to three times the base speed,
	/// or the base speed with no food; releasing drops it to twice the base.
	/// </summary>
	public void OnClickDirection(int dir)
	{
		bTarget = false;
		TargetType = EMapType.Hoglet;

		targetAccVel = Global.Instance.MainCharVelocityMax * 3;
		DirectionProc(dir);

		if (UserData.fp == 0)
		{
			targetAccVel = Global.Instance.MainCharVelocityMax;
		}
	}

	public void OnReleaseDirection()
	{
		targetAccVel = Global.Instance.MainCharVelocityMax * 2;
		if (UserData.fp == 0)
		{
			targetAccVel = Global.Instance.MainCharVelocityMax;
		}
	}

	/// <summary>
	/// Counts and gauges are refreshed only when shown, so they pick up changes made while hidden.
	/// </summary>
	void TopMenu(bool bShow)
	{
		topLeftGo.SetActive(bShow);
		topRightGo.SetActive(bShow);
		recoveryGo.SetActive(bShow);

		if (bShow)
		{
			amountDotory.text = "" + SecurityIII.GetInt(UserData.dotory);
			drawGUIHP();
			drawGUIFP();
		}
	}

	public void OnClickMiniMap()
	{
		Debug.Log("OnClickMiniMap");

		TopMenu(false);

		PanelBg.Instance.MoveBG(0.5f, new Vector3(0, -260, 0));
		gameObject.transform.localPositionTo(0.5f, new Vector3(0, -260, 0)).setOnCompleteHandler
			(x =>
			{
				DoneDownMoveAni(2);
			});
	}

	/// <summary>
	/// Passed to panelMenu.Show as its close callback; it slides everything back to the origin and
	/// restores the top menu when the tween ends.
	/// </summary>
	void OnPanelPlay()
	{
		PanelBg.Instance.MoveBG(0.5f, new Vector3(0, 0, 0));
		gameObject.transform.localPositionTo(0.5f, new Vector3(0, 0, 0)).setOnCompleteHandler
				(x =>
				{
					DonePanelPlay();
				});
	}

	void DonePanelPlay()
	{
		TopMenu(true);
	}

	void DoneDownMoveAni(int index)
	{
		Debug.Log("DoneMove : " + index);

		panelMenu.Show(index, OnPanelPlay);
	}

	/// <summary>
	/// Pauses before the popup; OnPopupMain always resumes, and only a non-null result goes on to
	/// close the panel and return to the intro.
	/// </summary>
	public void OnClickMain()
	{
		Debug.Log("OnClickMain");
		Stop();

		Global.Instance.CallPopup(UserData.GetString(E_STRING.STR_POPUP_MAIN), OnPopupMain);
	}

	void OnPopupMain(GameObject go)
	{
		Resume();

		if (go == null)
			return;

		Global.Instance.CallCloseOpen(Close);
	}

	void Close()
	{
		PanelBg.Instance.mainChar.GetComponent<Char>().SetFeeling();
		gameObject.SetActive(false);
		PanelBg.Instance.panelIntro.Show();
	}
}
