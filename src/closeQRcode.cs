/*
 * Handles the click that closes the QR code view by clearing the shared canclickbutton and
 * Main.QRCode flags. Unless GameDefines.nowScreen is 0, it also resets orientation, the game
 * offscreen and the screen rotation check, then redraws all forms. canclick sets the flag again,
 * which makes closeImg show its image.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using main;
using bririlin.unity.ui;
using form;

public class closeQRcode : MonoBehaviour, IPointerClickHandler {
	
	
	private IApplication app_;
	
	public void OnPointerClick (PointerEventData eventData) {

		GameDefines.canclickbutton = false;
		Main.QRCode = false;
		
		if(GameDefines.nowScreen != 0) {
	    	IApplication app_ = IApplication.GetCurrentApp();
			AppData appData_ = AppData.GetInstance();
			FormManager formManager_ = FormManager.GetInstance();
	    	bririlin.unity.ui.Canvas canvas = bririlin.unity.ui.Canvas.GetInstance();
	    	
			app_.SetOrientation(-1);
			appData_.frmGame_.ResetOffscreen();
			formManager_.DrawAllForms();
			if(canvas.GetSurfaceManager() != null) {
		    	canvas.GetSurfaceManager().CheckScreenRotation(true);
	    	}
		}
	}
	
	public void canclick() {
		GameDefines.canclickbutton = true;
	}
	// Update is called once per frame
	void Update () {
	
	}
}
