/*
 * Plays the zombie game through the scene with typed Play commands: taps, slashes, pinches, shakes
 * and waits. Each test loads the menu or starts a game, then checks screens, sprites, texts,
 * sounds and the fields of ZombieGameControl as play goes on. GameTests covers the menus, level
 * play, the boss, being eaten and game over. GameTests2 adds probe components that read the shared
 * gesture machine and a tally's listener calls, then covers level tallies, the last level and the
 * never-ending mode.
 */
using UnityEngine;
using Xunit;

// The zombie game, played through the scene of example/ with typed commands.
public class GameTests
{
    [Fact]
    public void MainMenuShowsWithItsMusicAndItsButtonsLeadOn()
    {
        Play.Load();
        Play.Shows("sprite start_button", "sprite menu_button", "music: menusongvc.mp3");
        Play.Do("wait 4", "tap 512 200");
        Play.Shows("[Settings]");
        Play.Hides("[MainMenu]");
        // Starting a game swaps the menu and its music for the game UI and gameplay music.
        Play.Do("tap 512 100", "tap 512 340", "wait 0.5");
        Play.Shows("[GameUI]", "music: gameplay_music.mp3");
        Play.Hides("[MainMenu]", "menusongvc");
    }

    [Fact]
    public void SettingsChooseTheGameTypeAndOpenAchievements()
    {
        ZombieGameControl zgc = Play.Load();
        Play.Do("wait 4", "tap 512 200");
        // The highlight starts on the level-based button and moves to whichever game-type button
        // is tapped.
        Play.Shows("sprite button_highlight at (512, 560)");
        Play.Do("tap 512 440");
        Assert.Equal(ZombieGameControl.EGameType.EGT_neverending, zgc.gameType);
        Play.Shows("sprite button_highlight at (512, 440)");
        Play.Do("tap 512 560");
        Assert.Equal(ZombieGameControl.EGameType.EGT_levelBased, zgc.gameType);
        Play.Do("tap 512 320");
        Play.Shows("[Achievements]");
        Play.Hides("[Settings]");
        Play.Do("tap 512 100");
        Play.Shows("[Settings]");
        Play.Hides("[Achievements]");
    }

    [Fact]
    public void AchievementsShowTheRecordsAndWhatWasEarned()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("highestScore", 1250);
        PlayerPrefs.SetInt("zombiesKilledUnlimited", 42);
        PlayerPrefs.SetInt("zombieBirdsKilled", 3);
        PlayerPrefs.SetInt("EA_50Kills", 1);
        ZombieScene.Load();
        Play.Do("wait 4", "tap 512 200", "tap 512 320");
        // The three stored records are shown side by side, and only earned achievements are
        // visible.
        Play.Shows("text \"1250\" at (300, 260)", "text \"42\" at (512, 260)", "text \"3\" at (724, 260)", "sprite achieve_EA_50Kills");
        Play.Hides("sprite achieve_EA_10Slashes", "sprite achieve_EA_NoLifeLost");
    }

    [Fact]
    public void LevelIntroShowsTheLevelAndTheZombiesToKill()
    {
        ZombieGameControl zgc = Play.Start();
        Play.Do("wait 0.5");
        Play.Shows("sprite level_text", "sprite kill_text", "sprite zombies_text", "number 1 ", "number 5 ", "text \"5\" at (630, 740)", "music: gameplay_music.mp3");
        // The level intro shows level 1 and 5 zombies to kill with the time meter. The level text
        // and the number are gone two seconds later.
        Assert.True(zgc.timeLeftMeter.Show);
        Play.Do("wait 2");
        Play.Hides("sprite level_text", "number 5 ");
    }

    [Fact]
    public void KillingTheZombieScoresAndTheCameraMovesOnToTheNext()
    {
        ZombieGameControl zgc = Play.Start();
        Assert.True(Play.Until(() => Play.Sign(zgc) != null));
        string sign = Play.Sign(zgc);
        Zombie first = zgc.closestZombie;
        Play.Do("wait 0.1");
        // The time allowed is read for the first zombie's sign, then compared with the next
        // zombie's time, which must be shorter.
        float firstTime = Play.TimeAllowed(zgc, sign);
        Play.Gesture(sign);
        // Each gesture kind has its own death pose and sound.
        string pose = sign.Contains("tap") ? "Hit_ zombiehita" : sign.Contains("slash") ? "Slash_ zombieslasha" : sign.Contains("expand") ? "Burst_ zombiebursta" : "Squish_ zombiesquishc";
        Play.Shows("zombie " + pose.Split(' ')[0], pose.Split(' ')[1] + "_sfx");
        Assert.True(Play.Until(() => first.Dead));
        Play.Do("wait 0.1");
        // One kill scores 25 and leaves 4 to go.
        Play.Shows("text \"25\" at (850, 720)", "text \"4\" at (630, 740)");
        Assert.True(zgc.zombieCamScript.Moving);
        Assert.True(Play.TimeAllowed(zgc, Play.Kill(zgc)) < firstTime);
        Assert.NotSame(first, zgc.closestZombie);
        Play.Shows("text \"50\" at (850, 720)");
    }

    [Fact]
    public void TheBossWantsARowOfTapsThenIsStunnedAndDiesInSlowMotion()
    {
        ZombieGameControl zgc = Play.Start();
        // Four kills clear the way to the fifth zombie of level 1, the boss, whose sign asks for
        // five taps.
        for (int i = 0; i < 4; i++)
        {
            Play.Kill(zgc);
        }
        Assert.True(Play.Until(() => Play.Sign(zgc) != null));
        Assert.Equal("gesture_5_taps", Play.Sign(zgc));
        Zombie boss = zgc.closestZombie;
        for (int i = 0; i < 5; i++)
        {
            Play.Do("wait 0.1", "tap 300 300");
            Assert.True(boss.poses[0].animation.isPlaying);
        }
        // The taps stun the boss, and the following slash sign plays at half speed until the boss
        // dies.
        Assert.True(boss.poses[0].animation["Stun"].enabled);
        Play.Shows("ZombieStun_sfx");
        Assert.True(Play.Until(() => Play.Sign(zgc) == "gesture_slash"));
        Assert.Equal(0.5f, Time.timeScale);
        Play.Do("wait 0.1", "slash 200 300 800 300");
        Assert.True(Play.Until(() => boss.Dead));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void AWrongGestureGetsYouEatenUntilYouShakeFree()
    {
        ZombieGameControl zgc = Play.Start();
        // A miss shows the wrong-gesture sign. After 1.2 s the zombie eats and a life is lost, and
        // shaking frees the player without losing another.
        Play.Miss(zgc);
        Play.Shows("sprite wrong_gesture", "fail_sfx");
        Play.Do("wait 1.2");
        Play.Shows("sprite shake", "BloodPlane", "eating_sfx");
        Assert.Equal(2, zgc.numLives);
        Play.Hides("sprite heart at (180, 720)");
        Play.Do("shake");
        Play.Hides("sprite shake", "eating_sfx");
        Assert.Equal(2, zgc.numLives);
        Play.Miss(zgc);
        Play.Do("wait 1.2");
        Assert.Equal(1, zgc.numLives);
        // On the last life the heartbeat plays, and five more seconds without shaking cost it.
        Play.Shows("heartb_sfx");
        Play.Do("wait 5");
        Assert.Equal(0, zgc.numLives);
    }

    [Fact]
    public void LosingTheLastLifeIsGameOverThenTheMainMenu()
    {
        ZombieGameControl zgc = Play.Start();
        // Without any input the zombies take every life within 20 seconds.
        Assert.True(Play.Until(() => zgc.numLives == 0, 20f));
        Play.Do("wait 1");
        Play.Shows("sprite game_over", "Gameover_voice");
        Assert.True(zgc.gameUserInterface.bloodPlane.animation["ToRed"].enabled);
        // Eight seconds after game over the main menu returns.
        Play.Do("wait 8");
        Play.Shows("[MainMenu]", "music: menusongvc.mp3");
        Play.Hides("[GameUI]");
    }
}

/// <summary>
/// Further play tests that use probes and the level tally.
/// </summary>
public class GameTests2
{
    // Reads what the gesture machine makes of the touches, the way a zombie does each frame.
    class GestureProbe : MonoBehaviour
    {
        /// <summary>
        /// The gesture machine shared with the game, set by the test before frames run.
        /// </summary>
        public GestureFSM gestures;
        /// <summary>
        /// Holds the last gesture other than EG_None, until Recognize clears it.
        /// </summary>
        public GestureFSM.EGesture seen;

        void Update()
        {
            // Update has to be called here, since the probe reads the gesture in the same frame.
            gestures.Update();
            if (gestures.GetGesture() != GestureFSM.EGesture.EG_None)
            {
                seen = gestures.GetGesture();
            }
        }
    }

    // Hears when a tally is told done, and whether it was.
    class TallyProbe : MonoBehaviour
    {
        /// <summary>
        /// Each call adds "done " or "counting ", so the string records the order and count of
        /// calls.
        /// </summary>
        public string told = string.Empty;

        void Tallyed(TallyUp tu)
        {
            told += tu.DoneTallying() ? "done " : "counting ";
        }
    }

    static GestureFSM.EGesture Recognize(GestureProbe probe, string command)
    {
        // Resetting the machine and the probe, then waiting 0.1 s before the command, keeps an
        // earlier touch from being read as part of this one.
        probe.gestures.Reset();
        probe.seen = GestureFSM.EGesture.EG_None;
        Play.Do("wait 0.1", command);
        return probe.seen;
    }

    [Fact]
    public void GesturesAreToldApartAndATouchOnAButtonOrTheBirdIsNone()
    {
        ZombieGameControl zgc = Play.Load();
        GestureProbe probe = new GameObject("probe").AddComponent<GestureProbe>();
        probe.gestures = zgc.gestureFSM;
        Play.Do("wait 4");
        Assert.Equal(GestureFSM.EGesture.EG_Tap, Recognize(probe, "tap 300 500"));
        Assert.Equal(GestureFSM.EGesture.EG_Slash, Recognize(probe, "slash 200 500 800 450"));
        Assert.Equal(GestureFSM.EGesture.EG_Squish, Recognize(probe, "pinch 300 500 400 100"));
        Assert.Equal(GestureFSM.EGesture.EG_Expand, Recognize(probe, "pinch 300 500 100 400"));
        // A tap on the bird is not a gesture.
        Assert.Equal(GestureFSM.EGesture.EG_None, Recognize(probe, "tap 900 650"));
        // a swipe that stays on one side, or a slow one, is a tap when the finger lifts; a short pinch is nothing
        Assert.Equal(GestureFSM.EGesture.EG_Tap, Recognize(probe, "slash 100 500 450 500"));
        Assert.Equal(GestureFSM.EGesture.EG_Tap, Recognize(probe, "slash 450 500 600 500"));
        Assert.Equal(GestureFSM.EGesture.EG_None, Recognize(probe, "pinch 300 500 200 260"));
        // A touch on a settings button is not a gesture either, but the button still acts.
        Play.Do("tap 512 200");
        Assert.Equal(GestureFSM.EGesture.EG_None, Recognize(probe, "tap 512 440"));
        Assert.Equal(ZombieGameControl.EGameType.EGT_neverending, zgc.gameType);
    }

    [Fact]
    public void TheLevelTallyCountsStarsAndScoreThenTheNextLevelBeginsAtItsFirstZombie()
    {
        ZombieGameControl zgc = Play.Start();
        // Losing one life before five kills earns two of the three stars and a new high score.
        Play.Miss(zgc);
        Play.Do("wait 1.2", "shake");
        for (int i = 0; i < 5; i++)
        {
            Play.Kill(zgc);
        }
        Play.Do("wait 1.5");
        Play.Shows("sprite tally_bg", "sprite star at (412, 440)", "sprite star at (512, 440)", "sprite new_high_score", "tally_loop");
        Play.Hides("sprite star at (612, 440)");
        TallyProbe probe = new GameObject("probe").AddComponent<TallyProbe>();
        zgc.gameUserInterface.levelTallyScreen.totalScoreTally.AddListener(probe.gameObject);
        // The tap skips the count to the total of 375. The listener hears of it once, and only
        // after counting is done.
        Play.Do("tap 512 340");
        Play.Shows("number 375 ", "tally_end");
        Play.Hides("tally_loop");
        Assert.Equal("done ", probe.told);
        Play.Do("wait 2.5");
        // curLevel is zero-based, so 1 is level 2, which needs 10 kills and starts with the score
        // carried over.
        Assert.Equal(1, zgc.curLevel);
        Play.Shows("sprite level_text", "number 2 ", "number 10 ", "text \"375\" at (850, 720)");
        Play.Hides("sprite tally_bg");
        Assert.True(Play.Until(() => Play.Sign(zgc) != null));
        Play.Shows("zombie Base at (512, 384)");
    }

    [Fact]
    public void AfterTheLastLevelAllLevelsAreCompleteThenTheMainMenu()
    {
        ZombieGameControl zgc = Play.Start();
        for (int i = 0; i < 5; i++)
        {
            Play.Kill(zgc);
        }
        Play.Do("wait 0.5");
        // Set during the tally so that the tap finishes the last level and shows the
        // all-levels-complete screen, with the no-life-lost achievement.
        zgc.curLevel = 11;
        Play.Do("tap 512 340", "wait 2.5");
        Play.Shows("sprite all_levels_complete", "sprite achievement", "Ach_sfx");
        Assert.True(zgc.achieveObjectArr[(int)ZombieGameControl.EAchievements.EA_NoLifeLost].Visible);
        Play.Do("wait 5");
        Play.Shows("[MainMenu]");
        Play.Hides("all_levels_complete");
    }

    [Fact]
    public void NeverEndingGameSpeedsUpAndEndsWithTheZombiesKilled()
    {
        // Passing true starts the never-ending mode, which shows a kill count in place of the
        // level and score.
        ZombieGameControl zgc = Play.Start(true);
        Play.Do("wait 0.5");
        Play.Shows("sprite kill_text", "sprite kills_bg");
        Play.Hides("sprite level_text", "sprite score_bg");
        float first = Play.TimeAllowed(zgc, Play.Kill(zgc));
        Assert.True(Play.TimeAllowed(zgc, Play.Kill(zgc)) < first);
        Play.Shows("text \"2\" at (850, 720)");
        // The run ends when the lives run out. The kills are shown and stored as the high count.
        Assert.True(Play.Until(() => zgc.numLives == 0, 30f));
        Play.Do("wait 1");
        Play.Shows("sprite zombies_killed", "number 2 ");
        Assert.Equal("2", zgc.highKilledText.text);
        Play.Do("wait 8");
        Play.Shows("[MainMenu]");
    }

    [Fact]
    public void TheNeverEndingBossDrawsHowManyHitsItTakesAndDiesAtFullSpeed()
    {
        // The random seeds come from the device id, so this id fixes the boss's drawn hit count at
        // eight slashes.
        SystemInfo.deviceUniqueIdentifier = "3F9A27C4E1B8";
        ZombieGameControl zgc = Play.Start(true);
        for (int i = 0; i < 4; i++)
        {
            Play.Kill(zgc);
        }
        Assert.True(Play.Until(() => Play.Sign(zgc) != null));
        Assert.Equal("gesture_8_slashes", Play.Sign(zgc));
        for (int i = 0; i < 8; i++)
        {
            Play.Do("wait 0.1", "slash 200 300 800 300");
        }
        Assert.True(Play.Until(() => Play.Sign(zgc) != null));
        // Unlike the level boss, this boss dies without slowing time.
        Assert.Equal(1f, Time.timeScale);
        Play.Kill(zgc);
    }

    [Fact]
    public void TheZombiesTallyCountsUpAndHidesAgain()
    {
        ZombieGameControl zgc = Play.Start();
        // true shows the zombies tally counting up to the given number. false hides it.
        zgc.gameUserInterface.TallyZombiesKilled(true, 37);
        Play.Do("wait 1");
        Play.Shows("sprite zombies_tally_bg");
        Play.Do("wait 4");
        Play.Shows("number 37 ");
        zgc.gameUserInterface.TallyZombiesKilled(false, 0);
        Play.Do("wait 0.1");
        Play.Hides("sprite zombies_tally_bg", "number 37 ");
    }
}
