/*
 * Drives the in-game HUD: life bars, the score or kill counter, level-start text, the pause menu,
 * the game-over and tally screens, and a blood-splatter overlay. The overlay is run by a
 * three-state FSMSystem built in InitFSM, which is updated only while startBlood is set.
 * StartBlood arms it, and EndBlood forces it back to the initial state, which hides the blood.
 * Button presses arrive in ButtonPressed after Start registers this object as a listener, and they
 * are acted on only while popupUIActive is set; tally screens clear it.
 */
using UnityEngine;

public class GameUserInterface : MonoBehaviour {
    FSMSystem<GameUserInterface> attackFsm;
    public ZombieGameControl zgameControl;
    public GameObject bloodPlane;
    public SpriteGameObject[] lifeBars;
    public SpriteGameObject[] pauseElements;
    public SpriteGameObject scoreBG;
    public SpriteGameObject lifeBG;
    public SpriteGameObject killsBG;
    public SpriteGameObject gameOverBG;
    public ButtonScript pauseButton;
    public ButtonScript quitButton;
    public ButtonScript retryButton;
    public ButtonScript resumeButton;
    public CustomFont totalScoreFont;
    public CustomFont levelFont;
    public CustomFont zombieFont;
    public TextMesh scoreFont;
    public TextMesh gameScoreFont;
    public SpriteGameObject levelText;
    public SpriteGameObject killText;
    public SpriteGameObject zombiesText;
    public SpriteGameObject zombiesKilledLogo;
    public GameObject zombiesKilledTextHelper;
    public LevelTallyScreen levelTallyScreen;
    public ZombiesTallyScreen zombiesTallyScreen;
    public GameObject allLevelsCompleteGameObject;
    public TrailRenderer trailObject;
    public ParticleSystem bloodEmitter;
    GameObject curTotalScoreFontString;
    GameObject curScoreFontString;
    int numBars;
    bool pauseActive;
    bool startBlood;
    bool stayRed;
    float sleepWait;
    bool popupUIActive;
    InitState initState;
    bool doneTallying;
    GameObject levelStartLevNum;
    GameObject levelStartNumZombies;

    /// <summary>
    /// Counts sleepWait down each time the FSM evaluates this transition, so the wait elapses only
    /// while the transition is being checked.
    /// </summary>
    bool TimerWaitTransition() {
        sleepWait -= Time.deltaTime;
        return sleepWait < 0;
    }

    bool StartTransition() {
        return startBlood;
    }

    bool DeathRedTransition() {
        return startBlood && stayRed;
    }

    /// <summary>
    /// The FSM stays idle until StartBlood sets the flag; re-entering InitState clears the flag and
    /// stops these updates.
    /// </summary>
    void Update() {
        if (startBlood) {
          attackFsm.Update(this);
        }
    }

    void Awake() {
        zombiesKilledLogo.Visible = false;
        ShowAllLevelsComplete(false);
    }

    public void StartBlood(bool stayRed = false) {
        startBlood = true;
        this.stayRed = stayRed;
    }

    public void EndBlood() {
        // SetCurrentState clears the FSM's initialized flag, so this Update re-runs
        // InitState.DoBeforeEntering, which stops the animation, hides the blood plane and clears
        // startBlood.
        attackFsm.SetCurrentState(initState);
        attackFsm.Update(this);
    }

    /// <summary>
    /// Reports only the level tally screen, not the zombies tally.
    /// </summary>
    public bool DoneTallying {
        get {
            return levelTallyScreen.Done;
        }
    }

    private void PlayBlood(bool stayRed = false) {
        bloodPlane.renderer.enabled = true;
        if (stayRed) {
            // stayRed plays the ToRed clip, which BloodSplatDeadState uses; otherwise the plane's
            // default clip plays.
            bloodPlane.animation.Play("ToRed");
        }
        else {
            bloodPlane.animation.Play();
        }
    }

    public void ShowAllLevelsComplete(bool show) {
        Renderer[] arr = allLevelsCompleteGameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in arr) {
            r.enabled = show;
        }
    }

    public void ShowGameOver(bool show) {
        gameOverBG.Visible = show;
    }

    public void ShowGameOverZombiesKilled(int numKilled, bool show) {
        gameOverBG.Visible = show;
        zombiesKilledLogo.Visible = show;

        // Only the first child is removed. Detaching it first takes the old number off the helper
        // at once, since Unity defers Destroy to the end of the frame.
        if (zombiesKilledTextHelper.transform.GetChildCount() > 0) {
            GameObject child = zombiesKilledTextHelper.transform.GetChild(0).gameObject;
            child.transform.parent = null;
            totalScoreFont.DeleteNum(child);
        }

        if (show) {
            GameObject zombiesKilledNum = totalScoreFont.CreateNum(numKilled);
            zombiesKilledNum.transform.parent = zombiesKilledTextHelper.transform;
            zombiesKilledNum.transform.localPosition = new Vector3(0, 0, -5f);
            zombiesKilledNum.transform.localScale = Vector3.one;
        }
    }

    public void ShowLifeBars(int numBars) {
        this.numBars = numBars;
        for (int i = 0; i < lifeBars.Length; ++i) {
            if (i < numBars) {
                lifeBars[i].Visible = true;
            }
            else {
                lifeBars[i].Visible = false;
            }
        }
    }

    public void LevelStartText(ZombieGameControl.EGameType gametype, int level, int zombiesToKill, bool visible) {
        if (gametype == ZombieGameControl.EGameType.EGT_levelBased) {
            LevelStartLevelText(level, zombiesToKill, visible);
        }
        else {
            LevelStartUnlimitedText(visible);
        }
    }

    /// <summary>
    /// The old number objects are deleted first so repeated calls do not stack copies.
    /// </summary>
    private void LevelStartLevelText(int level, int zombiesToKill, bool visible) {
        if (levelStartLevNum != null) {
            levelFont.DeleteNum(levelStartLevNum);
            levelStartLevNum = null;
        }

        if (levelStartNumZombies != null) {
            zombieFont.DeleteNum(levelStartNumZombies);
            levelStartNumZombies = null;
        }

        Transform parentTransform = levelText.transform.parent;

        levelText.Visible = visible; killText.Visible = visible; zombiesText.Visible = visible;

        if (visible) {
            // The block height is the three text sprites, one digit row and three 8-unit gaps.
            // yStart puts half of that above the centre, plus 32 units.
            int totalSize = levelText.height + killText.height + zombiesText.height;
            totalSize += zombieFont.GetCharHeight();
            totalSize += 24;

            float yStart = totalSize * 0.5f + 32.0f;

            // The level label and its number form one centred row. With label width 100 and number
            // width 30, xStart is -65 and the number's centre lands at -65 + 100 + 15 = 50,
            // because CreateNum centres digits on their origin.
            float xStart = (levelText.width + levelFont.GetNumWidth(level)) * -0.5f;
            levelText.transform.localPosition = new Vector3(xStart, yStart, -2);
            levelStartLevNum = levelFont.CreateNum(level);
            levelStartLevNum.transform.parent = parentTransform;
            // Moving half a character height down keeps the digit row in line with the label,
            // since CreateNum centres digits vertically on their origin.
            levelStartLevNum.transform.localPosition = new Vector3(xStart + levelText.width + levelFont.GetNumWidth(level) * 0.5f, yStart - levelFont.GetCharHeight() * 0.5f, -2);
            // Each row steps down by its own height plus an 8-unit gap.
            yStart -= levelText.height + 8;

            killText.transform.localPosition = new Vector3(-killText.width * 0.5f, yStart, -2);
            yStart -= killText.height + 8;
            levelStartNumZombies = zombieFont.CreateNum(zombiesToKill);
            levelStartNumZombies.transform.parent = parentTransform;
            levelStartNumZombies.transform.localPosition = new Vector3(0, yStart - zombieFont.GetCharHeight() * 0.5f, -2);
            yStart -= zombieFont.GetCharHeight() + 8;

            zombiesText.transform.localPosition = new Vector3(-zombiesText.width * 0.5f, yStart, -2);
        }
    }

    private void LevelStartUnlimitedText(bool visible) {
        Transform parentTransform = levelText.transform.parent;

        killText.Visible = visible; zombiesText.Visible = visible;

        if (visible) {
            // Same layout with only the kill and zombies labels and one 8-unit gap; the level
            // label and any shown numbers are left as they are.
            int totalSize = killText.height + zombiesText.height;
            totalSize += 8;

            float yStart = totalSize * 0.5f + 32.0f;

            killText.transform.localPosition = new Vector3(-killText.width * 0.5f, yStart, -2);
            yStart -= killText.height + 8;

            zombiesText.transform.localPosition = new Vector3(-zombiesText.width * 0.5f, yStart, -2);
        }
    }

    public void ShowUI(bool val, bool scoreVisible, bool killsVisible) {
        SpriteGameObject b = pauseButton.gameObject.GetComponent<SpriteGameObject>();
        b.Visible = val;
        pauseButton.Enable(val);

        // Hides every life bar regardless of val; only a later ShowLifeBars call shows them again.
        ShowLifeBars(0);
        lifeBG.Visible = val;
        killsBG.Visible = killsVisible;
        scoreBG.Visible = scoreVisible;

        gameScoreFont.renderer.enabled = scoreVisible;

    }
    

    void ShowPauseElements(bool val, bool screenShots = false) {
        foreach (SpriteGameObject sgo in pauseElements) {
            // With screenShots set the loop exits at once, so no element changes, but pauseActive
            // is still set to val.
            if (screenShots) break;
            ButtonScript p = sgo.gameObject.GetComponent<ButtonScript>();
            if (p) {
                p.Enable(val);
            }
            sgo.Visible = val;
        }
        pauseActive = val;
    }

    void ButtonPressed(ButtonScript bs) {
        // Presses are ignored while a tally screen has popupUIActive cleared.
        if (popupUIActive) {
            if (bs == pauseButton) {
                // Each of the four listed buttons flips pauseActive, and the pause menu's
                // visibility follows it.
                pauseActive = !pauseActive;
                ShowPauseElements(pauseActive);
            }
            else if (bs == quitButton) {
                pauseActive = !pauseActive;
                ShowPauseElements(pauseActive);
                zgameControl.QuitGame();
            }
            else if (bs == retryButton) {
                pauseActive = !pauseActive;
                // Retry restarts the game before the pause menu is hidden, whereas quit hides it
                // first.
                zgameControl.RestartGame();
                ShowPauseElements(pauseActive);
            }
            else if (bs == resumeButton) {
                pauseActive = !pauseActive;
                ShowPauseElements(pauseActive);
            }

            // Any press that reaches here, even from a button not listed above, re-applies the
            // current pause state to time and audio.
            if (pauseActive) {
                Time.timeScale = 0f;

                // Pause any audio that's currently playing
                AudioListener.pause = true;
            }
            else {
                Time.timeScale = 1f;

                // Resume any audio that may have been paused
                AudioListener.pause = false;

                // Reset the Gesture FSM state so you can start swiping again. This will clear out any paused states
                zgameControl.gestureFSM.Reset();
            }
        }
    }

    public void SetGameType(ZombieGameControl.EGameType gameType) {
        if (gameType == ZombieGameControl.EGameType.EGT_levelBased) {
            scoreBG.Visible = true;
            killsBG.Visible = false;
        }
        else {
            scoreBG.Visible = false;
            killsBG.Visible = true;
        }
    }

    public void UpdateScore(int score, int kills) {
        // The number shown follows whichever background SetGameType made visible: the score in
        // level-based games, kills otherwise.
        gameScoreFont.text = scoreBG.Visible ? score.ToString() : kills.ToString();
    }

    public void SwitchCameras(bool activateOurs) {
        gameObject.camera.enabled = activateOurs;
    }

    public void TallyLevel(bool vis, int resultantScore, int totalScore, int numLivesRemaining, int curLevel, bool highScoreAchieved) {
        // Hiding a tally clears the score text and turns button handling back on; showing one
        // blocks the buttons until it is hidden.
        if (!vis) {
            scoreFont.text = string.Empty;
            levelTallyScreen.EndTally();
            popupUIActive = true;
        }
        else {
            levelTallyScreen.DoLevelTally(curLevel, numLivesRemaining, resultantScore, totalScore, highScoreAchieved);
            popupUIActive = false;
        }
    }

    public void TallyZombiesKilled(bool vis, int totalZombiesKilled) {
        if (!vis) {
            scoreFont.text = string.Empty;
            zombiesTallyScreen.EndTally();
            popupUIActive = true;
        }
        else {
            zombiesTallyScreen.DoZombieTally(totalZombiesKilled);
            popupUIActive = false;
        }
    }

    public void ZeroTally() {
        levelTallyScreen.ZeroTally();
    }

    /// <summary>
    /// initState is added first, so it becomes the current state. From it, DeathRedTransition leads
    /// to the dead splat and StartTransition to a normal splat. A normal splat can move to the dead
    /// one or, when its timer expires, back into itself.
    /// </summary>
    void InitFSM() {
        attackFsm = new FSMSystem<GameUserInterface>();

        initState = new InitState();
        BloodSplatState bss = new BloodSplatState();
        BloodSplatDeadState bsds = new BloodSplatDeadState();

        attackFsm.AddState(initState);
        attackFsm.AddState(bss);
        attackFsm.AddState(bsds);

        initState.AddTransition(DeathRedTransition, bsds);
        initState.AddTransition(StartTransition, bss);

        bss.AddTransition(DeathRedTransition, bsds);
        // The self-transition runs DoBeforeLeaving and DoBeforeEntering again. While startBlood
        // stays set, a fresh splat therefore fires again and again, each with a new wait of 0.33
        // to 0.55 s.
        bss.AddTransition(TimerWaitTransition, bss);
    }

    void Start() {
        popupUIActive = true;
        numBars = 0;
        bloodPlane.renderer.enabled = false;
        SwitchCameras(false);
        ShowLifeBars(numBars);
        if (quitButton) quitButton.AddListener(gameObject);
        if (retryButton) retryButton.AddListener(gameObject);
        if (resumeButton) resumeButton.AddListener(gameObject);
        pauseButton.AddListener(gameObject);
        ShowPauseElements(false);
        scoreFont.text = string.Empty;
        // InitFSM runs in Start, so attackFsm exists only from then on; Update touches it only
        // once startBlood is set.
        InitFSM();
        SetGameType(ZombieGameControl.EGameType.EGT_levelBased);
        ShowGameOver(false);
    }

    private class InitState : FSMState<GameUserInterface> {
        
        public override void DoBeforeEntering(GameUserInterface gu) {
            gu.startBlood = false;
            gu.bloodPlane.animation.Stop();
            gu.bloodPlane.renderer.enabled = false;
        }

        public override void DoBeforeLeaving(GameUserInterface gu) {
            
        }
    }

    private class BloodSplatState : FSMState<GameUserInterface> {

        public override void DoBeforeEntering(GameUserInterface gu) {
            gu.sleepWait = Random.Range(0.33f, 0.55f);
            // Screen point (512, 160) is converted through this object's camera to place the
            // particle burst.
            Vector3 pos = gu.camera.ScreenToWorldPoint(new Vector3(512, 160));
            gu.bloodEmitter.transform.position = pos;
            gu.bloodEmitter.Emit(8);
            gu.PlayBlood();
        }

        public override void DoBeforeLeaving(GameUserInterface gu) {
            
        } 
    }

    private class BloodSplatDeadState : FSMState<GameUserInterface> {

        public override void DoBeforeEntering(GameUserInterface gu) {
            // No transitions leave this state, so the red overlay stays until EndBlood resets the
            // FSM.
            gu.PlayBlood(true);
        }

        public override void DoBeforeLeaving(GameUserInterface gu) {
            
        }
    }

}
