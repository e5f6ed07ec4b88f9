/*
 * Shows the scene object named "Image" only while GameDefines.canclickbutton is true, checking
 * every frame. Start clears the flag first.
 */
using UnityEngine;
using form;
using bririlin.unity.ui;
using main;

public class closeImg : MonoBehaviour {
	
	
	public GameObject qrImg;
	
	void Start () {
		qrImg = GameObject.Find("Image");	
		GameDefines.canclickbutton = false;
	}
	// Update is called once per frame
	void Update () {
		if (GameDefines.canclickbutton) {
			qrImg.SetActive(true);
		} else {
			qrImg.SetActive(false);
		}
	}
	

}
