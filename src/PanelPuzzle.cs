/*
 * Runs a timed 6x6 tile-matching minigame. Tapping a chip that has same-type neighbours removes
 * the whole connected group for points and extra time. The remaining chips are packed toward index
 * 0 of each column, and any fully emptied line is removed: lower-index lines shift one step higher
 * and a fresh line slides in. Removed chips charge up to three bombs, which the bomb button arms
 * for the next tap. Show must run first, since init resets round state and BuildBlocks makes the
 * anchors that chips attach to; when Update's countdown ends, the result panel's close hands
 * control back through conditionCB.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelPuzzle : MonoBehaviour
{
	/// <summary>
	/// Cleared lines needed per level. break_line_max starts at 0, so the first cleared line
	/// already raises level to 1 and sets the next target to 18.
	/// </summary>
	int[] g_nGamePuzzleLevel = {
		6, 18, 36, 48, 100
	};
	/// <summary>
	/// Points per removed chip, indexed by chip type; six entries cover types 0 to 5, the most
	/// CHIP_TYPE_MAX allows.
	/// </summary>
	int[] g_nGamePuzzleScores = {
		80, 90, 120, 180, 300, 500
	};
	/// <summary>
	/// Seconds added per chip removed by a bomb.
	/// </summary>
	const float NODE_TIME = 0.5f;

	const int BOMB_MAX = 3;
	const int LEVEL_MAX = 5;
	const int CHIP_TYPE = 2;
	const int CHIP_TYPE_MAX = 6;
	const int SC_SCALE = 4;
	/// <summary>
	/// Removed chips needed to charge one bomb.
	/// </summary>
	const int BOMB_CHIPS = 10;
	const float PLAYSECOND = 30f;
	const float CHIP_BREAK_TIME = 0.3f;

	const float PANGPANG_ANI_TM = 0.3f;

	[SerializeField] GameObject blocksRoot;
	[SerializeField] Scrollbar playGage;
	[SerializeField] GameObject warnningBg;
	float iconWidth = 43f;
	float iconHeight = 40f;

	[SerializeField] GameObject[] bombLevel;
	[SerializeField] Image bombGage;

	[SerializeField] Text txtBestScore;
	[SerializeField] Text txtScore;
	[SerializeField] PuzzleResult result;
	[SerializeField] GameObject bombButton;

	int level;
	/// <summary>
	/// Lines cleared since the last level rise; compared with break_line_max.
	/// </summary>
	int break_line;
	int break_line_max;
	float playtime;
	float aniframe;
	float aniframe_max;
	int bomb_count;
	int chip_break;
	int score;
	EPUZZLE state;
	int g_nGamePuzzleBombed;
	/// <summary>
	/// True while a tap coroutine runs; OnChipPressed drops taps until it is cleared again.
	/// </summary>
	bool bSyncKeyClick;
	/// <summary>
	/// Timer speed multiplier: 0 during the opening scale tween so the countdown waits, then 1.
	/// </summary>
	float ratio;
	bool bGameOver;
	bool bBombPressed;

	/// <summary>
	/// Chips by grid cell, both indices 0 to 5; null marks an empty cell.
	/// </summary>
	GameObject[,] chipArray = new GameObject[6, 6];
	/// <summary>
	/// Anchor objects made by BuildBlocks; chips are parented to them and sit or tween to local
	/// zero.
	/// </summary>
	GameObject[,] blocksArray = new GameObject[6, 6];
	/// <summary>
	/// Cells already visited by the flood fill of the current tap; break_blockList holds the chips
	/// that tap removes.
	/// </summary>
	List<GameObject> check_blockList = new List<GameObject>();
	List<GameObject> break_blockList = new List<GameObject>();

	/// <summary>
	/// Called once with 0 when the result panel closes; ShowWithEXP and ShowWithACon call it with 1
	/// instead when the player cannot pay.
	/// </summary>
	DelegateParamInt	conditionCB;

	SoundName	prevName;

	void Start ()
	{
		
	}

	void OnResultClose ()
	{
		// Chips are returned before the shrink; conditionCB is cleared after its call so it fires
		// once per round.
		Close ();

		GoKitTweenExtensions.scaleTo (transform, 0.3f, Vector3.zero, false ).setOnCompleteHandler(x => {
			gameObject.SetActive(false);
			Sound.Instance.playBGM(prevName);
			if ( conditionCB != null ) {
				conditionCB(0);
				conditionCB = null;
			}
		});
	}

	void Update ()
	{
		// Stays stopped after time runs out, so the result is shown only once.
		if (bGameOver == true) {
			return;
		}

		playtime -= Time.deltaTime * ratio;
		if (playtime <= 0f) {
			bGameOver = true;
			// Read before the update so the result panel receives the previous best.
			int bestScore = UserData.GetBestScore();
			if ( score > bestScore ) {
				UserData.SetBestScore( score );
			}
			// One experience point per 5000 score, minimum 1: 12000 gives 2, 3000 gives 1.
			int dt = score / 5000;
			if ( dt < 1 ) {
				dt = 1;
			}
			UserData.exps = SecurityIII.AddEncInt (UserData.exps, dt);
			UserData.SaveEXPS ();
			result.Show(OnResultClose, bestScore, score, dt);
		} else {
			playGage.value = playtime / PLAYSECOND;
		}
	}

	void OnEnable ()
	{
	}

	void OnDisable ()
	{
	}

	GameObject puzzle_create_chip ( int x, int y)
	{
		// Type count grows with level: level 0 draws types 0-1, level 4 draws 0-5, since
		// Random.Range with ints excludes the upper bound.
		int cType = CHIP_TYPE + level;
		if ( cType >= CHIP_TYPE_MAX ) {
			cType = CHIP_TYPE_MAX;
		}
		int type = Random.Range(0, cType);
		GameObject go = Global.Instance.PoolChipGet ();
		go.transform.SetParent ( blocksArray[y, x].transform );
		go.transform.localScale = Vector3.one;
		chipArray[ y, x ] = go;
		go.GetComponent<Chip>().Show(type, x, y, OnChipPressed);
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	void Close ()
	{
		// Hands every chip back through Chip.Close and empties the grid.
		for ( int y = 0; y < 6; y++ ) {
			for ( int x = 0; x < 6; x++ ) {
				GameObject go = chipArray [y, x];
				if (go == null) {
					continue;
				}
				chipArray [y, x] = null;

				go.GetComponent<Chip>().Close();
			}
		}
	}

	void init ()
	{
		// Clearing conditionCB here means callers must set it after Show.
		conditionCB = null;
		bGameOver = false;
		level = 0;
		break_line = 0;
		break_line_max = 0;
		playtime = PLAYSECOND;
		aniframe = 0f;
		aniframe_max = 0f;
		bomb_count = 0;
		bBombPressed = false;
		chip_break = 0;
		score = 0;
		g_nGamePuzzleBombed = 0;
		state = EPUZZLE.STATE_NONE;

		result.gameObject.SetActive (false);

		playGage.value = playtime / PLAYSECOND;

		bombGage.fillAmount = 0f;
		txtBestScore.text = UserData.GetBestScore().ToString();
		txtScore.text = score.ToString ();

		drawBombLevel ();
		bombButton.GetComponent<AniSprites> ().enabled = false;
		bombButton.SetActive (false);
	}

	public void Show ()
	{
		init ();

		gameObject.SetActive (true);
		BuildBlocks ();

		// Fills all 36 cells before the panel scales in.
		for (int y = 0; y < 6; y++) {
			int type = Random.Range(0, 2);
			for (int x = 0; x < 6; x++) {
				puzzle_create_chip (y, x);
			}
		}

		// Holds the timer until the 0.3 second scale-in finishes.
		ratio = 0f;
		gameObject.transform.localScale = Vector3.zero;
		GoKitTweenExtensions.scaleTo (gameObject.transform, 0.3f, Vector3.one, false ).setOnCompleteHandler(x => {
			ratio = 1f;
		});

		// Saved so OnResultClose can restore it.
		prevName = Sound.Instance.GetBGM ();
		Sound.Instance.playBGM (SoundName.new_pygmies_minigame);
	}

	public void ShowWithEXP ( DelegateParamInt nextCB )
	{
		// Entry costs 8 experience points; with fewer, nextCB(1) runs and the game does not open.
		int k = SecurityIII.GetInt ( UserData.exps );
		if ( k < 8 ) {
			nextCB(1);
			Global.Instance.CallToast (UserData.GetString (3));
			return;
		}

		Show ();
		// Assigned after Show because init clears conditionCB.
		conditionCB = nextCB;
		UserData.exps = SecurityIII.AddEncInt (UserData.exps, -8);
		UserData.SaveEXPS ();
		Sound.Instance.play (SoundName.SOUND_ITEMoptain);
	}

	public void ShowWithACon ( DelegateParamInt nextCB )
	{
		// Same gate as ShowWithEXP, costing one dotory instead.
		int k = SecurityIII.GetInt ( UserData.dotory );
		if ( k < 1 ) {
			nextCB(1);
			Global.Instance.CallToast (UserData.GetString (2));
			return;
		}

		Show ();
		conditionCB = nextCB;
		UserData.dotory = SecurityIII.AddEncInt (UserData.dotory, -1);
		UserData.SaveDotory ();
		Sound.Instance.play (SoundName.SOUND_ITEMoptain);
	}

	/// <summary>
	/// Four-way recursive flood fill. A chip of another type is still marked visited so it is not
	/// tested again; matching chips leave the grid at once and join break_blockList, so recursion
	/// depth stays within 36.
	/// </summary>
	void puzzle_chip_break ( int ax, int ay, int type)
	{
		int i = 0;
		int sx = ax;
		int sy = ay;

		GameObject go = chipArray [sy, sx];
		if (go == null) {
			return;
		}
		Chip chip = go.GetComponent<Chip> ();

		for (i = 0; i < check_blockList.Count; i++) {
			if ( check_blockList[i] == chip.gameObject ) {
				break;
			}
		}

		if ( i < check_blockList.Count )
			return;

		check_blockList.Add ( chip.gameObject );
		if ( chip.m_type != type )
			return;

		chipArray [ay, ax] = null;
		break_blockList.Add (chip.gameObject);

		sx = ax;
		sy = ay - 1;
		if ( sy >= 0 ) 
			puzzle_chip_break ( sx, sy, type );

		sx = ax - 1;
		sy = ay;
		if ( sx >= 0 ) 
			puzzle_chip_break ( sx, sy, type );

		sx = ax;
		sy = ay + 1;
		if ( sy < 6 ) 
			puzzle_chip_break ( sx, sy, type );

		sx = ax + 1;
		sy = ay;
		if ( sx < 6 ) 
			puzzle_chip_break ( sx, sy, type );
	}

	void puzzle_chip_break_start (int sx, int sy, Chip chip) {
		check_blockList.Clear ();
		break_blockList.Clear ();

		// Marking the tapped chip visited first keeps the fill from counting it; the fill starts
		// from its four neighbours.
		check_blockList.Add ( chip.gameObject );
		int x = chip.x;
		int y = chip.y - 1;
		if ( y >= 0 ) 
			puzzle_chip_break ( x, y, chip.m_type );

		x = chip.x - 1;
		y = chip.y;
		if ( x >= 0 ) 
			puzzle_chip_break ( x, y, chip.m_type );

		x = chip.x;
		y = chip.y + 1;
		if ( y < 6 ) 
			puzzle_chip_break ( x, y, chip.m_type );

		x = chip.x + 1;
		y = chip.y;
		if ( x < 6 ) 
			puzzle_chip_break ( x, y, chip.m_type );

		// The tapped chip joins only if a neighbour matched, so a group needs two chips and a lone
		// tap changes nothing.
		if ( break_blockList.Count > 0 )
		{
			break_blockList.Add (chip.gameObject);
			Sound.Instance.play (SoundName.SOUND_ITEMoptain);

			// Each successful tap adds 0.75 seconds, capped at 30.
			playtime += 0.75f;
			if (playtime >= PLAYSECOND) {
				playtime = PLAYSECOND;
			}

			x = chip.x;
			y = chip.y;
			chipArray [y, x] = null;
			state = EPUZZLE.STATE_BREAK;
			aniframe = 0f;
			aniframe_max = 0.3f;

			int sub;
			// Example: chip_break 7 plus a 5-chip group gives 12, so one bomb is added, 2 chips
			// carry over and the gauge shows 0.2. Reaching three bombs clamps the count, drops the
			// carry and fills the gauge; while three are held no charge builds.
			if ( bomb_count < BOMB_MAX ) {
				chip_break += break_blockList.Count;
				sub = chip_break / BOMB_CHIPS;
				if (sub > 0) {
					bomb_count = bomb_count + sub;
					chip_break = chip_break - (sub * BOMB_CHIPS);
					if (bomb_count >= BOMB_MAX) {
						bomb_count = BOMB_MAX;
						chip_break = 0;
						bombGage.fillAmount = 1f;
					}
					bombButton.SetActive ( true );
					drawBombLevel ();
				}
				if ( bomb_count < BOMB_MAX ) {
					sub = chip_break % BOMB_CHIPS;
					bombGage.fillAmount = sub / (float)BOMB_CHIPS;
				}
			}
		}
	}

	/// <summary>
	/// Needs bombLevel to hold at least BOMB_MAX entries.
	/// </summary>
	void drawBombLevel () {
		for (int i = 0; i < BOMB_MAX; i++) {
			bombLevel [i].SetActive (false);
		}
		for (int i = 0; i < bomb_count; i++) {
			bombLevel [i].SetActive (true);
		}
	}

	/// <summary>
	/// Scans lines chipArray[*, i] from i = 5 down to 0 and returns how many were removed. After
	/// removing a line, i is not decremented, so the same index is checked again once the lower
	/// lines have shifted into it.
	/// </summary>
	int puzzle_chip_state_right () {
		int ret_code = 0;
		int i;
		int ncount = 0;
		int new_row_create = 0;

		for (i = 5; i >= 0; ) {
			int rrcnt = 0;
			for (int k = 0; k < 6; k++) {
				GameObject go = chipArray[k, i];
				if (go == null) {
					continue;
				}
				rrcnt++;
			}
			if (rrcnt == 0) {
				// break row remove
				ret_code++;
				break_line++;
				// Level rises when break_line reaches its target and stays at LEVEL_MAX - 1 at
				// most, which also caps chip types at six.
				if (break_line >= break_line_max) {
					level++;
					if (level >= LEVEL_MAX)
						level = LEVEL_MAX - 1;
					break_line = 0;
					break_line_max = g_nGamePuzzleLevel[level];
				}

				// row remove line up
				int yy;
				// Every line below i moves one step higher and is reparented to its new anchor;
				// off accumulates the steps each chip moved, used for the slide below.
				for (yy = i; yy >= 1; yy--) {
					for (int x = 0; x < 6; x++) {
						GameObject go = chipArray[x, yy - 1];
						chipArray[x, yy] = go;
						if (go == null) {
							continue;
						}
						chipArray[x, yy - 1] = null;

						go.transform.SetParent ( blocksArray[x, yy].transform );
						Chip chip = go.GetComponent<Chip>();
						chip.off += yy - chip.x;
						chip.x = yy;
						chip.y = x;
					}
				}

				// new row create
				int type = Random.Range(0, CHIP_TYPE);

				for (int k = 0; k < 6; k++) {
					// New line at index 0; puzzle_create_chip's first argument becomes the second
					// array index.
					puzzle_create_chip (0, k);
				}

				new_row_create++;
			} else {
				i--;
			}
		}

		Debug.Log ("New Row : " + new_row_create);
		// No line removed means nothing moved, so no animation runs.
		if (new_row_create == 0) {
			return ret_code;
		}

		// chip move
		for (i = 0; i < 6; i++) {
			for (int k = 0; k < 6; k++) {
				GameObject go = chipArray[k, i];
				if (go == null) {
					continue;
				}
				Chip chip = go.GetComponent<Chip> ();
				// New chips start one icon width left; shifted chips start off * iconWidth left,
				// e.g. off 2 starts 86 units left and slides in over 0.2 seconds. off is reset so
				// the next removal counts from zero.
				if ( chip.off != 0 || i == 0 ) {
					if ( i == 0 )
						chip.off = 1;
					go.transform.localPosition = Vector3.left * chip.off * iconWidth;
					GoKitTweenExtensions.localPositionTo(go.transform, 0.1f * chip.off, Vector3.zero, false);
					chip.off = 0;
				}
			}
		}

		return ret_code;
	}

	/// <summary>
	/// Pooled effect at anchor blocksArray[y, x]; normal taps pass type 0, bombs type 1.
	/// </summary>
	GameObject puzzle_create_pang_effect( int x, int y, int type = 0 )
	{
		GameObject go = Global.Instance.PoolEffectGet ();
		go.transform.SetParent ( blocksArray[y, x].transform );
		go.transform.localScale = Vector3.one;
		go.GetComponent<Effect> ().Show (type);
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	/// <summary>
	/// type is bomb_count - 1: 0 removes the tapped chip, 1 the line chipArray[sy, *], 2 that line,
	/// the line chipArray[*, sx] and every remaining chip of the tapped chip's type. The local
	/// score counts chips and only drives the time bonus.
	/// </summary>
	void break_by_bomb ( int type, int sx, int sy ) {
		int x, y;
		GameObject go = null;
		int tp = 0;
		int score = 0;

		if ( type == 0 ) {
			go = chipArray [sy, sx];
			chipArray [sy, sx] = null;
			break_blockList.Add (go);
			score++;
		} else if ( type == 1 ) {
			for (x = 0; x < 6; x++) {
				if (chipArray [sy, x] != null) {
					go = chipArray [sy, x];
					chipArray [sy, x] = null;
					break_blockList.Add (go);
					score++;
				}
			}
		} else {
			// tp is read before any clearing; -1 skips the type sweep.
			go = chipArray [sy, sx];
			if (go == null) {
				tp = -1;
			} else {
				tp = go.GetComponent<Chip>().m_type;
			}
			for (x = 0; x < 6; x++) {
				if (chipArray [sy, x] != null) {
					go = chipArray [sy, x];
					chipArray [sy, x] = null;
					break_blockList.Add (go);
					score++;
				}
			}
			for (y = 0; y < 6; y++) {
				if (chipArray [y, sx] != null) {
					go = chipArray [y, sx];
					chipArray [y, sx] = null;
					break_blockList.Add (go);
					score++;
				}
			}
			for (y = 0; y < 6; y++) {
				for (x = 0; x < 6; x++) {
					if (chipArray [y, x] == null) {
						continue;
					}
					if (tp >= 0) {
						go = chipArray[y, x];
						if (go.GetComponent<Chip> ().m_type == tp) {
							go = chipArray [y, x];
							chipArray [y, x] = null;
							break_blockList.Add (go);
							score++;
						}
					}
				}
			}
		}
		g_nGamePuzzleBombed = 1;
		// Example: 15 chips removed add 7.5 seconds, still capped at 30.
		playtime += NODE_TIME * score;
		if (playtime >= PLAYSECOND) {
			playtime = PLAYSECOND;
		}
	}

	IEnumerator puzzle_chip_bomb ( Chip chip )
	{
		Chip select_chip;
		GameObject block;
		int i;

		check_blockList.Clear ();
		break_blockList.Clear ();
		bSyncKeyClick = true;

		// All held bombs fire at once and the charge resets; the rest follows the same remove,
		// score and pack flow as puzzle_chip_state_down, with effect type 1.
		if ( bomb_count > 0 ) {
			break_by_bomb (bomb_count - 1, chip.x, chip.y);

			bomb_count = 0;
			drawBombLevel ();
			bombGage.fillAmount = 0f;
			returnBombButtonNormal ();
		}

		if ( break_blockList.Count > 0 )
		{
			Sound.Instance.play (SoundName.SOUND_ITEMoptain);
			for ( i = 0; i < break_blockList.Count; i++ ) {
				block = break_blockList[i];
				select_chip = block.GetComponent<Chip> ();
				score += g_nGamePuzzleScores [select_chip.m_type];
				select_chip.OnSelected ();
			}
			txtScore.text = score.ToString ();

			// The pause lets OnSelected show before chips are removed.
			yield return new WaitForSeconds (0.2f);

			for ( i = 0; i < break_blockList.Count; i++ ) {
				block = break_blockList[i];
				if (block != null) {
					select_chip = block.GetComponent<Chip> ();
					puzzle_create_pang_effect (select_chip.x, select_chip.y, 1);
				}
			}

			// chip close
			for ( i = 0; i < break_blockList.Count; i++ ) {
				block = break_blockList[i];
				select_chip = block.GetComponent<Chip> ();
				select_chip.Close ();
			}

			int down_count = 0;
			// Packing moves each chip to the lowest empty index before it in its column; scanning
			// y upward keeps order, e.g. [empty, A, empty, B] becomes [A, B, empty, empty].
			for (int x = 0; x < 6; x++) {
				for (int y = 0; y < 6; y++) {
					GameObject go = chipArray [y, x];
					if (go == null) {
						continue;
					}
					for (int top = 0; top < y; top++) {
						if (chipArray [top, x] == null) {
							chipArray [y, x] = null;
							chipArray [top, x] = go;
							go.transform.SetParent (blocksArray[top, x].transform);
							GoKitTweenExtensions.localPositionTo (go.transform, 0.1f, Vector3.zero, false);

							select_chip = go.GetComponent<Chip> ();
							select_chip.x = x;
							select_chip.y = top;

							down_count++;
							break;
						}
					}
				}
			}

			if ( down_count > 0 )  {
				yield return new WaitForSeconds (0.2f);
			}

			// Runs after packing so a line counts as empty only once chips have settled.
			puzzle_chip_state_right ();

			// Unblocks taps; the else branch does the same when nothing was removed.
			bSyncKeyClick = false;
		} else {
			bSyncKeyClick = false;
		}
	}

	IEnumerator puzzle_chip_state_down ( Chip chip )
	{
		int i;

		// Normal tap: set before the flood fill so no other tap starts until removal, packing and
		// line removal finish.
		bSyncKeyClick = true;

		puzzle_chip_break_start (chip.x, chip.y, chip);
		if ( break_blockList.Count > 0 )
		{
			for ( i = 0; i < break_blockList.Count; i++ ) {
				GameObject block = break_blockList[i];
				Chip select_chip = block.GetComponent<Chip> ();
				score += g_nGamePuzzleScores [select_chip.m_type];
				select_chip.OnSelected ();
			}
			txtScore.text = score.ToString ();

			yield return new WaitForSeconds (0.2f);

			for ( i = 0; i < break_blockList.Count; i++ ) {
				GameObject block = break_blockList[i];
				if (block != null) {
					Chip select_chip = block.GetComponent<Chip> ();
					puzzle_create_pang_effect (select_chip.x, select_chip.y, 0);
				}
			}

			// chip close
			for ( i = 0; i < break_blockList.Count; i++ ) {
				GameObject block = break_blockList[i];
				Chip	select_chip = block.GetComponent<Chip> ();
				select_chip.Close ();
			}

			int down_count = 0;
			for (int x = 0; x < 6; x++) {
				for (int y = 0; y < 6; y++) {
					GameObject go = chipArray [y, x];
					if (go == null) {
						continue;
					}
					for (int top = 0; top < y; top++) {
						if (chipArray [top, x] == null) {
							chipArray [y, x] = null;
							chipArray [top, x] = go;
							go.transform.SetParent (blocksArray[top, x].transform);
							GoKitTweenExtensions.localPositionTo (go.transform, 0.1f, Vector3.zero, false);

							Chip select_chip = go.GetComponent<Chip> ();
							select_chip.x = x;
							select_chip.y = top;

							down_count++;
							break;
						}
					}
				}
			}

			if ( down_count > 0 )  {
				yield return new WaitForSeconds (0.2f);
			}

			puzzle_chip_state_right ();

			bSyncKeyClick = false;
		} else {
			bSyncKeyClick = false;
		}
	}

	void OnChipPressed ( GameObject go )
	{
		// Taps during a running coroutine are dropped; an armed bomb is disarmed and spent on this
		// chip.
		if ( gameObject == null ) {
			return;
		}
		Chip chip = go.GetComponent<Chip>();
		if ( bSyncKeyClick == true ) {
			Debug.Log ("OnChipPressed : false");
			return;
		}

		if (bBombPressed == true) {
			bBombPressed = false;
			StartCoroutine (puzzle_chip_bomb (chip));
		} else {
			Sound.Instance.play (SoundName.sound_puzzle_bomber);
			StartCoroutine (puzzle_chip_state_down (chip));
		}
	}

	public void BuildBlocks ()
	{
		// DestroyImmediate removes old anchors at once, before 36 new ones are made. Positions:
		// x=0 at 20 - 3*43 = -109, x=5 at 106; y=0 at -84, y=5 at 116.
		if (blocksRoot.transform.childCount > 0) {
			for (int i = blocksRoot.transform.childCount - 1; i >= 0; i--) {
				GameObject go = blocksRoot.transform.GetChild (i).gameObject;
				DestroyImmediate (go);
			}
		}

		for (int y = 0; y < 6; y++) {
			for (int x = 0; x < 6; x++) {
				GameObject go = new GameObject ();
				go.name = "" + x + "x" + y;
				go.transform.SetParent (blocksRoot.transform);
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = new Vector3 (20f + (x - 3) * iconWidth, 36f + (y - 3) * iconHeight, 0f);
				blocksArray [y, x] = go;
			}
		}
	}

	void returnBombButtonNormal () {
		bombButton.GetComponent<AniSprites> ().enabled = false;
		bBombPressed = false;
		// Sends the bomb button a pointer-up event built from the pointer data StandardInputEx
		// returns for -1; the button stays visible only while bombs remain.
		PointerEventData lastPointSave = EventSystem.current.gameObject.GetComponent<StandardInputEx>().GetLastPointerEventDataEx(-1);
		ExecuteEvents.Execute( bombButton, lastPointSave, ExecuteEvents.pointerUpHandler);
		if (bomb_count == 0) {
			bombButton.SetActive (false);
		} else {
			bombButton.SetActive (true);
		}
	}

	public void OnClickBomb ()
	{
		// The button toggles: pressing while armed disarms, with no bombs it does nothing,
		// otherwise it arms and starts the button animation.
		if (bBombPressed == true) {
			returnBombButtonNormal ();
			return;
		}

		if (bomb_count == 0) {
			return;
		}
		bBombPressed = true;
		bombButton.GetComponent<AniSprites> ().enabled = true;
		Sound.Instance.play (SoundName.SOUND_profilePlus);
	}
}
