/*
 * Plays the zombie scene through the Play helper's typed commands, covering pausing, saved
 * statistics, the bird, the sound manager, buttons, the title screen and the touch trail. Each
 * test loads or starts the scene, then checks what is on screen and heard with Play.Shows and
 * Play.Hides, or reads game state straight from ZombieGameControl, Time, AudioListener and
 * PlayerPrefs. One test drives the achievement bookkeeping in CGameState directly, with no scene
 * running.
 */
using UnityEngine;
using Xunit;

// Pausing, saving, the bird, sound, buttons, the title and the touch trail, in the zombie scene.
public class DeviceTests
{
    [Fact]
    public void PauseStopsTimeAndSoundThenResumeRetryAndQuitWork()
    {
        ZombieGameControl zgc = Play.Start();
        // The pause button only works once a zombie is showing its gesture sign.
        Assert.True(Play.Until(() => Play.Sign(zgc) != null));
        Play.Do("tap 980 720");
        Play.Shows("sprite pause_panel", "sprite quit_button", "sprite retry_button", "sprite resume_button");
        // Pausing freezes time and sound, so ten seconds of waiting cost no lives.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(AudioListener.pause);
        Play.Do("wait 10");
        Assert.Equal(3, zgc.numLives);
        // Resume restores full speed. The next pause is followed by retry, which restarts with a
        // score of 0 and five zombies to kill.
        Play.Do("tap 512 284");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(AudioListener.pause);
        Play.Hides("sprite pause_panel");
        Play.Kill(zgc);
        Play.Do("tap 980 720", "tap 512 384", "wait 0.5");
        Assert.Equal(1f, Time.timeScale);
        Play.Shows("sprite level_text", "text \"0\" at (850, 720)", "text \"5\" at (630, 740)");
        // Quitting from the pause panel returns to the main menu and its music.
        Play.Do("tap 980 720", "tap 512 484");
        Play.Shows("[MainMenu]", "music: menusongvc.mp3");
        Play.Hides("[GameUI]");
    }

    [Fact]
    public void StatsAreSavedWhenTheAppIsLeftAndLoadedAtItsNextStart()
    {
        ZombieGameControl zgc = Play.Start();
        string sign = Play.Kill(zgc);
        // The kill is only written to PlayerPrefs when the app is left, here by "pause".
        Assert.Equal(0, PlayerPrefs.GetInt("zombiesKilled", 0));
        Play.Do("pause");
        Assert.Equal(1, PlayerPrefs.GetInt("zombiesKilled", 0));
        Assert.Equal(25, PlayerPrefs.GetInt("highestScore", 0));
        // The per-gesture counter is chosen from the gesture sign that was killed.
        string kind = sign.Contains("tap") ? "hitKills" : sign.Contains("slash") ? "slashKills" : sign.Contains("expand") ? "burstKills" : "squishKills";
        Assert.Equal(1, PlayerPrefs.GetInt(kind, 0));
        Play.Do("resume");
        Play.Kill(zgc);
        Play.Do("quit");
        Assert.Equal(2, PlayerPrefs.GetInt("zombiesKilledInARow", 0));
        // On the next start the achievements screen shows the highest score of 50.
        Assert.Contains("text \"50\" at (300, 260)", Play.NextStart("wait 4", "tap 512 200", "tap 512 320"));
        // With 49 kills stored, the next kill reaches 50. That achievement is hidden beforehand
        // and pops up with its sound afterwards.
        PlayerPrefs.SetInt("slashKills", 9);
        PlayerPrefs.SetInt("zombiesKilled", 49);
        zgc = ZombieScene.Load();
        Play.Do("wait 4", "tap 512 200", "tap 512 320");
        Play.Hides("sprite achieve_EA_50Kills");
        Play.Do("tap 512 100", "tap 512 100", "tap 512 340");
        Play.Kill(zgc);
        Play.Shows("sprite achievement", "Ach_sfx");
        Assert.True(zgc.achieveObjectArr[(int)ZombieGameControl.EAchievements.EA_50Kills].Visible);
    }

    [Fact]
    public void AchievementRulesCountKillsGesturesAndAttacks()
    {
        Engine.BeginScene();
        PlayerPrefs.DeleteAll();
        int earned = 0;
        SpriteGameObject[] sprites = new SpriteGameObject[0];
        TextMesh text = new GameObject("t").AddComponent<TextMesh>();
        // The callback counts achievements earned. The same TextMesh stands in for all three
        // texts, and there are no achievement sprites.
        ZombieGameControl.CGameState state = new ZombieGameControl.CGameState(() => earned++, text, text, text, sprites);
        state.ClearGameVars();
        // Ten slashes followed by ninety squishes earn exactly three achievements: 10 slashes, 50
        // kills and 100 kills.
        for (int i = 0; i < 100; i++)
        {
            state.KilledZombie(i < 10 ? GestureFSM.EGesture.EG_Slash : GestureFSM.EGesture.EG_Squish, ZombieGameControl.EGameType.EGT_levelBased);
        }
        Assert.True(state.achievementArr[(int)ZombieGameControl.EAchievements.EA_10Slashes]);
        Assert.True(state.achievementArr[(int)ZombieGameControl.EAchievements.EA_50Kills]);
        Assert.True(state.achievementArr[(int)ZombieGameControl.EAchievements.EA_100Kills]);
        Assert.Equal(3, earned);
        // Level-based kills leave zombiesKilledUnlimited at 0 while they add to the kills in a
        // row.
        Assert.Equal(0, state.zombiesKilledUnlimited);
        Assert.Equal(100, state.zombiesKilledInARow);
        state.AttackedByZombie();
        state.AttackedByZombie();
        // The never-ending kill comes between attacks. The achievement is still unset after the
        // fourth attack and set after the fifth.
        state.KilledZombie(GestureFSM.EGesture.EG_Tap, ZombieGameControl.EGameType.EGT_neverending);
        state.AttackedByZombie();
        state.AttackedByZombie();
        Assert.False(state.achievementArr[(int)ZombieGameControl.EAchievements.EA_KilledByFirstShake]);
        state.AttackedByZombie();
        Assert.True(state.achievementArr[(int)ZombieGameControl.EAchievements.EA_KilledByFirstShake]);
        Assert.Equal(101, state.zombiesKilledUnlimited);
        // SetScore returns true only for a new high score, so 200 after 300 gives false.
        Assert.True(state.SetScore(300));
        Assert.False(state.SetScore(200));
    }

    [Fact]
    public void TappingTheKillableBirdCountsOnce()
    {
        ZombieGameControl zgc = Play.Load();
        // A tap on the bird in the menu does not count.
        Play.Do("wait 4", "tap 900 650");
        Assert.Equal("0", zgc.birdsKilledText.text);
        // In play, two quick taps on the same bird count once. A later bird counts again.
        Play.Do("tap 512 340", "wait 0.5", "tap 900 650", "tap 900 650");
        Assert.Equal("1", zgc.birdsKilledText.text);
        Play.Kill(zgc);
        Play.Do("wait 1.5", "tap 900 650");
        Assert.Equal("2", zgc.birdsKilledText.text);
    }

    [Fact]
    public void SoundsPlayByNameOnEightSourcesAndTheMusicFollowsTheApp()
    {
        ZombieGameControl zgc = Play.Load();
        SoundMgr sound = zgc.soundMgr;
        // Names are matched case-insensitively: HEARTB_SFX plays as heartb_sfx, and the true
        // argument makes it loop.
        sound.PlaySound("HEARTB_SFX", true);
        sound.PlaySound("punch_sfx");
        sound.PlayRandomSound(new string[] { "Grah_voice" });
        Play.Shows("heartb_sfx, punch_sfx, Grah_voice");
        Play.Do("wait 1.1");
        // After 1.1 s only the looping heartbeat is still playing.
        Play.Shows("sounds: heartb_sfx\n");
        // With eight sources and one held by the looping heartbeat, eight requests leave seven
        // sources playing fail_sfx.
        for (int i = 0; i < 8; i++)
        {
            sound.PlaySound("fail_sfx");
        }
        AudioSource[] sources = sound.GetComponentsInChildren<AudioSource>();
        Assert.Equal(8, sources.Length);
        Assert.Equal(7, System.Array.FindAll(sources, a => a.isPlaying && a.clip.name == "fail_sfx").Length);
        sound.StopSound("heartb_sfx");
        sound.StopClip(sound.sounds[10]);
        Play.Do("wait 0.1");
        Play.Hides("heartb_sfx", "fail_sfx");
        // The music stops on pause and returns on resume.
        Play.Do("pause");
        Play.Hides("menusongvc");
        Play.Do("resume");
        Play.Shows("music: menusongvc.mp3");
    }

    /// <summary>
    /// Holds a single touch in the given phase for exactly one frame and then clears it, so the
    /// following frame sees no touch.
    /// </summary>
    static void Touch(TouchPhase phase, float x, float y)
    {
        Touch t = new Touch();
        t.phase = phase;
        t.position = new Vector2(x, y);
        Input.touches = new Touch[] { t };
        Engine.Frame();
        Input.touches = new Touch[0];
    }

    [Fact]
    public void ButtonsShowTheirFramesTellTheirListenersAndIgnoreTouchesWhenDisabled()
    {
        ZombieGameControl zgc = Play.Load();
        Play.Do("wait 4", "tap 512 200");
        ButtonScript neverEnd = zgc.settingsMenu.neverEndButton;
        SpriteGameObject sprite = neverEnd.GetComponent<SpriteGameObject>();
        // On a touch-began, the button shows its pushed frame and acts at once. About 0.3 s later
        // it shows its normal frame again.
        Touch(TouchPhase.Began, 512, 440);
        Play.Do("wait 0.1");
        Assert.Equal("never_ending_button_pushed", sprite.imageName);
        Assert.Equal(ZombieGameControl.EGameType.EGT_neverending, zgc.gameType);
        Play.Do("wait 0.3");
        Assert.Equal("never_ending_button", sprite.imageName);
        // With triggerOnButtonUp set, the touch-began changes nothing. The change comes once the
        // touch is gone on a later frame.
        zgc.settingsMenu.levelBasedButton.triggerOnButtonUp = true;
        Touch(TouchPhase.Began, 512, 560);
        Assert.Equal(ZombieGameControl.EGameType.EGT_neverending, zgc.gameType);
        Play.Do("wait 0.1");
        Assert.Equal(ZombieGameControl.EGameType.EGT_levelBased, zgc.gameType);
        Play.Do("tap 512 100", "tap 512 340", "wait 0.5");
        // During play the quit button shows as disabled, and tapping it leaves the game running.
        Assert.Equal("quit_button_disabled", zgc.gameUserInterface.quitButton.GetComponent<SpriteGameObject>().imageName);
        Play.Do("tap 512 484", "wait 0.5");
        Play.Shows("[GameUI]");
        Play.Hides("[MainMenu]");
    }

    [Fact]
    public void TheTitleScreenShowsForFourSeconds()
    {
        Play.Load();
        Play.Shows("[TitleScreen]", "sprite title_screen");
        // The title is still up at 3.9 s and gone by 4.1 s.
        Play.Do("wait 3.9");
        Play.Shows("[TitleScreen]");
        Play.Do("wait 0.2");
        Play.Hides("[TitleScreen]");
    }

    [Fact]
    public void TheTouchTrailFollowsTwoTouches()
    {
        Play.Load();
        TouchTrail trail = (TouchTrail)Object.FindObjectOfType(typeof(TouchTrail));
        // After the pinch, each trail effect sits under one finger's final screen point.
        Play.Do("pinch 300 500 100 400");
        Assert.Equal("(100, 500)", ((Vector2)trail.trailCamera.WorldToScreenPoint(trail.trailFX[0].transform.position)).ToString());
        Assert.Equal("(500, 500)", ((Vector2)trail.trailCamera.WorldToScreenPoint(trail.trailFX[1].transform.position)).ToString());
    }
}
