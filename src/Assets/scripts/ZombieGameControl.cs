/*
 * Runs a gesture-driven zombie game in Unity: a finite state machine (FSMSystem) moves through
 * init, start, intro, play, kill or lose-a-life, and tally states. It steers a camera along a row
 * of empty proxy objects and attaches pooled Zombie instances to proxies as they enter the view.
 * Each frame, Update first recycles zombies that have left the camera frustum, then fills visible
 * empty proxies, picks the zombie nearest the camera, and finally ticks the FSM. The FSM states
 * read and write shared fields on this component: lives, scores, kill-time limits, the level index
 * and sleepWait. Lifetime stats and achievements live in the nested CGameState and persist through
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ZombieGameControl : MonoBehaviour, ISwitchScreen
{
  /// <summary>
  /// Size of the zombie pool made in InitZombieQ; at most this many zombies can be attached to
  /// proxies at once.
  /// </summary>
  private const int numZombies = 2;
  /// <summary>
  /// Neverending-mode kill window: it starts at 3 s, drops by cKillTimeDelta per zombie, and is
  /// clamped at 0.65 s. Example: (3.0 - 0.65) / 0.025 = 94 zombies before the floor is reached.
  /// </summary>
  private const float cStartKillTimeAllowed = 3.0f;
  private const float cMinKillTimeAllowed = 0.65f;
  private const float cKillTimeDelta = 0.025f;
  /// <summary>
  /// Neverending-mode death-animation time: it starts at 3 s, drops 0.05 s per zombie, and stops at
  /// 0.25 s. The 0.25 s floor is also added as extra kill time when the first gesture is Expand or
  /// Squish.
  /// </summary>
  private const float cStartDeathAnimTimeAllowed = 3.0f;
  private const float cMinDeathAnimTimeAllowed = 0.25f;
  private const float cDeathAnimDelta = 0.05f;
  /// <summary>
  /// Distance between neighbouring proxies along the x axis. Being public, it can be overridden in
  /// the Inspector.
  /// </summary>
  public float zombieXSpacing = 1024.0f;
  /// <summary>
  /// Number of proxies in the line. zombieIndex wraps back to 0 when it reaches this count, and the
  /// camera jumps back to the start of the line.
  /// </summary>
  private const int cNumProxies = 10;
  private const int cPointsPerZombie = 25;
  public MainMenu mainMenuScreen;
  public SettingsMenu settingsMenu;
  public GameUserInterface gameUserInterface;
  public ButtonScript startButton;
  public TextMesh gestureText;
  public TextMesh doGestureText;
  public TextMesh timeText;
  public TextMesh gameIntroText;
  /// <summary>
  /// Drives every game phase. Its states are the nested FSMState classes, wired together in InitFSM
  /// and ticked from Update.
  /// </summary>
  FSMSystem<ZombieGameControl> fsm;
  /// <summary>
  /// Kept as a field so that ForceInitState can jump back to it from EndGame, RestartGame and
  /// StartGame.
  /// </summary>
  InitState initState;
  public GestureFSM gestureFSM;
  public MHRandom rng;
  public int numLives = cNumLives;
  public const int cNumLives = 3;
  public ZombieCamera zombieCamScript;
  public Camera zombieCamera;
  public Transform zombieStartPos;
  public GameObject zombiePrefab;
  Queue<Zombie> zombieQueue;
  List<GameObject> zombieProxyList;  // empty game objects that are placed in a line. Once a proxy object
  public  int zombieIndex;                    // enters our screen, we recycle it from the zombieQueue    
  List<GameObject> zombieOnScreenList;
  /// <summary>
  /// Current window in which the player must finish the gesture. It is lowered by killTimeDelta on
  /// each move to the next zombie.
  /// </summary>
  private float curKillTimeAllowed;
  private float killTimeDelta;
  /// <summary>
  /// Camera speed multiplier used only in neverending mode. It grows by killTimeDelta per zombie,
  /// up to 12.
  /// </summary>
  private float unlimitedCameraVel = 1.0f;
  private float curZombieDeathAnimTime;
  private float deathAnimDelta;
  /// <summary>
  /// Chosen each frame by ClosestToCam while gameActive. PlayState attacks with it, and the
  /// transition predicates read its Dead, GettingAttacked and Attacked flags.
  /// </summary>
  public Zombie closestZombie;
  public Zombie oldclosestZombie;
  /// <summary>
  /// Indexed by the integer value of GestureFSM.EGesture in DisplayGesture, so the array order must
  /// match the enum values.
  /// </summary>
  public SpriteGameObject[] gestureSprites;
  public SpriteGameObject shakeSprite;
  public SpriteGameObject wrongGestureSprite;
  public SpriteGameObject achievementSprite;
  public TextMesh highScoreText;
  public TextMesh highKilledText;
  public TextMesh birdsKilledText;
  public ParticleSystem bloodEmitter, bigBloodSplatEmitter;
  public SpriteGameObject[] achieveObjectArr;
  public Material zombieHeadBaseMaterial, zombieShirtBaseMaterial, zombieLegsBaseMaterial;
  /// <summary>
  /// Parallel arrays, all indexed by the same value from RandomZombieMaterial (0 to 3), so each
  /// array needs at least four entries.
  /// </summary>
  public Material[] zombieHeadMaterialSwaps, zombieShirtMaterialSwaps, zombieLegsMaterialSwaps;
  public Bird bird;
  goMove goMove;

  public TimeLeftMeter timeLeftMeter;

  public SoundMgr soundMgr;
// ---- Level based game variables ---- //
  public enum EGameType  {
    EGT_levelBased = 0,   // down count the number of zombies
    EGT_neverending
  };
  public EGameType gameType = EGameType.EGT_levelBased;
  /// <summary>
  /// Counts across all levels of the current run. InitState resets it, and the tally screens show
  /// it.
  /// </summary>
  int zombiesKilled = 0;        // killed in this game
  public int curLevel = 0;
  int curScore = 0;             // the total show on screen
  int curLevelScore = 0;        // the score for this level only
  /// <summary>
  /// Kills in the current level only. IntroState resets it. DoneWithLevel, UpdateMeter and the boss
  /// check in PlayState compare it with zombieCount.
  /// </summary>
  int levelZombiesKilled = 0;
  int highScorePoints;
  int highScoreZombiesKilled;
  public struct SLevelDesc 
  {
    public int zombieCount;
    public float cameraVelMultiplier;
    public float minTime;
    public float maxTime;
    public float minDeathAnimTime;
    public float maxDeathAnimTime;
    public int bossGestureRepeatCount;
    public GestureFSM.EGesture bossGestureRepeat;
    public GestureFSM.EGesture bossGestureFinal;

    public SLevelDesc(int zombiesToKill, float camVelMultiplier, float minTime, float maxTime, float minAnimTime, float maxAnimTime,
        int bossGestureRepeatCount, GestureFSM.EGesture bossGestureRepeat, GestureFSM.EGesture bossGestureFinal)
    {
      this.zombieCount = zombiesToKill;
      this.cameraVelMultiplier = camVelMultiplier;
      this.minTime = minTime;
      this.maxTime = maxTime;
      this.minDeathAnimTime = minAnimTime;
      this.maxDeathAnimTime = maxAnimTime;
      this.bossGestureRepeatCount = bossGestureRepeatCount;
      this.bossGestureRepeat = bossGestureRepeat;
      this.bossGestureFinal = bossGestureFinal;
    }
  }   
  /// <summary>
  /// One entry per level, indexed by curLevel. minTime/maxTime bound the kill window and the next
  /// two bound the death-animation time. A boss repeat count of 0 means no boss zombie. The last
  /// level is levelDesc.Length - 1, which TallyLevelGameCompleteTrans checks.
  /// </summary>
  SLevelDesc[] levelDesc = new SLevelDesc[] {
    /*   zomcount   velMult  mintime maxtime  min/max  boss-gest count bossGest        bossFinalGest*/
      new SLevelDesc(5, 1f, 1.5f, 3.0f, 1.5f, 1.75f, 5, GestureFSM.EGesture.EG_Tap, GestureFSM.EGesture.EG_Slash),
      new SLevelDesc(10, 1.5f, 1.5f, 3.0f, 1.5f, 1.75f, 0, GestureFSM.EGesture.EG_None, GestureFSM.EGesture.EG_None),
      new SLevelDesc(15, 2.5f, 1.5f, 3.0f, 1.5f, 1.75f, 0, GestureFSM.EGesture.EG_None, GestureFSM.EGesture.EG_None),
      new SLevelDesc(20, 3.5f, 1.5f, 3.0f, 1.25f, 1.5f, 5, GestureFSM.EGesture.EG_Slash, GestureFSM.EGesture.EG_Slash),
      new SLevelDesc(30, 4.5f, 1.5f, 3.0f, 1f, 1.5f, 5, GestureFSM.EGesture.EG_Tap, GestureFSM.EGesture.EG_Slash),
      new SLevelDesc(50, 5f, 1f, 2.25f, 1.0f, 1.25f, 8, GestureFSM.EGesture.EG_Slash, GestureFSM.EGesture.EG_Tap),
      new SLevelDesc(60, 5.5f, 1.25f, 2.25f, 0.8f, 1.1f, 8, GestureFSM.EGesture.EG_Tap, GestureFSM.EGesture.EG_Slash),
      new SLevelDesc(70, 6f, 1f, 2f, 0.7f, 1f, 8, GestureFSM.EGesture.EG_Tap, GestureFSM.EGesture.EG_Expand),
      new SLevelDesc(80, 6.5f, 0.75f, 2f, 0.5f, 0.85f, 8, GestureFSM.EGesture.EG_Slash, GestureFSM.EGesture.EG_Expand),
      new SLevelDesc(90, 7f, 0.75f, 1.5f, 0.5f, 0.65f, 10, GestureFSM.EGesture.EG_Tap, GestureFSM.EGesture.EG_Squish),
      new SLevelDesc(100, 8f, 0.65f, 1.25f, 0.4f, 0.5f, 10, GestureFSM.EGesture.EG_Slash, GestureFSM.EGesture.EG_Squish),
      new SLevelDesc(125, 10f, 0.65f, 1.1f, 0.25f, 0.35f, 10, GestureFSM.EGesture.EG_Tap, GestureFSM.EGesture.EG_Expand)
  };

  /// <summary>
  /// Neverending-mode boss zombies pick one of these at random as the number of repeated gestures
  /// before the final blow.
  /// </summary>
  int[] bossHitCounts = new int[] { 5, 8, 10 };    // For neverending play 

  // ---- Achievements ---- //
  public enum EAchievements { EA_10Slashes = 0,
                              EA_50Burst,
                              EA_50Kills,
                              EA_80Hits,
                              EA_100Kills,
                              EA_500Kills, 
                              EA_KilledByFirstShake, 
                              EA_NoLifeLost, 
                              EA_Last
  };

  public delegate void AchievementDelegate();

  /// <summary>
  /// Tracks lifetime statistics and achievements, persists them in PlayerPrefs, and mirrors them
  /// into the high-score text meshes and achievement sprites. The game* fields count within one
  /// game only and are cleared by ClearGameVars.
  /// </summary>
  public class CGameState  {
    public int gamesPlayed;
    public int zombiesKilledUnlimited;        // most zombies ever killed in Neverending / Unlimited game
    public int zombiesKilled;                 // total zombies killed across all games.
    public int zombieBirdsKilled;
    public int zombiesKilledInARow;
    public int slashKills, burstKills, squishKills, hitKills;
    public int highestScore;

    // achievements
    public bool[] achievementArr = new bool[(int)EAchievements.EA_Last];

    /// <summary>
    /// Per-game counters. KilledZombie and AttackedByZombie reset each other's streak: a kill
    /// zeroes attacks-in-a-row, and an attack zeroes kills-in-a-row.
    /// </summary>
    int gameKilledInRow;
    int gameAttackedInRow;
    int gameZombiesKilled;
    TextMesh highScoreText;
    TextMesh highKilledText;
    TextMesh birdsKilledText;
    SpriteGameObject[] achieveObjectArr;


    AchievementDelegate achievementCB;

    public CGameState(AchievementDelegate achievementCB, TextMesh highScoreText, TextMesh highKilledText, 
        TextMesh birdsKilledText, SpriteGameObject[] achieveObjectArr)  {
      this.highScoreText = highScoreText;
      this.highKilledText = highKilledText;
      this.birdsKilledText = birdsKilledText;
      this.achieveObjectArr = achieveObjectArr;
      // Load runs before achievementCB is assigned, so loading never triggers the achievement
      // callback.
      Load();
      if (achievementCB != null)
        this.achievementCB += achievementCB;
    }
    /// <summary>
    /// With savePrefs false, this only refreshes the on-screen text. The gameplay calls use false,
    /// and only the application pause, focus and quit handlers write PlayerPrefs with true.
    /// </summary>
    public void Save(bool savePrefs = false)    {
      if (savePrefs)  {
        PlayerPrefs.SetInt("gamesPlayed", gamesPlayed);
        PlayerPrefs.SetInt("zombiesKilledUnlimited", zombiesKilledUnlimited);
        PlayerPrefs.SetInt("zombiesKilled", zombiesKilled);
        PlayerPrefs.SetInt("zombieBirdsKilled", zombieBirdsKilled);
        PlayerPrefs.SetInt("zombiesKilledInARow", zombiesKilledInARow);
        PlayerPrefs.SetInt("slashKills", slashKills);
        PlayerPrefs.SetInt("burstKills", burstKills);
        PlayerPrefs.SetInt("hitKills", hitKills);
        PlayerPrefs.SetInt("highestScore", highestScore);
        PlayerPrefs.SetInt("squishKills", squishKills);

        // The PlayerPrefs key for each achievement is the enum member's name, so renaming a member
        // orphans its saved value.
        for (EAchievements ea = EAchievements.EA_10Slashes; ea < EAchievements.EA_Last; ea++)  {
          PlayerPrefs.SetInt(ea.ToString(), achievementArr[(int)ea] ? 1 : 0);
        }
      }
      UpdateScoreText();
    }

    /// <summary>
    /// Every missing key falls back to 0 (or false for achievements), so a first run starts with
    /// empty stats.
    /// </summary>
    public void Load()    {
      gamesPlayed = PlayerPrefs.GetInt("gamesPlayed", 0);
      zombiesKilledUnlimited = PlayerPrefs.GetInt("zombiesKilledUnlimited", 0);
      zombieBirdsKilled = PlayerPrefs.GetInt("zombieBirdsKilled", 0);
      zombiesKilledInARow = PlayerPrefs.GetInt("zombiesKilledInARow", 0);
      zombiesKilled = PlayerPrefs.GetInt("zombiesKilled", 0);
      slashKills = PlayerPrefs.GetInt("slashKills", 0);
      burstKills = PlayerPrefs.GetInt("burstKills", 0);
      hitKills = PlayerPrefs.GetInt("hitKills", 0);
      highestScore = PlayerPrefs.GetInt("highestScore", 0);
      squishKills = PlayerPrefs.GetInt("squishKills", 0);
      for (EAchievements ea = EAchievements.EA_10Slashes; ea < EAchievements.EA_Last; ea++)  {
        achievementArr[(int)ea] = PlayerPrefs.GetInt(ea.ToString(), 0) != 0;
      }
      UpdateScoreText();
    }

    void UpdateScoreText()  {
      highScoreText.text = highestScore.ToString();
      highKilledText.text = zombiesKilledUnlimited.ToString();
      birdsKilledText.text = zombieBirdsKilled.ToString();
      // Sprite visibility is updated only when exactly one sprite exists per achievement (EA_Last,
      // which is 8). Otherwise the sprites are left untouched.
      if (achieveObjectArr.Length == (int)EAchievements.EA_Last)  {
        for (EAchievements ea = EAchievements.EA_10Slashes; ea < EAchievements.EA_Last; ea++)  {
          achieveObjectArr[(int)ea].Visible = achievementArr[(int)ea];
        }
      }
    }

    /// <summary>
    /// Each achievement fires at most once. A repeat call for one already earned neither refreshes
    /// the display nor invokes the callback.
    /// </summary>
    public void RecordAchievement(EAchievements ach)  {
      if (!achievementArr[(int)ach])  {
        achievementArr[(int)ach] = true;
        Save(false);
        if (achievementCB != null)
          achievementCB();
      }
    }

    public void ClearGameVars() {
      gameZombiesKilled = 0;
      gameKilledInRow = 0;
      gameAttackedInRow = 0;
    }

    // returns true if new highscore.
    public bool SetScore(int score) {
      // Strictly greater: equalling the stored best does not count as a new high score.
      bool isHighscore = score > highestScore;
      if (isHighscore) {
        highestScore = score;
      }
      Save(false);
      return isHighscore;
    }

    public void KilledBird()  {
      zombieBirdsKilled++;
      Save(false);
    }

    /// <summary>
    /// Called once per zombie kill with the gesture that landed the final blow.
    /// </summary>
    public void KilledZombie(GestureFSM.EGesture gesture, EGameType gameType)  {
      gameAttackedInRow = 0;
      gameKilledInRow++;
      zombiesKilled++;
      gameZombiesKilled++;
      // The best single-game kill count is recorded only for neverending games.
      if (gameType == EGameType.EGT_neverending && gameZombiesKilled > zombiesKilledUnlimited)   {
        zombiesKilledUnlimited = gameZombiesKilled;
      }


      // The else-if chain records only the highest band reached in this call. Because
      // zombiesKilled rises by one per call, the 50 and 100 awards are normally earned on the way
      // up.
      if (zombiesKilled >= 500) {
        RecordAchievement(EAchievements.EA_500Kills);
      } else if (zombiesKilled >= 100)  {
        RecordAchievement(EAchievements.EA_100Kills);
      } else if (zombiesKilled >= 50) {
        RecordAchievement(EAchievements.EA_50Kills);
      }

      if (gameKilledInRow > zombiesKilledInARow)  {
        zombiesKilledInARow = gameKilledInRow;
      }
      // Squish kills are counted but carry no achievement. Gestures not listed here change no
      // per-gesture counter.
      switch(gesture) {
        case GestureFSM.EGesture.EG_Slash:
          slashKills++;
          if (slashKills >= 10) {
            RecordAchievement(EAchievements.EA_10Slashes);
          }
          break;
        case GestureFSM.EGesture.EG_Tap:
          hitKills++;
          if (hitKills >= 80) {
            RecordAchievement(EAchievements.EA_80Hits);
          }
          break;
        case GestureFSM.EGesture.EG_Expand:
          burstKills++;
          if (burstKills >= 50) {
            RecordAchievement(EAchievements.EA_50Burst);
          }
          break;
        case GestureFSM.EGesture.EG_Squish:
          squishKills++;
          break;
      }
      Save(false);
    }

    public void AttackedByZombie()  {
      gameKilledInRow = 0;
      gameAttackedInRow++;
      // Reaching cNumLives (3) attacks without a kill in between earns EA_KilledByFirstShake.
      // AttackedByZombie is called once per life lost.
      if (gameAttackedInRow >= cNumLives)  {
        RecordAchievement(EAchievements.EA_KilledByFirstShake);
      }
    }

    // record this achievement if game completed by player.
    public void LevelsCompletedNoLivesLost()  {
      RecordAchievement(EAchievements.EA_NoLifeLost);
    }
  }
  CGameState gameState;

  // ---- Gestures ---- //
  GestureFSM.EGesture desiredGesture;
  /// <summary>
  /// Shows and animates the gesture's prompt sprite, then plays a matching voice or effect sound.
  /// Gestures not listed in the switch pass string.Empty to PlaySound.
  /// </summary>
  public void DisplayGesture(GestureFSM.EGesture gest)
  {
    gestureSprites[(int)gest].Visible = true;
    gestureSprites[(int)gest].animation.Play();

    string s = string.Empty;
    switch (gest)  
    {
      case GestureFSM.EGesture.EG_Expand:
          s = "burst_voice";
          break;
      case GestureFSM.EGesture.EG_Slash:
          s = "slash_voice";
          break;
      case GestureFSM.EGesture.EG_Squish:
          s = "squish_voice";
          break;
      case GestureFSM.EGesture.EG_Tap:
          s = "hit_voice";
          break;
      case GestureFSM.EGesture.EG_5_Taps:
        s = "5hits_sfx";
        break;
      case GestureFSM.EGesture.EG_8_Taps:
        s = "8hits_sfx";
        break;
      case GestureFSM.EGesture.EG_10_Taps:
        s = "10hits_sfx";
        break;
      case GestureFSM.EGesture.EG_5_Slashes:
        s = "5slashes_sfx";
        break;
      case GestureFSM.EGesture.EG_8_Slashes:
        s = "8slashes_sfx";
        break;
      case GestureFSM.EGesture.EG_10_Slashes:
        s = "10slashes_sfx";
        break;
    }
    soundMgr.PlaySound(s, false, 1f, 1f);     
  }


  // ---- FSM ---- //
  class InitState : FSMState<ZombieGameControl>
  {
    public InitState() { }

    /// <summary>
    /// Resets the run back to a pre-game state.
    /// </summary>
    public override void DoBeforeEntering(ZombieGameControl gc) {
      // curLevel must be 0 before SetIntroText and UpdateMeter index levelDesc. After the final
      // level, TallyLevelState leaves curLevel at levelDesc.Length.
      gc.curLevel = 0;
      gc.EnableBird(false);
      
      gc.ResetZombies();
      gc.gameUserInterface.ShowUI(true, true, true);
      gc.SetIntroText(false);
      gc.gameUserInterface.EndBlood();
      gc.gameUserInterface.ShowGameOver(false);
      gc.gameUserInterface.ShowGameOverZombiesKilled(0, false);
      gc.curScore = 0;
      gc.zombieIndex = 0;
      gc.zombiesKilled = 0;
      gc.ShowHideGestureSprites(false);
      gc.HideAchievementText();
      gc.UpdateUserInterface();
      gc.gameUserInterface.SetGameType(gc.gameType);
      gc.gameActive = false;
      // This must come after SetIntroText, which always turns the meter on.
      gc.timeLeftMeter.Show = false;
      gc.gameUserInterface.ZeroTally();
    }
    public override void DoBeforeLeaving(ZombieGameControl gc) {
    }
  }

  public bool start = false;
  public bool gameActive = false;
  /// <summary>
  /// Waits for StartGame to set start. Leaving this state clears start, marks the game active, so
  /// Update begins spawning zombies, and starts the gameplay music.
  /// </summary>
  class StartState : FSMState<ZombieGameControl> {
    public StartState() { }
    public override void DoBeforeEntering(ZombieGameControl gc) {
      gc.SetLives(cNumLives);
      gc.gameState.ClearGameVars();
      gc.levelZombiesKilled = 0;
      gc.gameUserInterface.SetGameType(gc.gameType);
      gc.gameUserInterface.ShowGameOver(false);
    }
    public override void DoBeforeLeaving(ZombieGameControl gc)  {
      gc.start = false;
      gc.gameActive = true;
      gc.soundMgr.PlayStream("gameplay_music.mp3");
      gc.EnableBird(true);
    }
  }

  class IntroState : FSMState<ZombieGameControl>
  {
    public IntroState() { }

    public override void DoBeforeEntering(ZombieGameControl gc)
    {
      // Stopping before playing restarts the camera intro from its first frame.
      // CameraDoneAnimTrans moves on to PlayState once it finishes.
      gc.zombieCamScript.animation.Stop();
      gc.zombieCamScript.animation.Play();            // intro animation.
      gc.zombieIndex = 0;
      gc.curLevelScore = 0;
      gc.levelZombiesKilled = 0;
      if (gc.gameType == EGameType.EGT_levelBased)  {
        gc.curKillTimeAllowed = gc.levelDesc[gc.curLevel].maxTime;
        gc.curZombieDeathAnimTime = gc.levelDesc[gc.curLevel].maxDeathAnimTime;
        // Spreads the drop from maxTime to minTime over the level's zombies. Example, level 0:
        // (3.0 - 1.5) / 5 = 0.3 s, so the windows run 3.0, 2.7, 2.4, 2.1, 1.8.
        gc.killTimeDelta = (gc.levelDesc[gc.curLevel].maxTime - gc.levelDesc[gc.curLevel].minTime) / gc.levelDesc[gc.curLevel].zombieCount;
        gc.deathAnimDelta = (gc.levelDesc[gc.curLevel].maxDeathAnimTime - gc.levelDesc[gc.curLevel].minDeathAnimTime) / gc.levelDesc[gc.curLevel].zombieCount;
      }
      else  {
        // Neverending mode ignores levelDesc timings and uses the fixed start values and deltas.
        gc.curKillTimeAllowed = cStartKillTimeAllowed;
        gc.curZombieDeathAnimTime = cStartDeathAnimTimeAllowed;
        gc.killTimeDelta = cKillTimeDelta;
        gc.deathAnimDelta = cDeathAnimDelta;
        gc.unlimitedCameraVel = 1.0f;
      }
      gc.SetIntroText(true);
    }
    public override void DoBeforeLeaving(ZombieGameControl gc) {
      gc.SetIntroText(false);
    }
  }

  class PlayState : FSMState<ZombieGameControl>
  {
    public PlayState() { }

    /// <summary>
    /// Builds the gesture sequence for the closest zombie and starts its attack.
    /// </summary>
    public override void DoBeforeEntering(ZombieGameControl gc)
    {
      gc.EnableBird(true);
      gc.gameUserInterface.EndBlood();
      gc.oldclosestZombie = gc.closestZombie;
      // A random gesture from the rng, cast to EGesture. It is replaced when a boss sequence is
      // chosen.
      gc.desiredGesture = (GestureFSM.EGesture)gc.rng.Range(1, 5);

      // In the editor only Tap or Slash is requested.
      if (Application.isEditor) {
        gc.desiredGesture = gc.rng.Range(0, 50) > 24 ? GestureFSM.EGesture.EG_Tap : GestureFSM.EGesture.EG_Slash;
      }

      List<GestureFSM.EGesture> gestList = new List<GestureFSM.EGesture>();
      // True for the last zombie of a level that has a boss. In neverending play curLevel stays 0,
      // so this also fires once, when levelZombiesKilled is 4.
      bool lastZombie = (gc.levelZombiesKilled == (gc.levelDesc[gc.curLevel].zombieCount - 1)) && (gc.levelDesc[gc.curLevel].bossGestureRepeatCount > 0);
      bool doBossGesture = lastZombie;
      if (gc.gameType == EGameType.EGT_neverending) {
        // Besides the check above, neverending play also makes a boss of any zombie when the roll
        // exceeds 95.
        doBossGesture = doBossGesture || gc.rng.Range(0, 100) > 95;
      }
      if (doBossGesture) {
        if (gc.gameType == EGameType.EGT_neverending) {
          // Neverending bosses pick Tap or Slash at random for both the repeated gesture and the
          // final gesture.
          GestureFSM.EGesture gestA = gc.rng.Range(0, 100) >= 50 ? GestureFSM.EGesture.EG_Tap : GestureFSM.EGesture.EG_Slash;
          GestureFSM.EGesture gestB = gc.rng.Range(0, 100) >= 50 ? GestureFSM.EGesture.EG_Tap : GestureFSM.EGesture.EG_Slash;
          int numRepeat = gc.rng.Range(0, gc.bossHitCounts.Length);
          for (int i = 0; i < gc.bossHitCounts[numRepeat]; i++)  {
            gestList.Add(gestA);
          }
          gestList.Add(gestB);
        }
        else  {
          // Level bosses use the table. Example, level 0: Tap five times, then Slash, giving six
          // gestures.
          GestureFSM.EGesture tmpGest = gc.levelDesc[gc.curLevel].bossGestureRepeat;
          for (int i = 0; i < gc.levelDesc[gc.curLevel].bossGestureRepeatCount; i++) {
            gestList.Add(tmpGest);
          }
          if (gc.levelDesc[gc.curLevel].bossGestureFinal != GestureFSM.EGesture.EG_None) {
            gestList.Add(gc.levelDesc[gc.curLevel].bossGestureFinal);
          }
        }
      } else {
        gestList.Add(gc.desiredGesture);
      }

      GestureFSM.EGesture[] gestureArr = gestList.ToArray();
      // The final gesture is the killing blow and is the one credited in CGameState.KilledZombie.
      gc.desiredGesture = gestureArr[gestureArr.Length - 1];    // the blow that kills it
      float extraTime = 0;
      // A sequence that opens with Expand or Squish gets an extra 0.25 s of kill time.
      if (gestureArr[0] == GestureFSM.EGesture.EG_Expand ||
          gestureArr[0] == GestureFSM.EGesture.EG_Squish) {
        extraTime = cMinDeathAnimTimeAllowed;
      }
      gc.closestZombie.DoAttack(gc, gestureArr, gc.timeText, gc.curKillTimeAllowed + extraTime, gc.curZombieDeathAnimTime);
      if (gc.doGestureText)
        gc.doGestureText.text = string.Join(" ", gestList.ConvertAll(g => g.ToString()).ToArray());
    }
    public override void DoBeforeLeaving(ZombieGameControl gc) {
      gc.sleepWait = 2.0f;
    }

    public override void Update(ZombieGameControl gc) {
    }
  }


  class DieState : FSMState<ZombieGameControl> {
    public DieState() { }
    public override void DoBeforeEntering(ZombieGameControl gc) {
      gc.EnableBird(false);
    }
    public override void DoBeforeLeaving(ZombieGameControl gc) {
      gc.sleepWait = 2.0f;
    }
  }

  class TallyDiedState : FSMState<ZombieGameControl>
  {
    public TallyDiedState() { }

    public override void DoBeforeEntering(ZombieGameControl gc) {
      gc.soundMgr.StopSound("heartb_sfx");
      gc.EnableBird(false);
      gc.shakeSprite.Visible = false;
      gc.gameUserInterface.StartBlood(true);
      gc.gameUserInterface.ShowUI(false, true, false);
      gc.gameUserInterface.ShowGameOver(true);
      gc.soundMgr.PlaySound("Gameover_voice", false, 1f, 1f);     
      if (gc.doGestureText)
        gc.doGestureText.text = gc.zombiesKilled.ToString() + " Zombies Killed!";
      gc.sleepWait = 8.0f;
    }

    public override void DoBeforeLeaving( ZombieGameControl gc)
    {
      gc.EndGame();
    }
  }

  class TallyLevelState : FSMState<ZombieGameControl>  {
    int totalScore;
    public TallyLevelState() { }

    public override void DoBeforeEntering(ZombieGameControl gc)   {
      // The level score is multiplied by the lives left and added to the running total. Example: 5
      // kills give curScore 125 and curLevelScore 125, and with 3 lives the total is 125 + 125 * 3
      // = 500.
      totalScore = gc.curScore + gc.curLevelScore * gc.numLives;
      bool highScore = gc.gameState.SetScore(totalScore);
      gc.gameUserInterface.TallyLevel(true, totalScore, gc.curScore, gc.numLives, gc.curLevel, highScore);
      if (gc.doGestureText)
        gc.doGestureText.text = gc.zombiesKilled.ToString() + " Zombies Killed!";
      gc.sleepWait = 5.0f;
    }
    public override void DoBeforeLeaving(ZombieGameControl gc) {
      gc.curScore = totalScore;
      gc.UpdateUserInterface();
      gc.gameUserInterface.TallyLevel(false, 0, 0, 0, 0, false);
      // Advances to the next level. IntroState then reads levelDesc at the new index.
      gc.curLevel++;
    }
  }


  class TallyLevelFinishedGameState : FSMState<ZombieGameControl>  {
    int totalScore;
    public TallyLevelFinishedGameState() { }

    public override void DoBeforeEntering(ZombieGameControl gc)    {
      // The no-life-lost achievement is recorded only when every life remains at the end of the
      // final level.
      if (gc.numLives == ZombieGameControl.cNumLives)  {
        gc.gameState.LevelsCompletedNoLivesLost();
      }
      gc.soundMgr.StopSound("heartb_sfx");
      gc.EnableBird(false);
      gc.gameUserInterface.StartBlood(true);
      gc.gameUserInterface.ShowAllLevelsComplete(true);
      gc.sleepWait = 5.0f;
    }
    public override void DoBeforeLeaving(ZombieGameControl gc) {
      gc.gameUserInterface.ShowAllLevelsComplete(false);
      gc.gameUserInterface.EndBlood();
      gc.EndGame();
    }
  }

  class TallyZombiesKilledState : FSMState<ZombieGameControl>
  {
    public TallyZombiesKilledState() {}

    public override void DoBeforeEntering( ZombieGameControl gc)  {
      gc.soundMgr.StopSound("heartb_sfx");
      gc.shakeSprite.Visible = false;
      gc.gameUserInterface.ShowUI(false, false, false); 
      gc.gameUserInterface.StartBlood(true);
      gc.gameUserInterface.ShowGameOverZombiesKilled(gc.zombiesKilled, true);
      gc.soundMgr.PlaySound("Gameover_voice", false, 1f, 1f);     
      gc.sleepWait = 8.0f;
    }

    public override void DoBeforeLeaving( ZombieGameControl gc)
    {
      gc.EndGame();
    }
  }

  class GotoNextZombieState : FSMState<ZombieGameControl>
  {
    public GotoNextZombieState() { }

    public override void DoBeforeEntering(ZombieGameControl gc)
    {
      gc.ShowHideGestureSprites(false);     // hide gesture sprites when move to next zombie.
      // Shortens the next kill window and death animation, then clamps them to the level's
      // minimums or, in neverending mode, to the fixed floors.
      gc.curKillTimeAllowed -= gc.killTimeDelta;

      gc.curZombieDeathAnimTime -= gc.deathAnimDelta;
      // Read even in neverending mode, where curLevel stays 0. It is then replaced by
      // unlimitedCameraVel.
      float cameraMovementMultiplier = gc.levelDesc[gc.curLevel].cameraVelMultiplier;
      if (gc.gameType == EGameType.EGT_levelBased)  {
        if (gc.curKillTimeAllowed < gc.levelDesc[gc.curLevel].minTime) {
          gc.curKillTimeAllowed = gc.levelDesc[gc.curLevel].minTime;
        }
        if (gc.curZombieDeathAnimTime < gc.levelDesc[gc.curLevel].minDeathAnimTime) {
          gc.curZombieDeathAnimTime = gc.levelDesc[gc.curLevel].minDeathAnimTime;
        }
   
      }
      else  {
        if (gc.curKillTimeAllowed < cMinKillTimeAllowed) {
          gc.curKillTimeAllowed = cMinKillTimeAllowed;
        }
        if (gc.curZombieDeathAnimTime < cMinDeathAnimTimeAllowed) {
          gc.curZombieDeathAnimTime = cMinDeathAnimTimeAllowed;
        }
        // The camera speed grows by the kill-time delta, not a separate one. Example: starting at
        // 1.0 with +0.025 per zombie, it reaches the cap of 12 after 440 zombies.
        gc.unlimitedCameraVel = gc.unlimitedCameraVel + gc.killTimeDelta;      // make camera move faster each time.
        if (gc.unlimitedCameraVel > 12) {
          gc.unlimitedCameraVel = 12;
        }
        cameraMovementMultiplier = gc.unlimitedCameraVel;
      }

      // Recycle the zombies that have passed beyond our view.
      gc.zombieIndex++;
      const float cAttackingZombieVelocity = 2048;
      // After the tenth proxy, the camera teleports to one spacing before proxy 0 and then travels
      // to it. Zombies left behind fall out of view and are recycled by CheckNotInCam.
      if (gc.zombieIndex >= ZombieGameControl.cNumProxies)
      {
        gc.zombieIndex = 0;
        Vector3 cp = gc.zombieCamScript.transform.position;
        cp.x = gc.zombieProxyList[0].transform.position.x - gc.zombieXSpacing;
        gc.zombieCamScript.transform.position = cp;
      }
      // MoveTo sets the camera moving. CameraDoneMovingTrans returns to PlayState when Moving
      // clears.
      gc.zombieCamScript.MoveTo(gc.zombieProxyList[gc.zombieIndex].transform.position, cAttackingZombieVelocity * cameraMovementMultiplier);
    }

    public override void DoBeforeLeaving(ZombieGameControl gc) {
    }

  }

  class RemoveALifeState : FSMState<ZombieGameControl>
  {
    public RemoveALifeState() { }

    public override void DoBeforeEntering(ZombieGameControl gc)
    {
      // remove a life
      gc.EnableBird(false);
      // Counts the hit for the attacked-in-a-row achievement.
      gc.gameState.AttackedByZombie();
      gc.sleepWait = 5.0f;
      gc.gameUserInterface.StartBlood(false);
      // Lives never go below 0. Dropping to one life starts a looping heartbeat, which the tally
      // states and EndGame stop.
      gc.numLives--;
      if (gc.numLives <= 0)   {
        gc.numLives = 0;
      }
      else if (gc.numLives == 1)   {
        gc.soundMgr.PlaySound("heartb_sfx", true, 1f, 1f);                // looping heartbeat.
      }
      gc.SetLives(gc.numLives);
    }

    public override void DoBeforeLeaving( ZombieGameControl gc )
    {
      gc.gameUserInterface.EndBlood();
    }
  }

  class KilledTheZombieState : FSMState<ZombieGameControl>
  {
    public KilledTheZombieState() {}

    public override void DoBeforeEntering( ZombieGameControl gc)  {
      // Each kill adds cPointsPerZombie (25) to both the run score and the level score, then
      // records the stat and updates the high score right away.
      gc.zombiesKilled++;
      gc.levelZombiesKilled++;
      gc.curScore += cPointsPerZombie;
      gc.curLevelScore += cPointsPerZombie;
      gc.UpdateUserInterface();
      gc.gameState.KilledZombie(gc.desiredGesture, gc.gameType);
      gc.gameState.SetScore(gc.curScore);
      gc.UpdateMeter();
    }

    public override void DoBeforeLeaving( ZombieGameControl gc)
    {
    }
  }
  
  private bool AlwaysTrans() {
    return true;
  }

  bool DoneWithLevel() {
    // Only level-based games end a level. Neverending games keep cycling through
    // GotoNextZombieState.
    return levelZombiesKilled >= levelDesc[curLevel].zombieCount && gameType == EGameType.EGT_levelBased;
  }

  GestureFSM.EGesture[] BossGesture() {
    return null;
  }

  bool TimerWaitTransition() {
    // Counts sleepWait down by the frame time on every evaluation. States set sleepWait on entry,
    // for example 8 s for the game-over tally.
    sleepWait -= Time.deltaTime;
    return sleepWait < 0.0f;
  }

  bool DeadTransition() {
    return (numLives <= 0);
  }

  bool StartTransition()  {
    return start;
  }

  bool CameraDoneAnimTrans() {
    return !zombieCamScript.animation.isPlaying;
  }

  bool CameraDoneMovingTrans() {
    return !zombieCamScript.Moving;
  }

  bool TallyLevelDoneTrans() {
    return gameUserInterface.DoneTallying;
  }

  bool TallyLevelGameCompleteTrans()  {
    // Both this and TallyLevelDoneTrans are true after the final level's tally. This one is added
    // first in InitFSM so that it takes that path.
    return gameUserInterface.DoneTallying && curLevel == levelDesc.Length - 1;
  }

  bool ZombieDeadTransition()  {
    if (closestZombie)  {
      return closestZombie.Dead;
    }
    return false;
  }

  bool ZombieAttackedWeBrokeAwayTransition()  {
    if (closestZombie)   {
      return closestZombie.GettingAttacked;
    }
    return false;
  }

  bool ZombieAttackingUsAndNoLastLife()  {
    if (closestZombie)  {
      // This is a subset of ZombieAttackedWeBrokeAwayTransition, and both lead to
      // RemoveALifeState.
      return closestZombie.GettingAttacked && numLives == 1;
    }
    return false;
  }

  bool StillAliveTrans()  {
    // Unlike the other zombie predicates, this does not check closestZombie for null.
    return closestZombie.Attacked;
  }

  bool NotStillAliveTrans()  {
    return numLives <= 0;
  }

  bool NotStillAliveKillAllTrans()  {
    return NotStillAliveTrans() && gameType == EGameType.EGT_neverending;
  }

  void ShowHideGestureSprites(bool vis) {
    foreach (SpriteGameObject sgo in gestureSprites) {
      sgo.Visible = vis;
      sgo.animation.Stop();
    }
    shakeSprite.animation.Stop();
    shakeSprite.Visible = vis;
    wrongGestureSprite.animation.Stop();
    wrongGestureSprite.Visible = vis;
  }

  void HideAchievementText()  {
    achievementSprite.Visible = false;
    achievementSprite.animation.Stop();
  }

  void UpdateUserInterface() {
    gameUserInterface.UpdateScore(curScore, zombiesKilled);
  }

  float sleepWait = 0;
  void AchievementFunction()  {
  }

  void UpdateMeter()  {
    // Zombies left in the current level, or -1 in neverending mode.
    timeLeftMeter.ZombiesRemaining = (gameType == EGameType.EGT_levelBased) ? (levelDesc[curLevel].zombieCount - levelZombiesKilled) : (-1);
  }

  // ---- FSM Init ---- //
  void InitFSM()  {
    // Builds every state and its guarded transitions. Predicates are the private bool methods
    // above, and several states time out through sleepWait.
    fsm = new FSMSystem<ZombieGameControl>();              // Creating the FSM    


    initState = new InitState();
    StartState startState = new StartState();
    IntroState introState = new IntroState();
    PlayState playState = new PlayState();
    DieState dieState = new DieState();
    TallyDiedState tallyDiedState = new TallyDiedState();
    TallyLevelState tallyLevelState = new TallyLevelState();
    TallyZombiesKilledState tallyZombiesKilledState = new TallyZombiesKilledState();
    TallyLevelFinishedGameState tallyLevelFinishedGameState = new TallyLevelFinishedGameState();
    GotoNextZombieState gotoNextZombieState = new GotoNextZombieState();
    RemoveALifeState removeALifeState = new RemoveALifeState();
    KilledTheZombieState killedZombieState = new KilledTheZombieState();       

    fsm.AddState(initState);
    fsm.AddState(startState);
    fsm.AddState(introState);
    fsm.AddState(playState);
    fsm.AddState(dieState);
    fsm.AddState(tallyDiedState);
    fsm.AddState(tallyLevelState);
    fsm.AddState(tallyZombiesKilledState);
    fsm.AddState(gotoNextZombieState);
    fsm.AddState(removeALifeState);
    fsm.AddState(killedZombieState);
    fsm.AddState(tallyLevelFinishedGameState);

    // initState
    initState.AddTransition(AlwaysTrans, startState);

    // startState
    startState.AddTransition(StartTransition, introState);

    // introState
    introState.AddTransition(CameraDoneAnimTrans, playState);

    // playstate
    playState.AddTransition(ZombieDeadTransition, killedZombieState );
    // Losing to a zombie, on any life, goes to the life-removal state.
    playState.AddTransition(ZombieAttackedWeBrokeAwayTransition, removeALifeState);
    playState.AddTransition(ZombieAttackingUsAndNoLastLife, removeALifeState);

    // killedZombieState
    killedZombieState.AddTransition(DoneWithLevel, tallyLevelState);
    // AlwaysTrans guarantees the move on when the level is not yet done, so DoneWithLevel must be
    // added before it.
    killedZombieState.AddTransition(AlwaysTrans, gotoNextZombieState);

    // remove life
    removeALifeState.AddTransition(StillAliveTrans, playState);
    // The kill-all check is added before NotStillAliveTrans. When lives reach zero in neverending
    // mode both are true, so the order of evaluation decides which tally is shown.
    removeALifeState.AddTransition(NotStillAliveKillAllTrans,  tallyZombiesKilledState);
    removeALifeState.AddTransition(NotStillAliveTrans, tallyDiedState);    // died.
    // RemoveALifeState set sleepWait to 5 s on entry. Once it runs out, this transition leads back
    // into the same state.
    removeALifeState.AddTransition(TimerWaitTransition, removeALifeState);  

    // goto next zombie
    gotoNextZombieState.AddTransition(CameraDoneMovingTrans, playState);

    // died
    dieState.AddTransition(AlwaysTrans, tallyDiedState);

    // tally died
    tallyDiedState.AddTransition(TimerWaitTransition, initState);

    // tally level
    tallyLevelState.AddTransition(TallyLevelGameCompleteTrans, tallyLevelFinishedGameState);
    tallyLevelState.AddTransition(TallyLevelDoneTrans, introState);

    // tally zombies killed
    tallyZombiesKilledState.AddTransition(TimerWaitTransition, initState);

    // finished game tally state
    tallyLevelFinishedGameState.AddTransition(TimerWaitTransition, initState);
  }

  // ---- Zombie Grunt ---- //
  void InitZombieQ()    {
    // Pre-creates the zombie pool hidden and wired to the shared sound manager, rng and gesture
    // FSM. Then it lays out the proxies in a line from zombieStartPos. Instances without a Zombie
    // component are not queued.
    zombieQueue = new Queue<Zombie>();
    for (int i = 0; i < numZombies; i++)   {
      GameObject zombieGO = Instantiate(zombiePrefab) as GameObject;
      if (zombieGO)  {
        Zombie grunt = zombieGO.GetComponent<Zombie>();
        if (grunt)  {
          grunt.Init(zombieHeadBaseMaterial, zombieShirtBaseMaterial, zombieLegsBaseMaterial);
          grunt.soundMgr = soundMgr;
          grunt.SetRNG(rng);
          grunt.SetGestureFSM(gestureFSM);
          grunt.SetVisible(false, Zombie.EPose.EPose_All);
          zombieQueue.Enqueue(grunt);
        }
      }
    }

    zombieProxyList = new List<GameObject>();
    for (int i = 0; i < cNumProxies; i++)  {
      GameObject go = new GameObject();
      // Proxy i sits i * zombieXSpacing to the right of the start position. Example: with 1024
      // spacing, proxy 9 is 9216 units away.
      go.transform.position = zombieStartPos.transform.position + Vector3.right * zombieXSpacing * i;
      zombieProxyList.Add(go);
    }
    zombieOnScreenList = new List<GameObject>();
  }

  // ---- Game State ---- //
  void SetLives(int numLives) {
    this.numLives = numLives;
    gameUserInterface.ShowLifeBars(numLives);
  }

  void SetIntroText(bool vis) {
    gameUserInterface.LevelStartText(gameType, curLevel + 1, levelDesc[curLevel].zombieCount, vis);
    // The meter is shown whether vis is true or false.
    timeLeftMeter.Show = true;
    UpdateMeter();
  }

  /// <summary>
  /// Enables the game camera and forces InitState. Its AlwaysTrans leads to StartState, and setting
  /// start lets StartTransition advance into IntroState.
  /// </summary>
  public void StartGame()
  {
    zombieCamera.enabled = true;
    gameUserInterface.SwitchCameras(true);
    gameUserInterface.TallyLevel(false, 0, 0, 0, 0, false);
    ForceInitState();
    start = true;
  }

  /// <summary>
  /// Returns to the main menu: it disables the camera, stops the heartbeat and music, hides gesture
  /// sprites and resets the FSM to InitState.
  /// </summary>
  void EndGame()  {
    zombieCamera.enabled = false;
    gameUserInterface.SwitchCameras(false);
    soundMgr.StopSound("heartb_sfx");
    gameUserInterface.TallyLevel(false, 0, 0, 0, 0, false);
    soundMgr.StopStream();
    mainMenuScreen.DoMenu();
    ClearAnims();
    ForceInitState();
  }

  public void RestartGame()   {
    ClearAnims();
    ForceInitState();
    StartGame();
  }

  private void ClearAnims()  {
    ShowHideGestureSprites(false);
  }

  private void ForceInitState()  {
    fsm.SetCurrentState(initState);
  }


  /// <summary>
  /// Stats are written to PlayerPrefs on pause, on every focus change and on quit.
  /// </summary>
  public void OnApplicationPause(bool paused)  {
    if (paused) {
      gameState.Save(true);
    }
  }

  public void OnApplicationFocus(bool focus)  {
    if (gameState != null)  {
      gameState.Save(true);
    }
  }
 
  public void OnApplicationQuit()  {
    gameState.Save(true);
  }
  // ---- Game Cycle Funcs ---- //
  void Start()
  {
    // Awake has already created gameState by this point, as Unity calls Awake before Start.
    gestureFSM = new GestureFSM();
    gestureFSM.Init(gestureText);
    InitFSM();
    InitZombieQ();
    InitZombieBird();

    // The camera stays off until StartGame or SwitchScreen enables it.
    zombieCamera.enabled = false;     // Set to TRUE when starting up.
  }
  void InitZombieBird()  {
    bird.AddListener(gameObject);
  }
  public void BirdKilled()  {
    gameState.KilledBird();
  }

  void EnableBird(bool enable)  {
    bird.Killable = enable;
  }

  void AchievementAttained()  {
    achievementSprite.Visible = true;
    achievementSprite.animation.Play();
    soundMgr.PlaySound("Ach_sfx", false, 1f, 1f);
  }

  void InitGameState()  {
    gameState = new CGameState(AchievementAttained, highScoreText, highKilledText, birdsKilledText, achieveObjectArr);
  }

  void Awake()  {
    // Creates CGameState here, which loads the saved stats, so OnApplicationFocus finds it ready.
    Application.targetFrameRate = 60;
    if (soundMgr == null) {
      soundMgr = FindObjectOfType(typeof(SoundMgr)) as SoundMgr;
    }
    InitGameState();
  }

  // returns to game menu
  public void QuitGame()    {
    EndGame();
  }

  // switches to the indicated screen, but first enable this object.
  public void SwitchScreen(bool activateUs, ISwitchScreen toSwitchTo)
  {
    // Enabling brings this screen's camera on. Disabling turns it off and hands control to the
    // settings menu.
    if (activateUs)
    {
      // this function is the gateway for the settings menu.
      zombieCamera.enabled = true;
    }
    else
    {
      zombieCamera.enabled = false;
      settingsMenu.SwitchScreen(true, null);
    }
  }

  public void ButtonPressed(ButtonScript bs)
  {
  }

  bool OnScreen(Plane[] planes, Vector3 pos, float radius)  {
    // Bounds takes a size, so the tested box is a cube with an edge of radius centred on pos.
    // Example: 800 extends 400 units each way.
    Bounds b = new Bounds(pos, new Vector3(radius, radius, radius));
    return GeometryUtility.TestPlanesAABB(planes, b);
  }

  /// <summary>
  /// Returns every on-screen zombie to the pool and reinitialises the pooled ones. closestZombie is
  /// cleared until Update picks again.
  /// </summary>
  void ResetZombies()  {
    foreach (GameObject go in zombieOnScreenList)  {
      Zombie z = go.GetComponent<Zombie>();
      PutZombie(z);
    }
    zombieOnScreenList.Clear();

    foreach (Zombie z in zombieQueue)  {
      z.ForceInit();
    }
    closestZombie = null;
  }

  /// <summary>
  /// Returns null when the pool is empty. CheckInCam then leaves the proxy empty.
  /// </summary>
  Zombie GetZombie() {
    Zombie z = null;
    if (zombieQueue.Count > 0) {
      z = zombieQueue.Dequeue();
    } 
    return z;
  }

  /// <summary>
  /// Detaches the zombie from its proxy so that the proxy's childCount drops back to 0 and
  /// CheckInCam can fill it again.
  /// </summary>
  void PutZombie(Zombie z) {
    z.ForceInit();
    zombieQueue.Enqueue(z);
    z.transform.parent = null;
    z.transform.localPosition = Vector3.zero;
    z.SetVisible(false, Zombie.EPose.EPose_All);  
  }

  /// <summary>
  /// Attaches a pooled zombie to each visible proxy that has no child.
  /// </summary>
  void CheckInCam(Plane[] planes) {
    bool earlyOut = false;
    for (int i = 0; i < cNumProxies; i++) {
      GameObject proxyObj = zombieProxyList[i];
      // A proxy with a child already has a zombie.
      if (proxyObj.transform.childCount == 0) {
        Vector3 pos = proxyObj.transform.position;
        if (OnScreen(planes, pos, 800)) {
          earlyOut = true;
          Zombie z = GetZombie();
          if (z) {
            zombieOnScreenList.Add(z.gameObject);
            z.ForceInit();
            // Random materials
            int matRand = RandomZombieMaterial();
            z.SwapMaterials(zombieHeadMaterialSwaps[matRand], zombieShirtMaterialSwaps[matRand], zombieLegsMaterialSwaps[matRand]);
            z.transform.parent = proxyObj.transform;
            // Each zombie gets a random size. x and z share one factor so the zombie's depth and
            // width stay in proportion.
            float rx = Random.Range(0.87f, 1.0f);
            float ry = Random.Range(0.92f, 1.05f);
            z.transform.localScale = new Vector3(rx, ry, rx);
            z.transform.localPosition = Vector3.zero;
            z.SetVisible(true, Zombie.EPose.EPose_Base);
          }
        }
        else {
          // Proxies are ordered left to right, so once a visible empty proxy has been filled, the
          // first empty proxy out of view ends the scan.
          if (earlyOut)  {
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// UnityEngine.Random.Range excludes the maximum for ints, so val runs 0 to 99. This gives
  /// material 0 80% of the time, 1 6%, 2 8% and 3 6%.
  /// </summary>
  int RandomZombieMaterial() {
    int val = Random.Range(0, 100);
    if (val < 80) {
      return 0;
    }
    if (val < 86)
      return 1;
    if (val < 94)
      return 2;

    return 3;
  }

  /// <summary>
  /// Linear scan for the zombie nearest the camera. Returns null when none are on screen.
  /// </summary>
  Zombie ClosestToCam() {
    Zombie closest = null;
    float closestDist = float.MaxValue;
    for (int i = 0; i < zombieOnScreenList.Count; i++) {
      GameObject go = zombieOnScreenList[i];
      Vector3 pos = go.transform.position;
      Vector3 dist = zombieCamScript.transform.position - pos;
      if (dist.magnitude < closestDist) {
        closestDist = dist.magnitude;
        closest = go.GetComponent<Zombie>();
      }
    }
    return closest;
  }

  void CheckNotInCam(Plane[] planes) {
    // Removals are collected and applied after the loop so that the list is not modified while it
    // is being iterated.
    List<GameObject> toDel = new List<GameObject>();
    for (int i = 0; i < zombieOnScreenList.Count; i++) {
      GameObject go = zombieOnScreenList[i];
      Vector3 pos = go.transform.position;
      if (!OnScreen(planes, pos, 800)) {
        toDel.Add(go);
        Zombie z = go.GetComponent<Zombie>();
        PutZombie(z);
      }
    }

    foreach (GameObject go in toDel)  {
      zombieOnScreenList.Remove(go);
    }
  }

  // Update is called once per frame
  void Update()
  {
    if (gameActive) {
      Plane[] cameraPlanes = GeometryUtility.CalculateFrustumPlanes(zombieCamera);
      // Out-of-view zombies go back to the pool before new proxies are filled, so they can be
      // reused in the same frame.
      CheckNotInCam(cameraPlanes);
      CheckInCam(cameraPlanes);

      closestZombie = ClosestToCam();
    }

    // The FSM ticks every frame, even when gameActive is false, so the init and start states can
    // advance.
    fsm.Update(this);
  }
}
