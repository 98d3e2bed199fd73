using UnityEngine;

public class TouchTrail : MonoBehaviour {
 
    public Camera trailCamera;      // our GUI camera so we can project the touch with ScreenToWorldPoint against it
    public TrailRenderer[] trailFX;
    public int numTouches = 2;      // how many touches we're interested in (default: game swap = 2)
	private bool fxEnabled = true;
 
    void Start() {  
    }
 
    void Update () {
		if (fxEnabled) {
        	//updates the Particle Systems
        	ParticleTransition();
		}
    }

	public bool FxEnabled {
		get { return fxEnabled; }
		set { fxEnabled = value; }
	}

	void ParticleTransition() {
		Vector2 touchPosition = Vector2.zero;
        bool okToShow = false;
    
        if(Application.isEditor) {
            okToShow = true;
            // special case: pretend that we have touches going on by simulating it
            for(int i=0;i<numTouches;i++) {
                // In the editor, every mouse button from 0 to numTouches-1 must be held. With 2,
                // that means the left and right buttons.
                okToShow &= Input.GetMouseButton(i);
            }
        } else {
            // device, simply require activity per touch
            okToShow = Input.touchCount == numTouches;
        }
    
		if (okToShow) {
			for (int i = 0; i < numTouches; i++) {
		    	//Repeat in situation we have two or more touches
				if (Input.touchCount > 0) { // if we have touches, use that to determine location for effects
					touchPosition = Input.touches[i].position;
				} else { // make the fx be next to each other at the same place instead, 100px away from each other
					// Without touches, the trails sit 100 pixels apart, rightward from the mouse.
					touchPosition = Input.mousePosition + Vector3.right * 100 * i;
				}
				Vector3 newPos = trailCamera.ScreenToWorldPoint(touchPosition); //Retrieve the position in the world based on touch position
				newPos.z = -100;
				// trailFX needs at least numTouches entries.
				trailFX[i].transform.position = newPos;
			}
		}
	}
}
