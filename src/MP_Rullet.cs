/*
 * Runs a roulette popup that pays out exps. Show resets the state, lays out the images, slides the
 * top and bottom panels in, and then starts the spin. Update scrolls the images and wraps them
 * around. A click after more than ten wraps sets a deceleration. When the speed reaches zero, the
 * image nearest the centre wins and its index times the betting multiplier is added to exps. A
 * counter animation follows, then the panels slide out and the callback gets 0. OnClickBuy spends
 * dotory to pick a betting tier before the spin stops.
 */
using UnityEngine;
using UnityEngine.UI;

public class MP_RULLET : MonoBehaviour {

	[SerializeField]
	private Sprite[]		rulletSprites;
	[SerializeField]
	private Image[]			rulletImages;
	[SerializeField]
	private GameObject[]	buttons;
	[SerializeField]
	private GameObject 		top;
	[SerializeField]
	private GameObject 		bottom;
	[SerializeField]
	private GameObject 		ImageExp;
	[SerializeField]
	private Text			expText;
	private float			startx;
	private float			endx;
	private float			vel;
	private float			del;
	private int				betting;
	private int				spinCount;
	private DelegateParamInt	conditionCB;

	// Exp Animation
	private int				currentExp;
	private int				expsget;
	private bool			expAniStart;
	private float			exptm;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// The spin phase takes priority, so the exp counter can only run once vel has dropped to
		// zero.
		if( vel > 0f ) {
			for( int i = 0; i < rulletImages.Length; i++ ) {
				rulletImages[i].transform.localPosition += Vector3.right * vel * Time.deltaTime;

				if( rulletImages[i].transform.localPosition.x >= endx ) {
					spinCount++;
					// Keeps the overshoot when wrapping: with endx 300 and x 312, left is 12 and
					// the image reappears at startx + 12, so the spacing stays even.
					float left = rulletImages[i].transform.localPosition.x - endx;
					rulletImages[i].transform.localPosition = new Vector3( startx + left, 20f, 0f );

					Sound.Instance.play( SoundName.SOUND_Rullet );
				}
			}

		} else if( expAniStart ) {
			exptm -= Time.deltaTime;
			// Counts the display up by one every 0.1 s. Adding 0.1 rather than setting it carries
			// over any lag. Once expsget reaches 0, the panels slide out and RulletOver closes the
			// popup.
			if( exptm <= 0f ) {
				if( expsget > 0 ) {
					expsget--;
					currentExp++;
					expText.text = string.Empty + currentExp; 
					exptm += 0.1f;
				} else {
					expAniStart = false;
					top.transform.localPositionTo( 0.5f, Vector3.up * 200f )
						.setOnCompleteHandler( x => RulletOver() );
					bottom.transform.localPositionTo( 0.5f, Vector3.up * -500f );
				}
			}
		}

		// del stays 0 until OnClick sets it, so without that click the wheel spins indefinitely.
		if( del > 0f && vel > 0f ) {
			vel -= del * Time.deltaTime;

			float minDist = 0f;
			int minIdx = 0;
			if( vel <= 0f ) {
				// 끝
				// 중앙에 가까운 image 선택
				for( int i = 0; i < rulletImages.Length; i++ ) {
					// Distance to x = 0, the centre of the strip.
					float dist = Mathf.Abs( rulletImages[i].transform.localPosition.x );
					if( minDist == 0f ) {
						minDist = dist;
						minIdx = i;
					} else if( dist < minDist ) {
						minDist = dist;
						minIdx = i;
					}
				}

				// 나머지 것들은 끄기
				for( int i = 0; i < rulletImages.Length; i++ ) {
					rulletImages[ i ].gameObject.SetActive( false );
				}
				rulletImages[ minIdx ].gameObject.SetActive( true );
				rulletImages[ minIdx ].transform.localPosition = new Vector3( 0f, 20f, 0f );
				// 재화 획득 = 선택 index 값 * 배팅계수
				int exps = minIdx;
				if( betting == 1 ) exps *= 4;
				else if( betting == 2 ) exps *= 9;
				else if( betting == 3 ) exps *= 16;

				expsget = exps;
				drawbuttons( false );
				ImageExp.SetActive( true );
				ImageExp.transform.localPosition = new Vector3( -300f, -150f, 0f );
				ImageExp.transform.localPositionTo( 0.4f, new Vector3( 0f, -150f, 0f ) )
					.setOnCompleteHandler( x => exp_aniStart() );

				// The reward is saved at once. currentExp and expsget only drive the on-screen
				// counter.
				UserData.exps = SecurityIII.AddEncInt( UserData.exps, exps );
				UserData.SaveEXPS();
			}
		}
	}

	void exp_aniStart() {
		expAniStart = true;
		exptm = 0.1f;
	}

	void RulletOver() {
		// 창 닫고 이벤트 처리
		this.gameObject.SetActive( false );

		this.conditionCB( 0 );
	}

	void repos() {
		// image 갯수로부터 startx, endx 갱신

		int half = rulletImages.Length / 2;
		// For five images, half is 2, so startx is -200, the images sit at -200 to 200, and endx
		// is 300, one slot past the last image.
		startx = half * -100f;
		for( int i = 0; i < rulletImages.Length; i++ ) {
			rulletImages[i].gameObject.SetActive( true );
			rulletImages[ i ].transform.localPosition = new Vector3( startx + 100f * i, 20f, 0f );
		}
		endx = startx + 100f * rulletImages.Length;

		Debug.Log( "repos : " + startx + "," + endx );
	}

	void drawbuttons( bool active ) {
		buttons[ 0 ].SetActive( active );
		buttons[ 1 ].SetActive( active );
		buttons[ 2 ].SetActive( active );
	}

	/// <summary>
	/// Resets the betting and spin state for a new round. The spin itself starts only after the top
	/// panel's one-second slide completes.
	/// </summary>
	public void Show( DelegateParamInt nextCB ) {
		betting = 0;
		conditionCB = nextCB;

		this.gameObject.SetActive( true );
		repos();
		vel = 0f;
		del = 0f;

		drawbuttons( true );

		spinCount = 0;
		ImageExp.SetActive( false );

		currentExp = SecurityIII.GetInt( UserData.exps );
		expText.text = string.Empty + currentExp;

		top.transform.localPosition = Vector3.up * 200f;
		bottom.transform.localPosition = Vector3.up * -500f;

		top.transform.localPositionTo( 1f, Vector3.zero )
			.setOnCompleteHandler( x => startRullet() );
		bottom.transform.localPositionTo( 1f, Vector3.up * -300f );

	}

	void startRullet() {
		// Integer Random.Range returns an int from 2000 up to but not including 3000.
		vel = Random.Range( 2000, 3000 );
	}

	/// <summary>
	/// Index 0 costs 2 dotory, index 1 costs 5, and any other index costs 10. If the balance is
	/// short, a toast is shown and the buttons stay up.
	/// </summary>
	public void OnClickBuy( int index ) {
		int needDotory = 0;
		if( index == 0 ) needDotory = 2;
		else if( index == 1 ) needDotory = 5;
		else needDotory = 10;

		int dot = SecurityIII.GetInt( UserData.dotory );

		if( dot < needDotory ) {
			// 부족!
			Global.Instance.CallToast( UserData.GetString(2) );

			return;
		}

		UserData.dotory = SecurityIII.AddEncInt( UserData.dotory, -needDotory );
		UserData.SaveDotory();

		drawbuttons( false );

		// Only affects the payout if it is set before the wheel stops.
		betting = index + 1; // 1 2 3

		Sound.Instance.play( SoundName.SOUND_ITEMoptain );
	}

	public void OnClick() {
		// spinCount rises once per image wrap, so more images reach the threshold sooner.
		if( spinCount > 10 ) {
			// 변속
			del = Random.Range( 2000, 4000 );
		}
	}
}
