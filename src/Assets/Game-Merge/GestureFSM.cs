/*
 * Recognises tap, slash, squish and expand gestures from touch or mouse input with a small state
 * machine, and reports the result through GetGesture. Init builds the states and wires each
 * transition to one of the bool methods below. Update must then be called every frame: it
 * refreshes the shared touch fields (positions, per-frame movement, pinch distance, start point)
 * before the machine tests transitions against them. The entry hooks of the nested states write
 * back into the owner: they set the label text, capture start points and store the recognised
 * gesture. No transition leads out of a gesture state, so Reset is needed before another gesture
 * can be recognised.
 */
using UnityEngine;

public class GestureFSM
{
	public enum EGesture
	{
		EG_None,
		EG_Tap,
		EG_Slash,
		EG_Expand,
		EG_Squish,
		EG_5_Taps,
		EG_8_Taps,
		EG_10_Taps,
		EG_5_Slashes,
		EG_8_Slashes,
		EG_10_Slashes,
	}
	
	/// <summary>
	/// Per-frame movement threshold in screen pixels, compared against single-finger speed and
	/// against the change in pinch distance; OneFingerUp scales it by 1.8 into a 45-pixel total
	/// travel limit for taps.
	/// </summary>
	const float cMinVel = 25f;
	
	class InitState : FSMState<GestureFSM>
	{
		public override void DoBeforeEntering( GestureFSM g )
		{
			// Clears the previous result and arms a 1/30 second delay, counted down by
			// TimerWaitTransition before StartState.
			g.gesture = EGesture.EG_None;
			g.sleepWait = 1/30f;
		}
		
		public override void DoBeforeLeaving( GestureFSM g )
		{
			
		}
		
	}
	
	class StartState : FSMState<GestureFSM>
	{
		public override void DoBeforeEntering( GestureFSM g )
		{
			g.gestureText.text = "START";
			// Clearing this means OneFingerUp only reports a release for a press whose beginning
			// UpdateTouchVelocity sees after this point.
			g.singleTouchBegan = false;
		}
		
		public override void DoBeforeLeaving( GestureFSM g )
		{
			
		}
		
	}
	
	class TapOrSlashState : FSMState<GestureFSM>
	{
		public override void DoBeforeEntering( GestureFSM g )
		{
			g.gestureText.text = "TAPORSLASH";
			// Records where the single touch or held left button is now; UpdateTouchVelocity
			// measures crossedCenter and averagePoint against this point.
			if (Input.touchCount == 1)
				g.touchStartPoint = Input.touches[0].position;
			else if (Input.GetMouseButton(0))
				g.touchStartPoint = Input.mousePosition;
		}
		
		public override void DoBeforeLeaving( GestureFSM g )
		{
			
		}
		
	}
	
	class SquishOrExpandState : FSMState<GestureFSM>
	{
		public override void DoBeforeEntering( GestureFSM g )
		{
			g.gestureText.text = "SQUISHOREXPAND";
			// Midpoint of the two touches; when the mouse stands in for two fingers the previous
			// value is kept.
			if (Input.touchCount > 1)
				g.touchCenterPoint = (Input.touches[0].position + Input.touches[1].position) * 0.5f;
		}
		
		public override void DoBeforeLeaving( GestureFSM g )
		{
			
		}
		
	}
	
	class TapState : FSMState<GestureFSM>
	{
		public override void DoBeforeEntering( GestureFSM g )
		{
			g.gestureText.text = "TAP";
			// No transition leaves this state, so the result stays readable through GetGesture
			// until Reset.
			g.gesture = EGesture.EG_Tap;
			g.sleepWait = 2f;
		}
		
		public override void DoBeforeLeaving( GestureFSM g )
		{
			
		}
		
	}
	
	class SlashState : FSMState<GestureFSM>
	{
		public override void DoBeforeEntering( GestureFSM g )
		{
			g.gestureText.text = "SLASH";
			g.gesture = EGesture.EG_Slash;
			g.sleepWait = 2f;
		}
		
		public override void DoBeforeLeaving( GestureFSM g )
		{
			
		}
		
	}
	
	class SquishState : FSMState<GestureFSM>
	{
		public override void DoBeforeEntering( GestureFSM g )
		{
			g.gestureText.text = "SQUISH";
			g.gesture = EGesture.EG_Squish;
			g.sleepWait = 2f;
		}
		
		public override void DoBeforeLeaving( GestureFSM g )
		{
			
		}
		
	}
	
	class ExpandState : FSMState<GestureFSM>
	{
		public override void DoBeforeEntering( GestureFSM g )
		{
			g.gestureText.text = "EXPAND";
			g.gesture = EGesture.EG_Expand;
			g.sleepWait = 2f;
		}
		
		public override void DoBeforeLeaving( GestureFSM g )
		{
			
		}
		
	}
	
	FSMSystem<GestureFSM> fsm;
	float sleepWait;
	InitState initState;
	
	TextMesh gestureText;
	EGesture gesture;
	
	Vector2 touchStartPoint;
	Vector2 touchCenterPoint;
	
	float oldDist;
	float newDist;
	
	float twoPointVel;
	float onePointVel;
	
	Vector2 averagePoint;
	
	Vector2 onePointDir;
	Vector2 oldPos;
	Vector2 newPos;
	float distMoved = 0;
	
	bool singleTouchBegan = false;
	bool oldSingleTouchBegan = false;
	
	bool crossedCenter = false;
	
	void UpdateTouchVariables()
	{
		UpdateTouchVelocity();
		UpdatePinchDist();
	}
	
	/// <summary>
	/// On the frame a press begins, oldPos is set to the current point, so the first delta is zero
	/// and distMoved restarts. After that, onePointVel is the pixel distance moved since the
	/// previous frame, and distMoved accumulates it.
	/// </summary>
	void UpdateTouchVelocity()
	{
		if (Input.touchCount == 1) {
			newPos = Input.touches[0].position;
			if (Input.touches[0].phase == TouchPhase.Began) {
				oldPos = newPos;
				singleTouchBegan = true;
				distMoved = 0f;
			}
			onePointDir = newPos - oldPos;
			onePointVel = onePointDir.magnitude;
			distMoved += onePointVel;
			onePointDir.Normalize();
			
			float newPosXFromCenter = newPos.x - Screen.width * 0.5f;
			float touchStartPointXFromCenter = touchStartPoint.x - Screen.width * 0.5f;
			// A negative product of the signed x offsets means the start and current points lie on
			// opposite halves of the screen. For example, with a width of 1000, a start at x 300
			// (-200) and a current x of 700 (+200) give -40000, so crossedCenter is true.
			crossedCenter = newPosXFromCenter * touchStartPointXFromCenter < 0;
			
			oldPos = newPos;
			averagePoint = (newPos + touchStartPoint) * 0.5f;
		}
		else if (Input.GetMouseButton(0) && !Input.GetMouseButton(1))
		{
			// Mirrors the touch branch, with the left button held alone acting as one finger.
			newPos = Input.mousePosition;
			if (Input.GetMouseButtonDown(0)) {
				oldPos = newPos;
				singleTouchBegan = true;
				distMoved = 0f;
			}
			onePointDir = newPos - oldPos;
			onePointVel = onePointDir.magnitude;
			distMoved += onePointVel;
			onePointDir.Normalize();
			
			float newPosXFromCenter = newPos.x - Screen.width * 0.5f;
			float touchStartPointXFromCenter = touchStartPoint.x - Screen.width * 0.5f;
			crossedCenter = newPosXFromCenter * touchStartPointXFromCenter < 0;
			
			oldPos = newPos;
			averagePoint = (newPos + touchStartPoint) * 0.5f;
		}
		
	}
	
	void UpdatePinchDist()
	{
		if (Input.touchCount == 2)
		{
			Vector2 diff = Input.touches[0].position - Input.touches[1].position;
			// Resetting oldDist when either touch begins makes the first twoPointVel zero. After
			// that it is the per-frame change: a distance going from 200 to 230 pixels gives +30,
			// above cMinVel, which counts as expanding.
			if (Input.touches[0].phase == TouchPhase.Began || Input.touches[1].phase == TouchPhase.Began)
			{
				oldDist = diff.magnitude;
			}
			
			newDist = diff.magnitude;
			twoPointVel = newDist - oldDist;
			oldDist = newDist;
			
			averagePoint = (Input.touches[0].position + Input.touches[1].position) * 0.5f;
		}
	}
	
	public Vector3 GetAveragePos( Camera cam )
	{
		// The Vector2 is widened to a Vector3 with z 0, so the point is converted at zero depth
		// from the camera.
		return cam.ScreenToWorldPoint( averagePoint );
	}
	
	bool AlwaysTrans()
	{
		return true;
	}
	
	bool TimerWaitTransition()
	{
		// Counts sleepWait down by frame time and becomes true once it drops below zero.
		sleepWait -= Time.deltaTime;
		return sleepWait < 0f;
	}
	
	/// <summary>
	/// True unless exactly one touch is down or only the left mouse button is held; unlike
	/// OneFingerDown, it does no raycast.
	/// </summary>
	bool NotOneFingerDown()
	{
		if (Input.touchCount == 1)
		{
			return false;
		}
		if (Input.GetMouseButton(0) && !Input.GetMouseButton(1))
		{
			return false;
		}
		return true;
	}
	
	bool TouchCollision (Vector2 point)
	{
		bool symbolHit = false;
		// Hits on layer 16 are ignored. A hit on any other layer, within 1000 units, from any
		// enabled camera with depth 0 or tagged UI, counts.
		int layerMask = ~(1 << 16);
		
		foreach (Camera camera in Camera.allCameras)
		{
			if (camera != null)
			{
				if (camera.enabled)
				{
					if (camera.depth == 0f || camera.tag == "UI")
					{
						Ray ray = camera.ScreenPointToRay( point );
						RaycastHit[] hits = Physics.RaycastAll(ray, 1000f, layerMask);

						if (hits.Length >= 1)
						{
							symbolHit = true;
							break;
						}
					}
				}
			}
		}
		
		return symbolHit;
	}
	
	/// <summary>
	/// A press only leads to TapOrSlashState when it misses every collider TouchCollision finds.
	/// </summary>
	bool OneFingerDown()
	{
		if (Input.touchCount == 1)
		{
			return !TouchCollision( Input.touches[0].position );
		}
		else if (Input.GetMouseButton(0) && !Input.GetMouseButton(1))
		{
			return !TouchCollision( Input.mousePosition );
		}
		return false;
	}
	
	bool OneFingerUp()
	{
		if (Input.touchCount == 1)
		{
			// A finger release counts as a tap only if the total path distMoved stayed under 45
			// pixels (25 × 1.8); a mouse release has no distance check.
			if (Input.touches[0].phase == TouchPhase.Ended && singleTouchBegan)
				if (distMoved < cMinVel * 1.8f)
					return true;
		}
		else if (!Input.GetMouseButton(0) && !Input.GetMouseButton(1) && singleTouchBegan)
		{
			return true;
		}
		return false;
	}
	
	bool NotTwoFingerDown()
	{
		return !TwoFingerDown();
	}
	
	/// <summary>
	/// Both touches must miss colliders; holding the left and right mouse buttons together stands
	/// in for two fingers, without a raycast.
	/// </summary>
	bool TwoFingerDown()
	{
		if (Input.touchCount == 2)
		{
			bool symbolHit = TouchCollision( Input.touches[0].position );
			
			if (symbolHit)
			{
				return false;
			}
			
			return !TouchCollision( Input.touches[1].position );
		}
		else if (Input.GetMouseButton(0) && Input.GetMouseButton(1))
		{
			return true;
		}
		return false;
	}
	
	bool OneFingerVelGrowing()
	{
		// A slash needs more than 25 pixels of movement in one frame while the point is on the
		// other side of screen centre from where it started.
		return onePointVel > cMinVel && crossedCenter;
	}
	
	bool DistanceBetweenPointsGrowing()
	{
		return twoPointVel > cMinVel;
	}
	
	bool DistanceBetweenPointsShrinking()
	{
		return twoPointVel < -cMinVel;
	}

	public void Update()
	{
		// With a time scale of 0, neither the input fields nor the machine advance.
		if (Time.timeScale != 0f)
		{
			UpdateTouchVariables();
			
			// Input fields are refreshed first, so transitions see this frame's values.
			fsm.Update(this);
		}
	}
	
	public void Reset()
	{
		fsm.SetCurrentState( initState );
	}
	
	public EGesture GetGesture()
	{
		return gesture;
	}
	
	/// <summary>
	/// Must run before Update or Reset, which both use fsm. Only InitState, StartState and the two
	/// undecided states get transitions; the four result states get none.
	/// </summary>
	public void Init( TextMesh tm )
	{
		gestureText = tm;
		
		fsm = new FSMSystem<GestureFSM>();
		
		initState = new InitState();
		
		StartState startState = new StartState();
		TapOrSlashState tapSlashState = new TapOrSlashState();
		SquishOrExpandState squishExpandState = new SquishOrExpandState();
		TapState tapState = new TapState();
		SlashState slashState = new SlashState();
		SquishState squishState = new SquishState();
		ExpandState expandState = new ExpandState();

		fsm.AddState(initState);
		fsm.AddState(startState);
		fsm.AddState(tapSlashState);
		fsm.AddState(squishExpandState);
		fsm.AddState(tapState);
		fsm.AddState(slashState);
		fsm.AddState(squishState);
		fsm.AddState(expandState);
		
		initState.AddTransition( TimerWaitTransition, startState );
		startState.AddTransition( OneFingerDown, tapSlashState );
		startState.AddTransition( TwoFingerDown, squishExpandState );

		tapSlashState.AddTransition( OneFingerUp, tapState );
		tapSlashState.AddTransition( OneFingerVelGrowing, slashState );
		// Releasing, or adding fingers, before a tap or slash is decided returns to StartState.
		tapSlashState.AddTransition( NotOneFingerDown, startState );
		
		squishExpandState.AddTransition( DistanceBetweenPointsShrinking, squishState );
		squishExpandState.AddTransition( DistanceBetweenPointsGrowing, expandState );
		squishExpandState.AddTransition( NotTwoFingerDown, startState );
		
	}
}
