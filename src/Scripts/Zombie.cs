/*
 * Runs one zombie through a gesture fight, using a generic FSMSystem whose nested state classes
 * read and write the zombie's fields directly. DoAttack supplies a list of gestures. The zombie
 * shows the gesture it needs, then takes the moves one at a time: each correct gesture makes it
 * react, it is stunned when one move remains, and it dies into a randomly chosen pose after the
 * last. A wrong or too-slow gesture makes it attack until the player shakes the device to break
 * free. Start must have built the FSM, and SetGestureFSM and SetRNG must have run, before DoAttack
 * is called. Update ticks the FSM and then the on-screen countdown.
 */
using UnityEngine;
using System.Collections.Generic;

public class Zombie : MonoBehaviour
{
    #region Variables

	/// <summary>
	/// Each value is cast to an index into poses, so that array must follow this order with the
	/// base pose at index 0; EPose_All is a marker SetVisible reads as every pose.
	/// </summary>
	public enum EPose
	{
		EPose_Base,

		// Hurt
		EPose_Hit_A,
		EPose_Hit_B,
		
		// Explode
		EPose_Burst_A,
		EPose_Burst_B,

		// Cut up
		EPose_Slash_A,
		EPose_Slash_B,
		
		// Squished
		EPose_Squish_A,
		EPose_Squish_B, 
		EPose_Squish_C,
		
		EPose_All,		
	}		
	
    /// <summary>
    /// Gesture recogniser set through SetGestureFSM; the transitions call its Update and GetGesture
    /// every time they are tested.
    /// </summary>
    GestureFSM gestureFSM;
    /// <summary>
    /// Gate on the StartState to DisplayDesired transition: DoAttack sets it, ForceInit and
    /// InitState clear it, and StartState also uses it to decide whether the idle sound loop plays.
    /// </summary>
    public bool start;
    /// <summary>
    /// Outcome flags exposed by the properties below. dead is set only on entering DeadState,
    /// attacked only on leaving BrokeAwayState, and gettingAttacked only on entering
    /// AttackLoopState. StartState clears dead and gettingAttacked but leaves attacked alone.
    /// </summary>
    public bool dead;
    public bool attacked;
    public bool gettingAttacked;
    /// <summary>
    /// Set by ShakeReactGesture when one move remains and read by IsStunned; only DoAttack clears
    /// it.
    /// </summary>
    bool stunned;

    /// <summary>
    /// Pose whose animation DoneAnimatingBase and DoneAnimatingTrans poll; SetVisible and InitState
    /// keep it current.
    /// </summary>
    EPose activePose;

    TextMesh timerText;

    /// <summary>
    /// Seconds given for each gesture; WaitForGesture copies it into both sleepWait and timeLeft.
    /// </summary>
    float timeAllowed;
    /// <summary>
    /// Wait used by DieState at normal speed.
    /// </summary>
    float timeDeathAnim;
    /// <summary>
    /// Countdown shown on screen only; the state change on timeout is driven by sleepWait.
    /// </summary>
    float timeLeft;

    /// <summary>
    /// True from entering WaitForGesture until the die, attack or break-away state turns it off.
    /// </summary>
    bool timerActive;

    ZombieGameControl zgc;

    public SoundMgr soundMgr;

    /// <summary>
    /// Filled in InitFSM with the possible death poses for each killing gesture.
    /// </summary>
    Dictionary<GestureFSM.EGesture, List<EPose>> gestureToPoseListDict;

    MHRandom rng;

    GestureFSM.EGesture desiredMove;

    GestureFSM.EGesture[] desiredMoves;

    /// <summary>
    /// Queue of gestures still to do. GetNextMove takes from the front, so during a wait the count
    /// is the number of moves left after the current one.
    /// </summary>
    List<GestureFSM.EGesture> desiredMoveList = new List<GestureFSM.EGesture>();
    /// <summary>
    /// Holds the full gesture list from DoAttack; this class only sets and clears it.
    /// </summary>
    List<GestureFSM.EGesture> attackDesiredMoveList = new List<GestureFSM.EGesture>();

    /// <summary>
    /// Filled by Init with the renderers whose material name matches each base material.
    /// </summary>
    public Renderer[] headMeshRenderers;
    public Renderer[] shirtMeshRenderers;
    public Renderer[] legsMeshRenderers;

    InitState initState;
    StartState startState;

    public Pose[] poses;

    FSMSystem<Zombie> fsm;

    /// <summary>
    /// Countdown in scaled seconds shared by the states that leave through TimerWaitTransition;
    /// each of them sets it on entry.
    /// </summary>
    float sleepWait;

    /// <summary>
    /// Shake counting for ShakeTrans; AttackState resets both when it is left.
    /// </summary>
    int shakeCount;
    int shakeDir;

    #endregion

    #region Methods

    /// <summary>
    /// The array is copied into new lists, so consuming moves never changes the caller's array. The
    /// FSM is set straight to StartState, skipping InitState, and the timer stays off until
    /// WaitForGesture starts it.
    /// </summary>
    public void DoAttack(ZombieGameControl zgc, GestureFSM.EGesture[] gesturesToKillZombie, TextMesh tm, float timeAllowed, float timeDieAnim)
    {
        this.zgc = zgc;

        stunned = false;
		start = true;
		
		desiredMoveList = new List<GestureFSM.EGesture>(gesturesToKillZombie);
		attackDesiredMoveList = new List<GestureFSM.EGesture>(gesturesToKillZombie);

		desiredMove = GestureFSM.EGesture.EG_None;

		timerText = tm;
		this.timeAllowed = timeAllowed;
		timeDeathAnim = timeDieAnim;
		timeLeft = 0;
		timerActive = false;

		attacked = false;

		gestureFSM.Reset();
		
        fsm.SetCurrentState(startState);
    }

	/// <summary>
	/// Clearing start first keeps the zombie in StartState after InitState's automatic transition,
	/// until DoAttack sets start again.
	/// </summary>
	public void ForceInit()
	{
		start = false;
		fsm.SetCurrentState(initState);
	}

    public bool Dead
    {
        get { return dead; }
    }
    public bool Attacked
    {
        get { return attacked; }
    }
    public bool GettingAttacked
    {
        get { return gettingAttacked; }
    }
    public void SetRNG(MHRandom rndmgr)
    {
        rng = rndmgr;
    }

    /// <summary>
    /// Groups mesh renderers by material name, so it must run while the child renderers still carry
    /// their base materials.
    /// </summary>
    public void Init(Material headBaseMaterial, Material shirtBaseMaterial, Material legsBaseMaterial)
    {
        InitMaterialSwaps(gameObject, headBaseMaterial, out headMeshRenderers);
        InitMaterialSwaps(gameObject, shirtBaseMaterial, out shirtMeshRenderers);
        InitMaterialSwaps(gameObject, legsBaseMaterial, out legsMeshRenderers);
    }
    /// <summary>
    /// Scans skinned and then plain mesh renderers under this component's GameObject. Contains is
    /// used rather than equality because Renderer.material returns a per-renderer instance whose
    /// name gets an " (Instance)" suffix. A renderer whose material name contains more than one
    /// base name ends up in more than one array.
    /// </summary>
    void InitMaterialSwaps(GameObject go, Material baseMaterial, out Renderer[] meshRenderers)
    {        
        Renderer[] foundArray = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        List<Renderer> foundMeshRenderers = new List<Renderer>();

        foreach (Renderer renderer in foundArray)
        {
            string materialName = renderer.material.name;
            string baseMatName = baseMaterial.name;

            if (materialName.Contains(baseMatName))
            {
                foundMeshRenderers.Add(renderer);
            }
        }

        foundArray = gameObject.GetComponentsInChildren<MeshRenderer>();
        
        foreach (Renderer renderer in foundArray)
        {
            string materialName = renderer.material.name;
            string baseMatName = baseMaterial.name;
        
            if (materialName.Contains(baseMatName))
            {
                foundMeshRenderers.Add(renderer);
            }
        }

        meshRenderers = foundMeshRenderers.ToArray();
    }

    /// <summary>
    /// Assigns to every renderer Init found for each part; an empty array changes nothing.
    /// </summary>
    public void SwapMaterials(Material newHead, Material newShirt, Material newLegs)
    {
        SwapHeadMaterial(newHead);
        SwapShirtMaterial(newShirt);
        SwapLegsMaterial(newLegs);
    }
    void SwapHeadMaterial(Material newHeadMat)
    {
        for (int i = 0; i < headMeshRenderers.Length; i++)
        {
            headMeshRenderers[i].material = newHeadMat;
        }
    }
    void SwapShirtMaterial(Material newShirtMat)
    {
        for (int i = 0; i < shirtMeshRenderers.Length; i++)
        {
            shirtMeshRenderers[i].material = newShirtMat;
        }
    }
    void SwapLegsMaterial(Material newLegsMat)
    {
        for (int i = 0; i < legsMeshRenderers.Length; i++)
        {
            legsMeshRenderers[i].material = newLegsMat;
        }
    }

    #endregion

    #region FSM Stuff

    /** TRANSITIONS */
    private bool MoveListEmpty()
    {
        return desiredMoveList.Count == 0;
    }
    private bool MoveListNotEmpty()
    {
        // Adds the "moves left" check to GestureTransition. A correct gesture with moves still
        // queued satisfies both, while the final move, taken from an empty list, satisfies only
        // GestureTransition.
        return desiredMoveList.Count != 0 && GestureTransition();
    }
    /// <summary>
    /// Throws ArgumentOutOfRangeException if the list is empty; WaitForGesture calls it on entry.
    /// </summary>
    private GestureFSM.EGesture GetNextMove()
    {
        desiredMove = desiredMoveList[0];
        desiredMoveList.RemoveAt(0);
        return desiredMove;
    }
    private bool AlwaysTrans()
    {
        return true;
    }
    private bool IsStunned()
    {
        return stunned;
    }
    /// <summary>
    /// Polls the active pose; the attack and break-away states set it to the base pose before
    /// waiting on this.
    /// </summary>
    private bool DoneAnimatingBase()
    {
        return !poses[(int)activePose].animation.isPlaying;
    }
    private bool ShakeTrans()
    {
        // With no lives left the player can never break free.
        if (zgc.numLives < 1)
        {
            return false;
        }

        // Use the strongest axis of the accelerometer
        float accel = Input.acceleration.x;
        if (Mathf.Abs(Input.acceleration.y) > Mathf.Abs(accel))
        {
            accel = Input.acceleration.y;
        }
        if (Mathf.Abs(Input.acceleration.z) > Mathf.Abs(accel))
        {
            accel = Input.acceleration.z;
        }

        // Count each change of direction
        if (accel < 0 && shakeDir >= 0 && accel < -0.125f)
        {
            shakeCount++;
            shakeDir = -1;
        }
        else if (accel > 0 && shakeDir <= 0 && accel > 0.125f)
        {
            shakeCount++;
            shakeDir = 1;
        }

        // A right mouse click adds one count, so two clicks also break free.
        if (Input.GetMouseButtonDown(1))
        {
            shakeCount++;
        }

        return shakeCount > 1;
    }
    private bool TimerWaitTransition()
    {
        // Time.deltaTime is scaled, so at a timeScale of 0.5 a wait lasts twice as long in real
        // seconds.
        sleepWait -= Time.deltaTime;
        return sleepWait < 0;
    }
    private bool StartTrans()
    {
        return start;
    }
    private bool DoneAnimatingTrans()
    {
        // Requires full speed, so during slow motion DieState can end only through its sleepWait
        // timer.
        return !poses[(int)activePose].animation.isPlaying && Time.timeScale == 1;
    }
    /// <summary>
    /// Fires only when a gesture is recognised and differs from the wanted one; EG_None means
    /// nothing has been recognised yet.
    /// </summary>
    private bool GestureFailTransition()
    {
        if (gestureFSM != null)
        {
            gestureFSM.Update();
            if (gestureFSM.GetGesture() != desiredMove && gestureFSM.GetGesture() != GestureFSM.EGesture.EG_None)
            {
                return true;
            }
        }
        return false;
    }
    private bool GestureTransition()
    {
        if (gestureFSM != null)
        {
            gestureFSM.Update();
            if (gestureFSM.GetGesture() == desiredMove)
            {
                return true;
            }
        }
        return false;
    }

	/** INIT STATE */
    internal class InitState : FSMState<Zombie>
    {
        public InitState()
        {
        }

        /// <summary>
        /// Full reset to an idle, unattacked zombie on the base pose, with the move lists emptied.
        /// </summary>
        public override void DoBeforeEntering(Zombie z)
        {
			z.soundMgr.StopSound("eating_sfx");
			z.soundMgr.StopSound(new string[] { "ZombieIdleA_sfx", "ZombieIdleB_sfx_1" });
			
			z.start = false;
			z.dead = false;
			z.attacked = false;
			z.gettingAttacked = false;

			z.timeLeft = 0;

            z.desiredMoveList.Clear();
            z.attackDesiredMoveList.Clear();
            z.desiredMove = GestureFSM.EGesture.EG_None;

			z.activePose = EPose.EPose_Base;

			z.poses[0].animation.Play("idleB");
        }
        public override void DoBeforeLeaving(Zombie z)
        {
        }
    }

	/** START STATE */
    internal class StartState : FSMState<Zombie>
    {
        public StartState()
        {
        }

        public override void DoBeforeEntering(Zombie z)
        {
			z.soundMgr.StopSound("eating_sfx");

			z.dead = false;

			z.desiredMove = GestureFSM.EGesture.EG_None;

			z.gettingAttacked = false;

			z.timeLeft = 0;

			z.activePose = EPose.EPose_Base;
			
			string animName = "idleA";
			string zombieIdle = "ZombieIdleA_sfx";
			// Unity's integer Random.Range excludes the maximum, so 26 of the 50 values from 0 to
			// 49 pick idleB.
			if (Random.Range(0, 50) >= 24)
			{
				animName = "idleB";
				zombieIdle = "ZombieIdleB_sfx_1";
			}
			
			z.poses[0].animation.CrossFade(animName, 0.3f);

			if (z.start)
			{
				z.soundMgr.PlaySound(zombieIdle, true, 0.45f, 1);
			}
			
			if (z.desiredMoveList.Count > 0)
			{
				// If it doesn't matter how many times
				// you do the same gesture, just
				// display that meter.
				GestureFSM.EGesture toDisplay = z.desiredMoveList[0];
				// Here the list still holds every move, since none has been taken yet. Only the
				// first entry's type is checked; for example, 8 slashes show EG_8_Slashes, while
				// counts such as 2, 7 or 12 fall through and show the single gesture.
				if (z.desiredMoveList.Count > 1)
				{
					switch (toDisplay)
					{
						case GestureFSM.EGesture.EG_Slash:
							if (z.desiredMoveList.Count >= 5 &&
								z.desiredMoveList.Count <= 6)
							{
								toDisplay = GestureFSM.EGesture.EG_5_Slashes;
							}
							else if (z.desiredMoveList.Count >= 8 &&
								     z.desiredMoveList.Count <= 9)
							{
							    toDisplay = GestureFSM.EGesture.EG_8_Slashes;
							}
							else if (z.desiredMoveList.Count >= 10 &&
								     z.desiredMoveList.Count <= 11)
							{
							    toDisplay = GestureFSM.EGesture.EG_10_Slashes;
							}
							break;
						case GestureFSM.EGesture.EG_Tap:
							if (z.desiredMoveList.Count >= 5 &&
								z.desiredMoveList.Count <= 6)
							{
								toDisplay = GestureFSM.EGesture.EG_5_Taps;
							}
							else if (z.desiredMoveList.Count >= 8 &&
								     z.desiredMoveList.Count <= 9)
							{
							    toDisplay = GestureFSM.EGesture.EG_8_Taps;
							}
							else if (z.desiredMoveList.Count >= 10 &&
								     z.desiredMoveList.Count <= 11)
							{
							    toDisplay = GestureFSM.EGesture.EG_10_Taps;
							}
							break;
						default:
							break;
					}
				}
				z.zgc.DisplayGesture(toDisplay);
			}
        }
        public override void DoBeforeLeaving(Zombie z)
        {
        }
    }

	/** DISPLAY DESIRED ATTACK STATE */
    internal class DisplayDesiredAttackState : FSMState<Zombie>
    {
        public DisplayDesiredAttackState()
        {
        }

        public override void DoBeforeEntering(Zombie z)
        {
			// Tiny wait, so the transition to WaitForGesture fires on the first FSM update whose
			// deltaTime exceeds it.
			z.sleepWait = 0.01f;
		}
        public override void DoBeforeLeaving(Zombie z)
        {
	    }
    }

	/** WAIT FOR GESTURE STATE */
    internal class WaitForGesture : FSMState<Zombie>
    {
        public WaitForGesture()
        {
        }

        /// <summary>
        /// The move is taken before the recogniser is reset, so each move starts from a clean
        /// gesture.
        /// </summary>
        public override void DoBeforeEntering(Zombie z)
        {
			// Get the next move
			z.desiredMove = z.GetNextMove();
			z.gestureFSM.Reset();

			z.sleepWait = z.timeAllowed;

			z.timeLeft = z.timeAllowed;
            z.zgc.timeLeftMeter.TotalTime = z.timeAllowed;
			z.timerActive = true;
		}
        
		public override void DoBeforeLeaving(Zombie z)
        {
			if (z.gestureFSM.GetGesture() != z.desiredMove)
			{
				return;		// too slow or the wrong gesture: no hit
			}
			// An EG_Expand or EG_Squish match leaves soundPlay empty, and it is passed to
			// PlaySound as it is.
			string soundPlay = string.Empty;
			if (z.gestureFSM.GetGesture() == GestureFSM.EGesture.EG_Slash)
			{
				// play slash sound
				soundPlay = "swoosh_sfx";
			}
			else if (z.gestureFSM.GetGesture() == GestureFSM.EGesture.EG_Tap)
			{
				// play Hit sound
				soundPlay = "punch_sfx";
			}
			
			z.soundMgr.PlaySound(soundPlay, false, 1, 1);
			
			// Place the blood at the average gesture position
			Vector3 pos = z.gestureFSM.GetAveragePos(z.zgc.gameUserInterface.camera);
			// Depth is fixed at -10 whatever depth GetAveragePos returns.
			pos.z = -10;
			z.zgc.bloodEmitter.transform.position = pos;
			// Emit x num.
			z.zgc.bloodEmitter.Emit(1);		
			
			// Only StunnedState sets 0.5, and only in level-based games, so the big splat marks
			// the slowed final blow.
			if (Time.timeScale == 0.5f)
			{
				Vector3 blood = z.transform.position;
				blood.y += 125;
				z.zgc.bigBloodSplatEmitter.transform.position = blood;
				z.zgc.bigBloodSplatEmitter.Play();
			}
        }
    }

	/** SHAKE REACT GESTURE STATE */
    internal class ShakeReactGesture : FSMState<Zombie>
    {
		/// <summary>
		/// The single instance made in InitFSM keeps this value, so left and right hits alternate
		/// across moves and across attacks.
		/// </summary>
		bool leftMove = true;
		
        public ShakeReactGesture()
        {
        }

        public override void DoBeforeEntering(Zombie z)
        {
			z.soundMgr.StopSound(new string[] { "ZombieIdleA_sfx", "ZombieIdleB_sfx_1" });

			// Worked case with three taps: entering the wait leaves 2, so a hit shows HitLeft; the
			// next wait leaves 1, so the following hit stuns; the stun's wait leaves 0, so the
			// last tap goes to the die state.
			if (z.desiredMoveList.Count == 1)
            {
                // Play the "Stunned" animations.
                z.poses[0].animation.CrossFade("Stun", 0.2f);
                z.stunned = true;

                z.soundMgr.PlaySound("ZombieStun_sfx", true, 1, 1);
            }
            else if (leftMove)
			{
				z.poses[0].animation.CrossFade("HitLeft", 0.2f);
				z.poses[0].animation.CrossFadeQueued("idleA", 0.1f);
			}
			else
			{
				z.poses[0].animation.CrossFade("HitRight", 0.2f);
				z.poses[0].animation.CrossFadeQueued("idleA", 0.1f);
			}			
			
			leftMove = !leftMove;
		}
        public override void DoBeforeLeaving(Zombie z)
        {
		}
    }

	/** STUNNED STATE */ 
	internal class StunnedState : FSMState<Zombie>
	{
		public StunnedState()
		{
		}
		
		public override void DoBeforeEntering(Zombie z)
		{
			z.soundMgr.StopSound(new string[] { "ZombieIdleA_sfx", "ZombieIdleB_sfx_1" });
			
			// Measured in scaled time while the speed is still 1, since slow motion starts only
			// when this state is left.
			z.sleepWait = 1.5f;
		}
		public override void DoBeforeLeaving (Zombie z)
		{
			// The list still holds the final move here, because it is taken only on entering
			// WaitForGesture.
			z.zgc.DisplayGesture(z.desiredMoveList[0]);
			
			z.soundMgr.StopSound("ZombieStun_sfx");
			
			if (z.zgc.gameType == ZombieGameControl.EGameType.EGT_levelBased)
			{
				// Slow down
				Time.timeScale = 0.5f;
			}
		}
	}	

	/** DIE STATE */
    internal class DieState : FSMState<Zombie>
    {
        public DieState()
        {
        }

        public override void DoBeforeEntering(Zombie z)
        {
			// Hiding every pose first stops all their animations before the death pose is shown.
			z.SetVisible(false);
			
			string zombieHit = string.Empty;

			// Any gesture other than these four leaves zombieHit empty.
			switch (z.desiredMove)
			{
				case GestureFSM.EGesture.EG_Expand:
                    zombieHit = "zombiebursta_sfx";
					break;

				case GestureFSM.EGesture.EG_Slash:
                    zombieHit = "zombieslasha_sfx";
					break;

				case GestureFSM.EGesture.EG_Squish:
					zombieHit = "zombiesquishc_sfx";
					break;

				case GestureFSM.EGesture.EG_Tap:
                    zombieHit = "zombiehita_sfx";
					break;
			}

			float gameSpeed = Time.timeScale;

			z.soundMgr.PlaySound(zombieHit, false, 1, gameSpeed);			
			
			// Which hit pose can we go to?
			List<EPose> poseList = z.gestureToPoseListDict[z.desiredMove];
			
			// Choose one randomly. 			
			EPose pose = poseList[z.rng.Range(0, poseList.Count)];
			
			// The dictionary indexer above throws KeyNotFoundException for any desiredMove other
			// than Tap, Slash, Expand or Squish, and the chosen pose then indexes poses through
			// its EPose value.
			z.SetVisible(true, pose);
			z.poses[(int)pose].animation.Play();

			z.timerActive = false;

			z.soundMgr.StopSound(new string[] { "ZombieIdleA_sfx", "ZombieIdleB_sfx_1" });

			// At 0.5 speed the 2.5 scaled seconds last 5 real seconds, and DoneAnimatingTrans
			// cannot fire, so this timer alone ends the death.
			if (Time.timeScale == 0.5f)
			{				
				z.sleepWait = 2.5f;
			}
			else
			{
				z.sleepWait = z.timeDeathAnim;
			}
        }
        public override void DoBeforeLeaving(Zombie z)
        {
        }

        public override void Update(Zombie z)
        {
        }
    }

	/** DEAD STATE */
    internal class DeadState : FSMState<Zombie>
    {
        public DeadState()
        {
        }

        public override void DoBeforeEntering(Zombie z)
        {
			// Restores normal speed after a slowed kill; the controller sees the result through
			// Dead.
			Time.timeScale = 1;
			
			z.SetVisible(false);
			
			z.dead = true;
        }
        public override void DoBeforeLeaving(Zombie z)
        {
        }
    }

	/** ATTACK STATE */
    internal class AttackState : FSMState<Zombie>
    {
        public AttackState()
        {

        }

        public override void DoBeforeEntering(Zombie z)
        {
            // Also undoes the slow motion when the final gesture after a stun is missed.
            Time.timeScale = 1f;

            z.zgc.wrongGestureSprite.Visible = true;
			
			z.zgc.wrongGestureSprite.animation.Play();

			z.soundMgr.PlaySound("fail_sfx", false, 1, 1);
			z.soundMgr.PlaySound("zombieidlea_sfx_1", false, 1, 1);
			
			z.timerActive = false;
			
			// Showing the base pose also sets activePose, so DoneAnimatingBase watches this Attack
			// animation on poses[0].
			z.SetVisible(true, EPose.EPose_Base);
			
			// to get the animation to go
			z.poses[0].animation.CrossFade("Attack", 0.5f);			
			
			z.soundMgr.StopSound(new string[] { "ZombieIdleA_sfx", "ZombieIdleB_sfx_1" });

			// Continue on to "Got 'em" stage
        }
        public override void DoBeforeLeaving(Zombie z)
        {
			// Reset here, so AttackLoop counts only shakes made after the attack animation ends.
			z.shakeCount = 0;
			z.shakeDir = 0;
		}
    }

	/** ATTACK LOOP STATE */
    internal class AttackLoopState : FSMState<Zombie>
    {
        public AttackLoopState()
        {
        }

        public override void DoBeforeEntering(Zombie z)
        {
			z.soundMgr.PlaySound("eating_sfx", true, 1, 1);
			            
            // The prompt appears only above one life, but ShakeTrans still accepts shakes at
            // exactly one life.
            if (z.zgc.numLives > 1)
            {
                z.zgc.shakeSprite.Visible = true;
                z.zgc.shakeSprite.animation.Play();

                z.soundMgr.PlaySound("shake_voice", false, 1, 1);

            }
            else
            {
                z.zgc.shakeSprite.Visible = false;
                z.zgc.shakeSprite.animation.Stop();
            }
            z.gettingAttacked = true;

            z.SetVisible(true, EPose.EPose_Base);
			
			z.poses[0].animation.Play("AttackLoop");
			
            z.sleepWait = 4f;
        }
        public override void DoBeforeLeaving(Zombie z)
        {
			z.soundMgr.StopSound("eating_sfx");
            z.zgc.wrongGestureSprite.Visible = false;
			
			z.zgc.shakeSprite.Visible = false;
        }
    }

	/** BROKE AWAY STATE */
    internal class BrokeAwayState : FSMState<Zombie>
    {
        public BrokeAwayState()
        {
        }

        public override void DoBeforeEntering(Zombie z)
        {
			z.zgc.soundMgr.PlayRandomSound(new string[]{"Getoff_voice", "Grah_voice", "Letgo_voice"}, false, 1, 1);
			
			z.zgc.gameUserInterface.EndBlood();
			
            z.timerActive = false;
			
   			// Hiding every pose stops their animations before the base pose is shown again.
   			z.SetVisible(false);			
            z.SetVisible(true, EPose.EPose_Base);
			
			// Turn on either one.
			z.poses[0].animation.Play("BreakAway");			
        }
        public override void DoBeforeLeaving(Zombie z)
        {
            // restart animation
            z.poses[0].animation.Play();
	
            // Clearing the list means StartState shows no gesture when it is entered next.
            z.attacked = true;
			// Clear any desired moves not done.
			z.desiredMoveList.Clear();	
        }
    }

    /// <summary>
    /// Called once from Start; DoAttack and ForceInit set states directly, so this must have run
    /// before either is called.
    /// </summary>
    private void InitFSM()
    {
        fsm = new FSMSystem<Zombie>();

        initState = new InitState();
        startState = new StartState();
        DisplayDesiredAttackState displayDesired = new DisplayDesiredAttackState();
        WaitForGesture waitForGesture = new WaitForGesture();
        ShakeReactGesture shakeReact = new ShakeReactGesture();
        DieState die = new DieState();
        AttackState attack = new AttackState();
        AttackLoopState attackLoop = new AttackLoopState();
        DeadState deadState = new DeadState();
        BrokeAwayState brokeAway = new BrokeAwayState();
        StunnedState stunnedState = new StunnedState();

        fsm.AddState(initState);
        fsm.AddState(startState);
        fsm.AddState(displayDesired);
        fsm.AddState(waitForGesture);
        fsm.AddState(die);
        fsm.AddState(attack);
        fsm.AddState(attackLoop);
        fsm.AddState(deadState);
        fsm.AddState(brokeAway);
        fsm.AddState(shakeReact);
        fsm.AddState(stunnedState);

        initState.AddTransition(AlwaysTrans, startState);
        startState.AddTransition(StartTrans, displayDesired);
        displayDesired.AddTransition(TimerWaitTransition, waitForGesture);

        // Right gesture with more to go --> react, last one --> die, too slow or wrong --> attack
        waitForGesture.AddTransition(MoveListNotEmpty, shakeReact);
        waitForGesture.AddTransition(GestureTransition, die);
        waitForGesture.AddTransition(TimerWaitTransition, attack);
        waitForGesture.AddTransition(GestureFailTransition, attack);

        // A stunned zombie pauses before the last move; otherwise it goes straight back to waiting
        // for the next gesture.
        shakeReact.AddTransition(IsStunned, stunnedState);
        shakeReact.AddTransition(AlwaysTrans, waitForGesture);

        stunnedState.AddTransition(TimerWaitTransition, waitForGesture);

        die.AddTransition(TimerWaitTransition, deadState);
        // Two ways out: the timer, or the death animation finishing at normal speed.
        die.AddTransition(DoneAnimatingTrans, deadState);

        // Waits for the Attack animation on the base pose to finish before the eating loop starts.
        attack.AddTransition(DoneAnimatingBase, attackLoop);
        attackLoop.AddTransition(ShakeTrans, brokeAway);
        brokeAway.AddTransition(DoneAnimatingBase, startState);

        // Which poses each killing gesture can end in
        gestureToPoseListDict = new Dictionary<GestureFSM.EGesture, List<EPose>>();

        List<EPose> tapPoses = new List<EPose>();
        tapPoses.Add(EPose.EPose_Hit_A);
        tapPoses.Add(EPose.EPose_Hit_B);
        gestureToPoseListDict[GestureFSM.EGesture.EG_Tap] = tapPoses;

        List<EPose> slashPoses = new List<EPose>();
        slashPoses.Add(EPose.EPose_Slash_A);
        slashPoses.Add(EPose.EPose_Slash_B);
        gestureToPoseListDict[GestureFSM.EGesture.EG_Slash] = slashPoses;

        List<EPose> burstPoses = new List<EPose>();
        burstPoses.Add(EPose.EPose_Burst_A);
        burstPoses.Add(EPose.EPose_Burst_B);
        gestureToPoseListDict[GestureFSM.EGesture.EG_Expand] = burstPoses;

        List<EPose> squishPoses = new List<EPose>();
        squishPoses.Add(EPose.EPose_Squish_A);
        squishPoses.Add(EPose.EPose_Squish_B);
        squishPoses.Add(EPose.EPose_Squish_C);
        gestureToPoseListDict[GestureFSM.EGesture.EG_Squish] = squishPoses;
    }

    #endregion

    #region MONO CALLBACKS

    /** This function is called when the script is loaded. */
    void Awake()
    {

    }

    public void SetGestureFSM(GestureFSM gesture)
    {
        gestureFSM = gesture;
    }

    /// <summary>
    /// EPose_All stops every pose's animation as well as setting visibility; a single pose only
    /// changes visibility.
    /// </summary>
    public void SetVisible(bool vis, EPose pose = EPose.EPose_All)
    {
        if (pose == EPose.EPose_All)
        {
            // everything gets the same value
            foreach (Pose p in poses)
            {
                p.Visible = vis;

				p.animation.Stop();
            }
        }
        else
        {
            poses[(int)pose].Visible = vis;
        }

        // activePose becomes EPose_All too when every pose is changed.
        activePose = pose;
    }

    /** This function is called after all Awake functions have been called */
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
        // The FSM runs first, so a timer started on entering WaitForGesture already counts down
        // this frame.
        fsm.Update(this);

        if (timerActive)
        {
            timeLeft -= Time.deltaTime;
            // Clamped at 0; reaching 0 changes no state, because sleepWait drives the timeout.
            if (timeLeft < 0)
            {
                timerActive = false;
                timeLeft = 0;
            }

            timerText.text = timeLeft.ToString();

            zgc.timeLeftMeter.TimeLeft = timeLeft;
        }
    }

    #endregion
}
