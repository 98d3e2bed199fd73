/*
 * Slides the camera along x to a requested position using a two-state FSMSystem. MoveTo only
 * records the target and raises startMoving. On the next Update, InitState hands over to
 * MoveToState, which steps the camera at a constant speed each frame and returns to InitState on
 * arrival. Moving stays false until the FSM has actually entered MoveToState.
 */
using UnityEngine;

public class ZombieCamera : MonoBehaviour
{
	// Editable
	public ButtonScript			startButton;
    private FSMSystem<ZombieCamera>	fsm;
	private goMove				goMove;		
	public GameObject[]			gameObjectArr;
	private int					curIndex = 0;	

    // Non-editable    
	private bool start;
	private bool moving;
	private bool startMoving;
	private float velocity;
	private Vector3	targetPos;

    #region Methods

    /// <summary>
    /// Only x is taken from position; y and z keep the camera's current values.
    /// </summary>
    public void MoveTo(Vector3 position, float velocity)
	{
		targetPos = transform.position;
		targetPos.x = position.x;
		startMoving = true;
		this.velocity = velocity;
	}

    public bool Moving
    {
        get { return moving; }
    }

	#endregion

    #region FSM Stuff

    /** TRANSITIONS */
    private bool AlwaysTrans()
    {
        return true;
    }
    private bool StartMovingTrans()
    {
		return (startMoving);
    }
    private bool DoneMovingTrans()
    {
		return (!moving);
    }

    /** INIT STATE */
    internal class InitState : FSMState<ZombieCamera>
    {
        public override void DoBeforeEntering(ZombieCamera zc)
        {
			// Start the camera here
			zc.moving = false;
			zc.startMoving = false;
        }
        public override void DoBeforeLeaving(ZombieCamera zc)
        {
        }
    }

    /** MOVING STATE */
    internal class MoveToState : FSMState<ZombieCamera>
    {
        public override void DoBeforeEntering(ZombieCamera zc)
        {
			zc.moving = true;
        }
        public override void DoBeforeLeaving(ZombieCamera zc)
        {
			zc.startMoving = false;
        }

        /// <summary>
        /// Example: 3 units away at velocity 60 with deltaTime 0.02 gives steps of 1.2, so the
        /// camera moves to 1.8 and then 0.6 from the target, and on the third frame it snaps onto
        /// the target.
        /// </summary>
        public override void Update(ZombieCamera zc)
        {
			Vector3 dir = zc.targetPos - zc.transform.position;
			float travelAmount = zc.velocity * Time.deltaTime;
			if (dir.magnitude <= travelAmount)
			{
				zc.transform.position = zc.targetPos;
				zc.moving = false;
			}
			else
			{
				dir.Normalize();
				zc.transform.position += dir * travelAmount;
			}
        }
	}

    #endregion

    #region MONO FUNCS

    /// <summary>
    /// Built in Start; Update before Start would find fsm unset.
    /// </summary>
    private void InitFSM()
    {
        fsm = new FSMSystem<ZombieCamera>();

        InitState init = new InitState();
		MoveToState moveTo = new MoveToState();

        fsm.AddState(init);
		fsm.AddState(moveTo);
		
        // Init --> start moving into story position
        init.AddTransition(StartMovingTrans, moveTo);
		
        // Start moving to a position --> when done, idle (in init state)
        moveTo.AddTransition(DoneMovingTrans, init);		
    }

    // Use this for initialization
    void Start()
    {
        InitFSM();
    }

    public void ButtonPressed(ButtonScript bs)
    {
    }

    // Update is called once per frame
    void Update()
    {
        fsm.Update(this);
	}

	#endregion
}
