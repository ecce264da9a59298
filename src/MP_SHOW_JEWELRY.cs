/*
 * Shows the player's jewelry slots, lit up to UserData.jewelry, and offers a fill button while
 * below MAX_JEWELRY. Filling costs EConstDotory.JewelryFull dotory, sets the count to the maximum
 * and redraws. Clicking the panel hides it and passes 0 to the stored callback.
 */
using UnityEngine;

public class MP_SHOW_JEWELRY : MonoBehaviour {

	[SerializeField]
	private GameObject[]	jewelries;
	[SerializeField]
	private GameObject		buttonFull;

	private DelegateParamInt conditionCB;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void drawJewelry() {
		for( int i = 0; i < (int)EVal.MAX_JEWELRY; i++ ) {
			// Lights exactly the first UserData.jewelry slots, for example slots 0 to 2 when
			// jewelry is 3.
			if( UserData.jewelry > i ) jewelries[i].SetActive( true );
			else jewelries[i].SetActive( false );
		}
	}

	public void Show( DelegateParamInt nextCB ) {
		Debug.Log( "MP_SHOW_JEWELRY : Show");
		conditionCB = nextCB;

		this.gameObject.SetActive( true );

		drawJewelry();

		if( UserData.jewelry < (int)EVal.MAX_JEWELRY ) buttonFull.SetActive( true );
		else buttonFull.SetActive( false );
		
		// The panel's own Button is re-enabled on every Show, which lets OnClick close it.
		this.gameObject.GetComponent<UnityEngine.UI.Button>().enabled = true;
	}

	public void OnClickFull() {

		int dot = SecurityIII.GetInt( UserData.dotory );

		// An insufficient balance only shows a toast. Nothing is spent or changed.
		if( dot < (int)EConstDotory.JewelryFull ) {
			Global.Instance.CallToast( UserData.GetString(2) );
			return;
		} else {
			UserData.dotory = SecurityIII.AddEncInt( UserData.dotory, -(int)EConstDotory.JewelryFull );
			UserData.SaveDotory();
		}

		UserData.jewelry = (int)EVal.MAX_JEWELRY;
		UserData.SaveJewelry();

		drawJewelry();

		if( UserData.jewelry < (int)EVal.MAX_JEWELRY ) buttonFull.SetActive( true );
		else buttonFull.SetActive( false );
		
		Sound.Instance.play( SoundName.SOUND_ITEMoptain );
	}

	public void OnClick() {
		Debug.Log( "MP_SHOW_JEWELRY : OnClick");
		// Close
		this.gameObject.SetActive( false );

		conditionCB( 0 );
	}
}
