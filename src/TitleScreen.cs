using UnityEngine;

public class TitleScreen : MonoBehaviour {
	private float countDown;

	// Use this for initialization
	void Start () {
		countDown = 4.0f;
	}
	
	// Update is called once per frame
	void Update () {
		countDown -= Time.deltaTime;
		
		// After about four seconds, the title camera and object are switched off.
		if (countDown < 0) {
			this.camera.enabled = false;
			this.gameObject.active = false;
		}
	}
}
