/*
 * Runs the end-of-level results screen as a state machine driven from Update. DoLevelTally stores
 * the scores, star count and level, then raises the start flag. The machine shows the background
 * and level number, reveals one star every quarter second, and has the TallyUp meter count from
 * the total score toward the new score. It then waits for the Tallyed callback, pauses two seconds
 * and sets Done. EndTally returns to InitState, which hides everything and clears the flags, so
 * the next DoLevelTally starts over.
 */
using UnityEngine;

public class LevelTallyScreen : MonoBehaviour
{
	public TallyUp totalScoreTally;
	public CustomFont levelFont;
	public SpriteGameObject tallyBG;
	public SpriteGameObject newHighScore;
	
	public SpriteGameObject[] starElements;
	public TextMesh scoreText;
	
	public SoundMgr soundMgr;

	private GameObject curLevelString;
	
	private int numStars;
	private int starIndex;
	private int desiredScore;
	private int talliedScore;
	private int totalScore;
	private int curLevel;
	
	private bool start = false;
	private bool done = false;
	
	private bool meterTallied = false;
	
	private float sleepWait;

	private InitState initState;
	private FSMSystem<LevelTallyScreen> fsm;
	
	class InitState : FSMState<LevelTallyScreen>
	{
		public override void DoBeforeEntering( LevelTallyScreen lts )
		{
			// Removes the level number object created by the previous StartState.
			if (lts.curLevelString)
			{
				lts.levelFont.DeleteNum( lts.curLevelString );
				lts.curLevelString = null;
			}
			
			lts.SetLifeStars( 0 );
			lts.tallyBG.Visible = false;
			lts.newHighScore.Visible = false;
			lts.totalScoreTally.Visible = false;
			lts.start = false;
			lts.done = false;
			lts.scoreText.text = string.Empty;
			
			lts.starIndex = 0;

		}
		
		public override void DoBeforeLeaving( LevelTallyScreen lts )
		{
		}
	}
	
	class StartState : FSMState<LevelTallyScreen>
	{
		public override void DoBeforeEntering( LevelTallyScreen lts )
		{
			lts.tallyBG.Visible = true;
			lts.totalScoreTally.Visible = true;

			lts.scoreText.text = lts.totalScore.ToString();
			// The level is zero-based here and is shown plus one.
			lts.curLevelString = lts.levelFont.CreateNum(lts.curLevel + 1, false);
			lts.curLevelString.transform.parent = lts.levelFont.transform;
			lts.curLevelString.transform.localPosition = Vector3.zero;
		}
		
		public override void DoBeforeLeaving( LevelTallyScreen lts )
		{
		}
	}
	
	class ShowStarsState : FSMState<LevelTallyScreen>
	{
		public override void DoBeforeEntering( LevelTallyScreen lts )
		{
			lts.soundMgr.PlaySound("star_ach_sfx", false, 0.45f, 1f);
			// Each entry reveals one more star and animates it, and the clamp holds starIndex at
			// numStars. With zero lives, starIndex goes to 1 and back to 0, so the sound still
			// plays once but no star is shown.
			lts.starIndex++;
			
			if (lts.starIndex >= lts.numStars)
				lts.starIndex = lts.numStars;
			
			lts.SetLifeStars( lts.starIndex, true );
			// The timer self-transition re-enters this state after a quarter second, until
			// StarsShownTransition holds.
			lts.sleepWait = 1f/4f;
		}
		
		public override void DoBeforeLeaving( LevelTallyScreen lts )
		{
		}
	}
	
	class TallyState : FSMState<LevelTallyScreen>
	{
		public override void DoBeforeEntering( LevelTallyScreen lts )
		{
			lts.totalScoreTally.SetCurrentScore( lts.totalScore );
			// The meter is set to totalScore and given desiredScore with 4f as the second
			// argument; meterTallied stays false until Tallyed is called.
			lts.totalScoreTally.SetDesiredScore( lts.desiredScore, 4f );
			lts.meterTallied = false;
		}
		
		public override void DoBeforeLeaving( LevelTallyScreen lts )
		{
		}
	}
	
	class TallyWaitState : FSMState<LevelTallyScreen>
	{
		public override void DoBeforeEntering( LevelTallyScreen lts )
		{
			lts.sleepWait = 2f;
		}
		
		public override void DoBeforeLeaving( LevelTallyScreen lts )
		{
		}
	}
	
	class TallyDoneState : FSMState<LevelTallyScreen>
	{
		public override void DoBeforeEntering( LevelTallyScreen lts )
		{
			lts.done = true;
		}
		
		public override void DoBeforeLeaving( LevelTallyScreen lts )
		{
		}
	}
	
	bool TimerWaitTransition()
	{
		// Shared by ShowStarsState and TallyWaitState, each of which sets sleepWait on entry.
		sleepWait -= Time.deltaTime;
		return sleepWait < 0f;
	}
	
	bool StartTrans()
	{
		return start;
	}
	
	bool TallyedUpTrans()
	{
		return meterTallied;
	}
	
	bool StarsShownTransition()
	{
		return starIndex >= numStars;
	}
	
	bool AlwaysTrans()
	{
		return true;
	}

	/// <summary>
	/// Sets the flag that moves TallyState on; Start adds this object as a listener of
	/// totalScoreTally.
	/// </summary>
	public void Tallyed( TallyUp tu )
	{
		meterTallied = true;
	}
	
	public void DoLevelTally( int curLevel, int numLives, int resultantScore, int totalScore, bool highScoreAchieved )
	{
		this.totalScore = totalScore;		// set before do tally
		this.desiredScore = resultantScore;
		// Lives become the number of stars to reveal, so numLives must not exceed
		// starElements.Length.
		this.numStars = numLives;
		this.curLevel = curLevel;
		
		newHighScore.Visible = highScoreAchieved;
		
		// StartTrans reads this flag, and only InitState clears it.
		start = true;
	}
	
	public void ZeroTally()
	{
		totalScoreTally.SetCurrentScore( 0 );
	}
	
	public void EndTally()
	{
		fsm.SetCurrentState( initState );
	}
	
	public bool Done
	{
		get
		{
			return done;
		}
	}
	
	/// <summary>
	/// Hides every star, then shows the first numStars; with animateLast, the last one shown plays
	/// its animation.
	/// </summary>
	void SetLifeStars( int numStars, bool animateLast = false )
	{
		for (int i = 0; i < starElements.Length; ++i)
			starElements[i].Visible = false;
		
		for (int i = 0; i < numStars; ++i)
		{
			starElements[i].Visible = true;
			if (animateLast && i == numStars - 1)
				starElements[i].animation.Play();
		}
	}

	// Use this for initialization
	void Awake ()
	{
		if (soundMgr == null)
			soundMgr = FindObjectOfType(typeof(SoundMgr)) as SoundMgr;
		
		newHighScore.Visible = false;
	}
	
	void Start ()
	{
		// The machine is built here, so EndTally must not be called before Start.
		InitFSM();
		totalScoreTally.AddListener( gameObject );
	}
	
	void InitFSM()
	{
		fsm = new FSMSystem<LevelTallyScreen>();
		
		initState = new InitState();
		
		StartState startState = new StartState();
		TallyWaitState tallyWaitState = new TallyWaitState();
		TallyDoneState tallyDoneState = new TallyDoneState();
		ShowStarsState showStars = new ShowStarsState();
		TallyState tallyState = new TallyState();

		fsm.AddState(initState);
		fsm.AddState(startState);
		fsm.AddState(tallyState);
		fsm.AddState(tallyWaitState);
		fsm.AddState(tallyDoneState);
		fsm.AddState(showStars);
		
		initState.AddTransition( StartTrans, startState );
		startState.AddTransition( AlwaysTrans, showStars );
		showStars.AddTransition( StarsShownTransition, tallyState );
		showStars.AddTransition( TimerWaitTransition, showStars );
		tallyState.AddTransition( TallyedUpTrans, tallyWaitState );
		tallyWaitState.AddTransition( TimerWaitTransition, tallyDoneState );
	}

	// Update is called once per frame
	void Update ()
	{
		fsm.Update( this );
	}
}
