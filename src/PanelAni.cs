/*
 * Plays the item pickup and eating scenes for the main character. Update alternates evtImage
 * between two sprites twice a second and drains the eat gauge. Show stops play and plays a
 * surprise animation, then MoveStart flies the item to the character while the background shifts
 * 200 units and back; MoveEnd then resumes play. ShowEat moves the food in, EatStart fills the
 * gauge, and when it empties the previous animation returns and EXP then FP texts rise before the
 * panel hides.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class PanelAni : MonoBehaviour {

	public Image		evtImage;
	public Image		eatGage;
	public Text			txtExp;
	public Text			txtFp;
	
	private EANIMATION	prevAni;
	private Vector3 	moveAmount = Vector3.zero;
	private Sprite[]	sprites = new Sprite[2];
	private Vector3		targetPos;
	private float		etime;

	// Eating Action
	private bool		bEatGate = false;


	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

		// Doubling the time makes the sprite index flip every 0.5 s. For example, etime 1.3 gives
		// secnd 1.
		etime += Time.deltaTime * 2f;
		int secnd = (int)etime;
		secnd %= 2;

		evtImage.sprite = sprites[ secnd ];

		if( bEatGate ) {
			// Draining 0.25 per second empties a full gauge in 4 seconds.
			eatGage.fillAmount -= Time.deltaTime * 0.25f;
			if( eatGage.fillAmount <= 0f ) {
				bEatGate = false;
				eatGage.fillAmount = 0f;
				eatGage.transform.parent.gameObject.SetActive( false );

				PanelBg.Instance.mainChar.GetComponent<Char>().SetAnimation( 1.0f, prevAni );

				// EXP FP text animation
				AnimationFoodSpecStart();
			}
		}
	}

	void AnimationFoodSpecStart() {
		txtExp.gameObject.SetActive( true );
		// Chains the texts: EXP rises 300 units over 1 s, then FP does the same, and FoodSpecEnd
		// hides the panel.
		txtExp.transform.localPositionTo( 1.0f, txtExp.transform.localPosition + Vector3.up * 300f ).setOnCompleteHandler( x => FoodSpec2() );
	}

	void FoodSpec2() {
		txtExp.gameObject.SetActive( false );

		txtFp.gameObject.SetActive( true );
		txtFp.transform.localPositionTo( 1.0f, txtFp.transform.localPosition + Vector3.up * 300f ).setOnCompleteHandler( x => FoodSpecEnd() );
	}

	void FoodSpecEnd() {
		txtFp.gameObject.SetActive( false );

		this.gameObject.SetActive( false );
	}

	void MoveStart() {
		// The target point sits 2 units below the character.
		targetPos = PanelBg.Instance.mainChar.transform.position - Vector3.up * 2f;
		evtImage.gameObject.SetActive( true );
		PanelBg.Instance.mainChar.GetComponent<Char>().SetAnimation( 1.0f, EANIMATION.EANI_STAND );

		Vector3 bgpos = PanelBg.Instance.bgGo.transform.localPosition;
		// The background shift is to the left when the character faces Right or Up, and to the
		// right otherwise.
		if( Global.Instance.MainCharDir == EDir.Right || Global.Instance.MainCharDir == EDir.Up ) {
			moveAmount = Vector3.left * 200f;
		}
		else {
			moveAmount = Vector3.right * 200f;
		}


		Debug.Log( "MoveStart : " + targetPos );
		// The item starts a tenth of moveAmount off target at zero scale, grows to twice its size
		// in 0.3 s and arrives after 1 s.
		evtImage.transform.position = targetPos - moveAmount / 10f;
		evtImage.transform.localScale = Vector3.zero;
		Debug.Log( "MoveStart : " + evtImage.transform.position  );
		evtImage.transform.positionTo( 1.0f, targetPos );
		evtImage.transform.scaleTo( 0.3f, Vector3.one * 2f );


		// 배경 이동 - 같은 위치로 돌아와야 함.
		PanelBg.Instance.MoveBG( 1.0f, bgpos + moveAmount, x => PanelBg.Instance.CloneGround( true ),
		                         x => returnBack() );
	}

	void returnBack() {
		// Reads the background position after the first move and subtracts the same moveAmount, so
		// the background ends where it began.
		Vector3 bgpos = PanelBg.Instance.bgGo.transform.localPosition;

		PanelBg.Instance.MoveBG( 0.5f, bgpos - moveAmount, null, x => MoveEnd() );
	}

	void MoveEnd() {
		Sound.Instance.play( SoundName.SOUND_ITEMoptain );

		evtImage.gameObject.SetActive( false );

		PanelBg.Instance.CloneGround( false );

		// The panel is hidden before play resumes and the saved animation is restored.
		this.gameObject.SetActive( false );

		PanelPlay.Instance.Resume( true );

		PanelBg.Instance.mainChar.GetComponent<Char>().SetAnimation( 1.0f, prevAni );
	}

	/**
	 * 맵 이벤트로 획득할 때 보이는 아이템
	 */
	public void Show( EMapEvent mapEvent, int eventIdx ) {
		txtExp.gameObject.SetActive( false );
		txtFp.gameObject.SetActive( false );

		bEatGate = false;

		evtImage.gameObject.SetActive( false );

		PanelPlay.Instance.Stop();
		this.gameObject.SetActive( true );

		// Saved before the surprise or eat animation replaces it. It is restored when the scene
		// ends.
		prevAni = Global.Instance.charBehavier;
		PanelBg.Instance.mainChar.GetComponent<Char>().SetAnimation( 2.0f, EANIMATION.EANI_SURPRISE, MoveStart );

		/// image setting
		string imgpath = string.Empty;
		// Food, item and medal use one sprite twice, so Update shows no flicker. Jewelry
		// alternates two different images.
		if( mapEvent == EMapEvent.FOOD ) {
			SOFood food = UserData.FoodDic[eventIdx];
			imgpath = "Imgs/items/food/" + food.image;

			Debug.Log( imgpath );
			sprites[0] = Global.Instance.GetSprite( imgpath );
			sprites[1] = Global.Instance.GetSprite( imgpath );

		} else if( mapEvent == EMapEvent.ITEM ) {
			SOItem item = UserData.ItemDic[eventIdx];
			imgpath = "Imgs/items/item/" + item.image;

			Debug.Log( imgpath );
			sprites[0] = Global.Instance.GetSprite( imgpath );
			sprites[1] = Global.Instance.GetSprite( imgpath );

		} else if( mapEvent == EMapEvent.MEDAL ) {
			SOMedal medal = UserData.MedalDic[eventIdx];
			imgpath = "Imgs/items/medal/" + medal.image;

			Debug.Log( imgpath );
			sprites[0] = Global.Instance.GetSprite( imgpath );
			sprites[1] = Global.Instance.GetSprite( imgpath );

		} else if( mapEvent == EMapEvent.JEWELRY ) {
			// EXP&FP 보석
			imgpath = "Imgs/ui/jewelry01";
			sprites[0] = Global.Instance.GetSprite( imgpath );
			imgpath = "Imgs/ui/jewelry02";
			sprites[1] = Global.Instance.GetSprite( imgpath );
		}

		// Any other event type keeps the sprites from the previous Show.
		evtImage.sprite = sprites[0];
	}

	public void ShowEat( int indexFood, Vector3 worldPos ) {
		bEatGate = false;
		eatGage.transform.parent.gameObject.SetActive( false );
		eatGage.fillAmount = 1.0f;

		this.gameObject.SetActive( true );

		// image setting
		string imgpath = string.Empty;
		SOFood food = UserData.FoodDic[indexFood];
		imgpath = "Imgs/items/food/" + food.image;

		Debug.Log( imgpath );
		sprites[0] = Global.Instance.GetSprite( imgpath );
		sprites[1] = Global.Instance.GetSprite( imgpath );

		evtImage.sprite = sprites[0];

		prevAni = Global.Instance.charBehavier;

		evtImage.transform.position = worldPos;
		targetPos = PanelBg.Instance.mainChar.transform.position - Vector3.up * 2f;
		evtImage.gameObject.SetActive( true );

		if( Global.Instance.MainCharDir == EDir.Right || Global.Instance.MainCharDir == EDir.Up ) {
			moveAmount = Vector3.left * 200f;
		}
		else {
			moveAmount = Vector3.right * 200f;
		}

		Debug.Log( "show eat : " + targetPos );
		// EatStart runs when this tween starts, so eating begins while the food is still moving.
		evtImage.transform.positionTo( 0.5f, targetPos - moveAmount / 10.0f )
			.setOnStartHandler( x => EatStart() );

		// Exp  +100.. anim
		txtExp.text = "+ " + food.exp + "EXP";
		txtFp.text = "+ " + food.fp + "FP";
		// Both texts start at the target point and stay hidden until the gauge empties.
		txtExp.transform.position = targetPos;
		txtFp.transform.position = targetPos;
		txtExp.gameObject.SetActive( false );
		txtFp.gameObject.SetActive( false );

	}

	void EatStart() {
		PanelBg.Instance.mainChar.GetComponent<Char>().SetAnimation( 2.0f, EANIMATION.EANI_EAT );
		eatGage.transform.parent.gameObject.SetActive( true );
		bEatGate = true;

		Sound.Instance.play( SoundName.SOUND_Eat );
	}
}
