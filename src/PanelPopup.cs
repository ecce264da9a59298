using UnityEngine;
using UnityEngine.UI;

public class PanelPopup : MonoBehaviour
{
	DelegateParamGo	returnCB;

	[SerializeField] GameObject bgGo;
	[SerializeField] Text messageText;

	void Start ()
	{
		
	}

	void Update ()
	{
		
	}

	/// <summary>
	/// The callback is held until the popup closes. It gets the popup's GameObject on Yes and null
	/// on No.
	/// </summary>
	public void Show ( string message, DelegateParamGo acb = null )
	{
		messageText.text = message;

		returnCB = acb;
		gameObject.SetActive (true);
		gameObject.transform.localPosition = Vector3.zero;

		// The background starts at zero scale and grows to 1.7 over 0.2 s. The exit tweens shrink
		// it back to zero.
		bgGo.transform.localScale = Vector3.zero;
		GoKitTweenExtensions.scaleTo (bgGo.transform, 0.2f, new Vector3 (1.7f, 1.7f, 1f), false ).setOnCompleteHandler(x => {
			DoneShow();
		});
	}

	void DoneShow ()
	{
	}

	void DoneExit ( GameObject go )
	{
		gameObject.SetActive (false);

		// The callback is cleared before its call, so a later close cannot fire it again and a
		// callback that shows the popup anew keeps its new callback.
		if (returnCB != null) {
			DelegateParamGo cb = returnCB;
			returnCB = null;
			cb (go);
		}
	}

	public void OnClickNo ()
	{
		GoKitTweenExtensions.scaleTo (bgGo.transform, 0.2f, Vector3.zero, false ).setOnCompleteHandler(x => {
			DoneExit(null);
		});
	}

	public void OnClickYes ()
	{
		GoKitTweenExtensions.scaleTo (bgGo.transform, 0.2f, Vector3.zero, false ).setOnCompleteHandler(x => {
			DoneExit(gameObject);
		});
	}
}
