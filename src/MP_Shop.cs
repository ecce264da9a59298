/*
 * A shop panel with three tabs: exp, skin and car. Show fills the car prices from GoodDic entries
 * 3, 4 and 8, and the skin prices from 5, 6 and 7, then slides in from the left. Every purchase
 * checks and deducts dotory, saves it, and then closes through OnClickSlot, which reports 0 to the
 * stored callback. OnClickClose reports 1 instead. Exp purchases go through a confirmation popup
 * first, so the chosen index is kept in a field until the popup answers.
 */
using UnityEngine;
using UnityEngine.UI;

public class MP_SHOP : MonoBehaviour {

	// Value Settings
	DelegateParamInt	returncb;
	[SerializeField]
	private GameObject[]	shops;
	[SerializeField]
	private GameObject[]	skins;
	[SerializeField]
	private Text[]			txtPriceCar;
	[SerializeField]
	private Text[]			txtPriceSkin;

	int shopSelected;	// 0=exp, 1=skin, 2=car
	private int dotoryIndex;
	private int expIndex;

	// Use this for initialization
	void Start () {
		shopSelected = 0;
		foreach( GameObject go in shops ) {
			go.SetActive( false );
		}
		shops[ shopSelected ].SetActive( true );
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void Show( DelegateParamInt retCB ) {
		returncb = retCB;
		// 가격 표시
		SOGood sog;
		// Label i maps to catalog keys 3, 4 and 8 here, matching the keys OnCarClick uses for the
		// same index.
		for( int i=0; i<3; i++ ) {
			if( i == 0 ) sog = UserData.GoodDic[3];
			else if( i == 1 ) sog = UserData.GoodDic[4];
			else sog = UserData.GoodDic[8];

			txtPriceCar[i].text = sog.nPrice.ToString();
		}

		for( int i=0; i<3; i++ ) {
			if( i == 0 ) sog = UserData.GoodDic[5];
			else if( i == 1 ) sog = UserData.GoodDic[6];
			else sog = UserData.GoodDic[7];

			txtPriceSkin[i].text = sog.nPrice.ToString();
		}


		shopSelected = 0;
		this.gameObject.SetActive( true );
		this.gameObject.transform.localPosition = Vector3.left * 600f;
		this.gameObject.transform.localPositionTo( 0.3f, Vector3.zero );
	}

	void skinShopUpdate() {
		// Only turns owned-skin markers on. A marker already shown stays shown.
		if( UserData.userGoodDic.ContainsKey( 5 ) ) skins[ 0 ].SetActive( true );
		if( UserData.userGoodDic.ContainsKey( 6 ) ) skins[ 1 ].SetActive( true );
		if( UserData.userGoodDic.ContainsKey( 7 ) ) skins[ 2 ].SetActive( true );
	}

	//////////////////////////////////////////////////////////////////////////
	// Input Events
	public void OnShopClick( int index ) {
		Debug.Log( "OnShopClick : " + index );
		shopSelected = index; // 0=exp, 1=skin, 2=car
		
		foreach( GameObject go in shops ) {
			go.SetActive( false );
		}
		shops[shopSelected].SetActive( true );
			

		if( shopSelected == 1 ) skinShopUpdate();
	}

	public void OnEXPClick( int index ) {
		Debug.Log( "OnEXPClick : " + index );
		// Stored because the popup callback receives only the pressed button object, not the
		// index.
		expIndex = index;
		Global.Instance.CallPopup( UserData.GetString(1) , OnBuyEXP );
    }

	void OnBuyEXP( GameObject go ) {
		// dotory 구매
		int needdotory = 0;
		int exps = 0;

		// Okay 버튼일때만 진행
		if( go == null ) return;

		// The price and exps table by index. An index outside 0 to 5 leaves both at 0.
		if( expIndex == 0 ) { 
			needdotory = 8; exps = 90; }
		else if( expIndex==1 ) { 
			needdotory = 20; exps = 250;  }
		else if( expIndex == 2 ) { 
			needdotory = 30; exps = 450; }
		else if( expIndex == 3 ) { 
			needdotory = 50; exps = 800;  }
		else if( expIndex == 4 ) { 
			needdotory = 100; exps = 2000;  }
		else if( expIndex == 5 ) { 
			needdotory = 200; exps = 5000;  }

		// 도토리 부족할 시
		if( SecurityIII.GetInt( UserData.dotory ) >= needdotory ) {
			// 구매
			UserData.dotory = SecurityIII.AddEncInt( UserData.dotory, needdotory*(-1) );
			UserData.SaveDotory();

			// Only a tenth of the listed amount is granted, for example 90 becomes 9 and 250
			// becomes 25. The toast shows the same reduced value.
			UserData.exps = SecurityIII.AddEncInt( UserData.exps, exps/10 );
			UserData.SaveEXPS();

			exps /= 10;

			Global.Instance.CallToast( "EXP  + " + exps );
			OnClickSlot( 0 );
			Sound.Instance.play( SoundName.SOUND_ITEMoptain );

		} else {
			Global.Instance.CallToast( UserData.GetString(2) );
		}	
	}

	public void OnCarClick( int index ) {
		SOGood sog = null;
		// The catalog nTime is multiplied by 3600, so a value of 1 adds 3600 to the stored time.
		float add_hour = 60f * 60f;

		if( index == 0 ) sog = UserData.GoodDic[3];
		else if( index == 1 ) sog = UserData.GoodDic[4];
		else sog = UserData.GoodDic[8];

		// 도토리
		int dot = SecurityIII.GetInt( UserData.dotory );

		// 도토리 부족할 시
		if( dot >= sog.nPrice ) {
			// 구매
			UserData.dotory = SecurityIII.AddEncInt( UserData.dotory, sog.nPrice*(-1) );
			UserData.SaveDotory();
			Sound.Instance.play( SoundName.SOUND_ITEMoptain );

		} else {
			Global.Instance.CallToast( UserData.GetString(2) );
			return;
		}

		// 기존 리스트에 있는지 체크
		// 있으면 +, 없으면 생성후 +
		if( UserData.userGoodDic.ContainsKey( sog.idx ) ) {
			SOGood newGood = UserData.userGoodDic[ sog.idx ];
			newGood.nTime += sog.nTime * add_hour;

			UserData.SaveUserGood( newGood );
		} else {
			SOGood newGood = ScriptableObject.CreateInstance<SOGood>();
			newGood.idx = sog.idx;
			newGood.image = sog.image;
			newGood.nPrice = sog.nPrice;
			newGood.nTime = sog.nTime * add_hour;
			newGood.onoff = sog.onoff;

			UserData.userGoodDic.Add( newGood.idx, newGood );
			UserData.SaveUserGood( newGood );
		}

		Global.Instance.CallToast( " + 1H" );
		OnClickSlot( 0 );
	}

	public void OnSkinClick( int index ) {
		SOGood sog = null;
		float add_hour = 60f * 60f;

		if( index == 0 ) sog = UserData.GoodDic[5];
		else if( index == 1 ) sog = UserData.GoodDic[6];
		else sog = UserData.GoodDic[7];

		// 기존누적
		if( UserData.userGoodDic.ContainsKey( sog.idx ) ) {
			return;
		}

		// 도토리
		int dot = SecurityIII.GetInt( UserData.dotory );

		// 도토리 부족할 시
		if( dot >= sog.nPrice ) {
			// 구매
			UserData.dotory = SecurityIII.AddEncInt( UserData.dotory, sog.nPrice*(-1) );
			UserData.SaveDotory();
			Sound.Instance.play( SoundName.SOUND_ITEMoptain );

		} else {
			Global.Instance.CallToast( UserData.GetString(2) );
			return;
		}

		SOGood newGood = ScriptableObject.CreateInstance<SOGood>();
		newGood.idx = sog.idx;
		newGood.image = sog.image;
		newGood.nPrice = sog.nPrice;
		newGood.nTime = sog.nTime * add_hour;
		newGood.onoff = sog.onoff;

		UserData.userGoodDic.Add( newGood.idx, newGood );
		UserData.SaveUserGood( newGood );

		skinShopUpdate();

		Global.Instance.CallToast( " + Good" );
		OnClickSlot( 0 );
	}

	public void OnClickSlot( int index ) {
		// 닫기
		this.gameObject.transform.localPositionTo( 0.3f, Vector3.left * 600f )
			.setOnCompleteHandler( x => {
				this.gameObject.SetActive(false);
				returncb(0);
			} );
    }

	public void OnClickClose() {
		// 닫기
		this.gameObject.transform.localPositionTo( 0.3f, Vector3.left * 600f )
			.setOnCompleteHandler( x => { this.gameObject.SetActive(false); returncb(1); } );
    }
}
