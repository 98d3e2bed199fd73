/*
 * Moves its GameObject in a straight line to a destination at constant speed, after an optional
 * wait. MoveCard sets the start, target and speed. Update then counts waitTime down and calls the
 * registered callback once when motion begins. After that it steps along the fixed direction each
 * frame until it arrives and sets DoneMoving.
 */
using UnityEngine;


public class goMove : MonoBehaviour {
	private float velocity         = 500.0f;                    // default to 500/sec
	public float waitTime;                                      // pause for a wait before moving
	
	public Vector3 destination;
	private Vector3 direction;
	private bool doneMoving        = false;
	private bool moving            = false;
	private bool isInMotion        = false;                     // for one-shot notification of moving
	private IMoveGoStartedCallBack  callBack = null;
	
	public int userVar = -1;
	
	
		public	bool IsInMotion 
	{
		get { return isInMotion; }
	}
	
	void Awake()
	{
	}
	
	public void RegisterMoveStarted(IMoveGoStartedCallBack cb)
	{
		callBack =  cb;
	}
	
	public bool DoneMoving
	{
		get { return doneMoving; }
	}
	
	
	public void ShowHide(bool show)
	{
		renderer.enabled = show;
	}
	
	
	public void MoveCard (Vector3 fromPos, Vector3 toPos, float velocity, float waitTime)
	{
		
		gameObject.transform.position = fromPos;
		destination = toPos;
		// If fromPos equals toPos the direction normalizes to zero, but the first moving frame
		// still snaps to destination, since any step covers zero distance.
		direction = toPos - fromPos;
		direction.Normalize();
		this.velocity = velocity;
		this.waitTime = waitTime;
		moving = true;
		doneMoving = false;
		isInMotion = false;
	}
	
	
	
	public void MoveCardFromCurrent (Vector3 toPos, float velocity, float waitTime)
	{
		Vector3 fromPos = gameObject.transform.position;
		MoveCard(fromPos, toPos, velocity, waitTime);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
		if (moving)
		{
			if (waitTime > 0)
			{
				waitTime -= Time.deltaTime;
			}
			else
			{
				
				// fire this once to notify the parent that motion is about to begin
				if ((!isInMotion) && (callBack != null) ) {
					callBack.MoveStarted(this);
				}
				
				isInMotion = true;
				
				float distToTravel = Vector3.Distance(destination, gameObject.transform.position);
				float distToTravelThisFrame = velocity * Time.deltaTime;
				// Snapping avoids overshoot. At 500 per second and 0.02 seconds a frame the step
				// is 10, so with 6 left the object lands exactly on destination.
				if (distToTravelThisFrame >= distToTravel)
				{
					gameObject.transform.position = destination;
					moving = false;
					doneMoving = true;
					isInMotion = false;
				} else {
					Vector3 distToTravelThisFrameV3 = direction * distToTravelThisFrame;
					gameObject.transform.position = gameObject.transform.position + distToTravelThisFrameV3;
				}
			}
		}
	}
}
