/*
 * Builds the whole scene in one call: Load opens the scene through Engine and resets the shared
 * atlas state. It then creates the managers, the zombie world with its camera, bird and zombie
 * prefab, and five interface screens, setting each script's fields to the objects it uses, before
 * it closes the scene and returns the game control. Every screen is a camera at its own height,
 * and Place turns a pixel of a 1024 x 768 screen into a spot in front of that camera. Sprite and
 * Button register their images through Image, which packs them on shelves into the atlas that
 * sprites read by index.
 */
using System.Collections.Generic;
using UnityEngine;

// Builds the zombie scene the way Unity loads it from the scene file: every object that the scripts'
// public fields name, with its components and fields set, each screen in front of its own camera.
// Art and sound are blank placeholders: an atlas image is a name and a pixel size, placed shelf by
// shelf in an atlas of 2048 x 2048 pixels, a clip a name and a length.
public static class ZombieScene
{
    /// <summary>
    /// Atlas entries in the order they were added. An image's index in this list is also its index
    /// in textureDescriptionArray, which sprites and button frames use, because the array is
    /// rebuilt from this list on every addition.
    /// </summary>
    static List<TextureDesc> atlas;
    /// <summary>
    /// The atlas asset that Image keeps in step with the list; Load sets it before any image is
    /// added.
    /// </summary>
    static ScriptableScript script;
    /// <summary>
    /// Shelf-packing cursor: shelfX is where the next image goes on the current shelf, shelfY is
    /// the top of that shelf, and shelfHeight is the tallest image placed on it so far.
    /// </summary>
    static int shelfX, shelfY, shelfHeight;

    // Sounds the game plays by name; the ones that loop are played looping by the code itself.
    static readonly string[] soundNames = {
        "eating_sfx", "ZombieIdleA_sfx", "ZombieIdleB_sfx_1", "swoosh_sfx", "punch_sfx", "ZombieStun_sfx",
        "zombiebursta_sfx", "zombieslasha_sfx", "zombiesquishc_sfx", "zombiehita_sfx", "fail_sfx",
        "zombieidlea_sfx_1", "shake_voice", "Getoff_voice", "Grah_voice", "Letgo_voice", "burst_voice",
        "slash_voice", "squish_voice", "hit_voice", "5hits_sfx", "8hits_sfx", "10hits_sfx", "5slashes_sfx",
        "8slashes_sfx", "10slashes_sfx", "heartb_sfx", "Gameover_voice", "Ach_sfx", "star_ach_sfx"
    };

    /// <summary>
    /// Load makes one sprite per entry, in this order, into gestureSprites.
    /// </summary>
    static readonly string[] gestureImages = {
        "gesture_none", "gesture_tap", "gesture_slash", "gesture_expand", "gesture_squish", "gesture_5_taps",
        "gesture_8_taps", "gesture_10_taps", "gesture_5_slashes", "gesture_8_slashes", "gesture_10_slashes"
    };

    public static ZombieGameControl Load()
    {
        Engine.BeginScene();
        // The atlas and shelf cursor are static. Without this reset, a second Load would append to
        // the previous atlas and keep packing below its last shelf.
        atlas = new List<TextureDesc>();
        shelfX = shelfY = shelfHeight = 0;

        SpriteImageMgr sim = new GameObject("SpriteImageMgr").AddComponent<SpriteImageMgr>();
        // The chained assignment gives the manager and the static field the same asset, so images
        // registered through Image land in the atlas that sprites read through the manager.
        sim.spriteScript = script = ScriptableObject.CreateInstance<ScriptableScript>();
        script.atlasMaterial = new Material("atlas");
        script.atlasMaterial.mainTexture = new Texture();
        // Image starts a new shelf when the next image would pass this 2048-pixel width.
        script.atlasMaterial.mainTexture.width = script.atlasMaterial.mainTexture.height = 2048;
        SoundMgr soundMgr = new GameObject("SoundMgr").AddComponent<SoundMgr>();
        List<AudioClip> sounds = new List<AudioClip>();
        // Each clip is a one-second placeholder, and soundMgr.sounds keeps the order of
        // soundNames.
        foreach (string s in soundNames)
        {
            sounds.Add(Sound(s));
        }
        soundMgr.sounds = sounds.ToArray();
        new GameObject("IosTouches").AddComponent<IosTouches>();

        // The zombie world: its camera goes first, since the game control reads it each frame.
        GameObject zombieCamGO = ScreenRoot("ZombieCamera", 0, 0, 0, "MainCamera");
        // Moves the camera back from the -100 that ScreenRoot gives it to -500; the far plane of
        // 2000 lets it draw objects up to 2000 in front of it.
        zombieCamGO.transform.position = new Vector3(0, 0, -500);
        Camera zombieCam = zombieCamGO.camera;
        zombieCam.farClipPlane = 2000;
        Animations(zombieCamGO, WrapMode.Once, "intro", 2f);
        ZombieCamera zombieCamScript = zombieCamGO.AddComponent<ZombieCamera>();
        GameObject birdGO = Place(zombieCamGO.transform, "Bird", 900, 650);
        // Place puts the bird 100 in front of the camera at pixel (900, 650), which is local (388,
        // 266). The extra 400 puts it 500 in front, level with world z 0 while the camera sits at
        // -500.
        birdGO.transform.localPosition += new Vector3(0, 0, 400);
        birdGO.AddComponent<MeshRenderer>();
        // The collider is what lets the bird receive mouse-down touches; its 64 x 48 box is the
        // area a tap must hit.
        birdGO.AddComponent<BoxCollider>().size = new Vector3(64, 48, 1);
        Bird bird = birdGO.AddComponent<Bird>();

        ZombieGameControl zgc = new GameObject("ZombieGameControl").AddComponent<ZombieGameControl>();
        zgc.rng = new MHRandom();
        zgc.soundMgr = soundMgr;
        zgc.bird = bird;
        zgc.zombieCamScript = zombieCamScript;
        zgc.zombieCamera = zombieCam;
        // The start position must exist before the intro curve below reads its x.
        zgc.zombieStartPos = new GameObject("ZombieStartPos").transform;
        // The intro clip brings the camera to the first zombie's place, from a little before it.
        zombieCamGO.animation.clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0f, zgc.zombieStartPos.position.x - 256f, 2f, zgc.zombieStartPos.position.x));
        zgc.zombieHeadBaseMaterial = new Material("zombieHead");
        zgc.zombieShirtBaseMaterial = new Material("zombieShirt");
        zgc.zombieLegsBaseMaterial = new Material("zombieLegs");
        // Four swap materials per part, named for the base plus B, C and D, e.g. zombieHead,
        // zombieHeadB, zombieHeadC and zombieHeadD.
        zgc.zombieHeadMaterialSwaps = Materials("zombieHead");
        zgc.zombieShirtMaterialSwaps = Materials("zombieShirt");
        zgc.zombieLegsMaterialSwaps = Materials("zombieLegs");
        // Built after the base materials, because every pose's parts use them.
        zgc.zombiePrefab = ZombiePrefab(zgc);

        // Number glyphs of the custom fonts.
        GameObject glyphs = new GameObject("Glyphs");
        // Ten digit glyphs, num_0 to num_9; index i holds digit i, and every CustomFont made below
        // gets this same array.
        SpriteGameObject[] numGlyphs = new SpriteGameObject[10];
        for (int i = 0; i < 10; i++)
        {
            numGlyphs[i] = Sprite(glyphs.transform, "num_" + i, 0, 0, 32, 48);
        }

        // Game user interface.
        GameObject ui = ScreenRoot("GameUI", 0, 8000, 1, "UI");
        // Text disables the renderers of both texts, so they start hidden.
        zgc.gestureText = Text(ui.transform, "GestureText", 40, 740, false);
        zgc.timeText = Text(ui.transform, "TimeText", 40, 700, false);
        zgc.gestureSprites = new SpriteGameObject[gestureImages.Length];
        // All eleven gesture sprites share one pixel. Each gets a half-second show clip as its
        // default.
        for (int i = 0; i < gestureImages.Length; i++)
        {
            zgc.gestureSprites[i] = Sprite(ui.transform, gestureImages[i], 512, 560, 256, 128);
            Animations(zgc.gestureSprites[i].gameObject, WrapMode.Once, "show", 0.5f);
        }
        zgc.shakeSprite = Sprite(ui.transform, "shake", 512, 420, 256, 96);
        zgc.wrongGestureSprite = Sprite(ui.transform, "wrong_gesture", 512, 560, 256, 128);
        zgc.achievementSprite = Sprite(ui.transform, "achievement", 512, 700, 400, 64);
        // Pixel (512, 384) is the screen centre, local (0, 0) in front of the camera.
        zgc.bloodEmitter = Place(ui.transform, "BloodEmitter", 512, 384).AddComponent<ParticleSystem>();
        zgc.bigBloodSplatEmitter = Place(ui.transform, "BigBloodSplat", 512, 384).AddComponent<ParticleSystem>();

        // Pixel (412, 740) becomes local (-100, 356). The meter is 200 wide, with its start and
        // end colours set to green and red.
        TimeLeftMeter meter = Place(ui.transform, "TimeLeftMeter", 412, 740).AddComponent<TimeLeftMeter>();
        meter.mat = new Material("meter");
        meter.startColor = new Color(0, 1, 0);
        meter.endColor = new Color(1, 0, 0);
        meter.zombiesRemainingText = Text(ui.transform, "ZombiesRemaining", 630, 740, true);
        meter.width = 200;
        zgc.timeLeftMeter = meter;

        // The pause buttons start before the interface that disables them.
        ButtonScript pauseButton = Button(ui.transform, "pause_button", 980, 720);
        // Quit, retry and resume stand in a column, 100 pixels apart, centred on the screen.
        ButtonScript quitButton = Button(ui.transform, "quit_button", 512, 484);
        ButtonScript retryButton = Button(ui.transform, "retry_button", 512, 384);
        ButtonScript resumeButton = Button(ui.transform, "resume_button", 512, 284);
        GameUserInterface gui = ui.AddComponent<GameUserInterface>();
        gui.zgameControl = zgc;
        gui.bloodPlane = Place(ui.transform, "BloodPlane", 512, 384);
        gui.bloodPlane.AddComponent<MeshRenderer>();
        Animations(gui.bloodPlane, WrapMode.Once, "Splat", 0.5f);
        // Splat was added first and stays the plane's default clip; ToRed is clamped, so once
        // played it holds its end.
        Animations(gui.bloodPlane, WrapMode.ClampForever, "ToRed", 0.5f);
        gui.bloodEmitter = Place(ui.transform, "ScreenBlood", 512, 160).AddComponent<ParticleSystem>();
        gui.lifeBG = Sprite(ui.transform, "life_bg", 120, 720, 200, 64);
        gui.lifeBars = new SpriteGameObject[3];
        // Three hearts 60 pixels apart, at x 60, 120 and 180, over the life background centred at
        // 120.
        for (int i = 0; i < 3; i++)
        {
            gui.lifeBars[i] = Sprite(ui.transform, "heart", 60 + 60 * i, 720, 48, 48);
        }
        gui.scoreBG = Sprite(ui.transform, "score_bg", 850, 720, 200, 64);
        // The score and kill backgrounds overlap at pixel (850, 720), under the game score text
        // placed on the same spot.
        gui.killsBG = Sprite(ui.transform, "kills_bg", 850, 720, 200, 64);
        gui.gameScoreFont = Text(ui.transform, "GameScore", 850, 720, true);
        gui.scoreFont = Text(ui.transform, "Score", 512, 300, true);
        gui.gameOverBG = Sprite(ui.transform, "game_over", 512, 500, 512, 256);
        gui.pauseButton = pauseButton;
        gui.quitButton = quitButton;
        gui.retryButton = retryButton;
        gui.resumeButton = resumeButton;
        // Holds the panel followed by the three buttons' sprites; the pause button itself is not
        // in this set.
        gui.pauseElements = new SpriteGameObject[] {
            Sprite(ui.transform, "pause_panel", 512, 384, 400, 400),
            gui.quitButton.GetComponent<SpriteGameObject>(),
            gui.retryButton.GetComponent<SpriteGameObject>(),
            gui.resumeButton.GetComponent<SpriteGameObject>()
        };
        // Each font is a new object at the screen centre, drawing with the shared digit glyphs.
        gui.totalScoreFont = Font(ui.transform, "TotalScoreFont", numGlyphs, sim);
        gui.levelFont = Font(ui.transform, "LevelFont", numGlyphs, sim);
        gui.zombieFont = Font(ui.transform, "ZombieFont", numGlyphs, sim);
        GameObject intro = Place(ui.transform, "LevelIntro", 512, 384);
        gui.levelText = Sprite(intro.transform, "level_text", 512, 384, 160, 48);
        gui.killText = Sprite(intro.transform, "kill_text", 512, 384, 160, 48);
        gui.zombiesText = Sprite(intro.transform, "zombies_text", 512, 384, 224, 48);
        // Setting Flags rebuilds each quad at once. That relies on the SpriteImageMgr made at the
        // start and on the atlas entries the Sprite calls above just added.
        gui.levelText.Flags = gui.killText.Flags = gui.zombiesText.Flags = SpriteGameObject.ESpriteImageOriginFlags.ESIOF_UpperLeft;
        gui.zombiesKilledLogo = Sprite(ui.transform, "zombies_killed", 512, 480, 400, 64);
        gui.zombiesKilledTextHelper = Place(ui.transform, "ZombiesKilledNumber", 512, 400);
        gui.allLevelsCompleteGameObject = Place(ui.transform, "AllLevelsComplete", 512, 384);
        // The sprite is parented to the all-levels object, and the returned sprite is not kept.
        Sprite(gui.allLevelsCompleteGameObject.transform, "all_levels_complete", 512, 384, 512, 256);

        GameObject tallyGO = Place(ui.transform, "LevelTally", 512, 384);
        LevelTallyScreen tally = tallyGO.AddComponent<LevelTallyScreen>();
        // The tally's sprites are parented to the interface root, not to the tally object.
        tally.tallyBG = Sprite(ui.transform, "tally_bg", 512, 384, 600, 400);
        tally.newHighScore = Sprite(ui.transform, "new_high_score", 512, 520, 256, 64);
        tally.starElements = new SpriteGameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // Stars at x 412, 512 and 612.
            tally.starElements[i] = Sprite(ui.transform, "star", 412 + 100 * i, 440, 64, 64);
        }
        tally.scoreText = Text(ui.transform, "TallyScoreText", 512, 250, true);
        tally.levelFont = Font(ui.transform, "TallyLevelFont", numGlyphs, sim);
        // Raises the font from the centre by 170, to pixel height 554.
        tally.levelFont.transform.localPosition += new Vector3(0, 170, 0);
        tally.totalScoreTally = Tally(ui.transform, "TotalScoreTally", numGlyphs, sim, soundMgr);
        tally.soundMgr = soundMgr;
        gui.levelTallyScreen = tally;

        ZombiesTallyScreen zombiesTally = Place(ui.transform, "ZombiesTally", 512, 384).AddComponent<ZombiesTallyScreen>();
        zombiesTally.tallyBG = Sprite(ui.transform, "zombies_tally_bg", 512, 384, 600, 400);
        // This background starts hidden; the level tally's background is left as made.
        zombiesTally.tallyBG.Visible = false;
        zombiesTally.zombiesKilledTally = Tally(ui.transform, "ZombiesKilledTally", numGlyphs, sim, soundMgr);
        gui.zombiesTallyScreen = zombiesTally;
        gui.trailObject = Place(ui.transform, "Trail", 512, 384).AddComponent<TrailRenderer>();
        zgc.gameUserInterface = gui;

        TouchTrail touchTrail = Place(ui.transform, "TouchTrail", 512, 384).AddComponent<TouchTrail>();
        touchTrail.trailCamera = ui.camera;
        // Both trails start at pixel (0, 0), the lower left corner of the screen.
        touchTrail.trailFX = new TrailRenderer[] {
            Place(ui.transform, "TrailA", 0, 0).AddComponent<TrailRenderer>(),
            Place(ui.transform, "TrailB", 0, 0).AddComponent<TrailRenderer>()
        };

        // Achievements: the earned ones and the three records.
        GameObject achieve = ScreenRoot("Achievements", 0, 6000, 1, "UI");
        // One slot per achievement; EA_Last gives the count.
        zgc.achieveObjectArr = new SpriteGameObject[(int)ZombieGameControl.EAchievements.EA_Last];
        for (int i = 0; i < zgc.achieveObjectArr.Length; i++)
        {
            // Four per row, 230 apart from x 160, with rows 130 apart going down from y 600; e.g.
            // i = 5 lands in column 1, row 1, at (390, 470). The image name is achieve_ followed
            // by the achievement's enum name.
            zgc.achieveObjectArr[i] = Sprite(achieve.transform, "achieve_" + (ZombieGameControl.EAchievements)i, 160 + 230 * (i % 4), 600 - 130 * (i / 4), 200, 100);
        }
        zgc.highScoreText = Text(achieve.transform, "HighScore", 300, 260, true);
        zgc.highKilledText = Text(achieve.transform, "HighKilled", 512, 260, true);
        zgc.birdsKilledText = Text(achieve.transform, "BirdsKilled", 724, 260, true);
        // The settings screen makes another back_button. Image finds that name already in the
        // atlas, so both reuse the first entry and its size.
        ButtonScript achieveBack = Button(achieve.transform, "back_button", 512, 100);
        AchieveMenu achieveMenu = achieve.AddComponent<AchieveMenu>();
        achieveMenu.backButton = achieveBack;

        // Settings.
        GameObject settings = ScreenRoot("Settings", 0, 4000, 1, "UI");
        ButtonScript levelBased = Button(settings.transform, "level_based_button", 512, 560);
        ButtonScript neverEnd = Button(settings.transform, "never_ending_button", 512, 440);
        ButtonScript achieveButton = Button(settings.transform, "achievements_button", 512, 320);
        ButtonScript settingsBack = Button(settings.transform, "back_button", 512, 100);
        // The highlight starts over the level-based button's spot.
        SpriteGameObject highlight = Sprite(settings.transform, "button_highlight", 512, 560, 280, 80);
        SettingsMenu settingsMenu = settings.AddComponent<SettingsMenu>();
        settingsMenu.backButton = settingsBack;
        settingsMenu.achieveButton = achieveButton;
        settingsMenu.levelBasedButton = levelBased;
        settingsMenu.neverEndButton = neverEnd;
        settingsMenu.buttonHighLight = highlight;
        settingsMenu.zgameControl = zgc;
        settingsMenu.achieveMenu = achieveMenu;
        // The two menus refer to each other, as do the main and settings menus below; each link
        // can only be set once both objects exist.
        achieveMenu.settingsMenu = settingsMenu;
        zgc.settingsMenu = settingsMenu;

        // Main menu, after the sound manager and the game control.
        GameObject menu = ScreenRoot("MainMenu", 0, 2000, 1, "UI");
        Sprite(menu.transform, "zombie_title", 512, 600, 600, 200);
        ButtonScript startButton = Button(menu.transform, "start_button", 512, 340);
        ButtonScript menuButton = Button(menu.transform, "menu_button", 512, 200);
        MainMenu mainMenu = menu.AddComponent<MainMenu>();
        mainMenu.startButton = startButton;
        mainMenu.menuButton = menuButton;
        mainMenu.zgameControl = zgc;
        mainMenu.settingsMenu = settingsMenu;
        mainMenu.zombieCam = zombieCam;
        settingsMenu.mainMenu = mainMenu;
        zgc.mainMenuScreen = mainMenu;

        // Title screen over everything.
        GameObject title = ScreenRoot("TitleScreen", 0, 10000, 10, "Untagged");
        // Depth 10 orders this camera after the others at 0 and 1, and its image covers the full
        // 1024 x 768 screen.
        Sprite(title.transform, "title_screen", 512, 384, 1024, 768);
        title.AddComponent<TitleScreen>();

        // Closes the scene that BeginScene opened; the caller reaches the other objects through
        // the fields set above.
        Engine.EndScene();
        return zgc;
    }

    // The zombie: ten poses, each with head, shirt and legs, the base pose with its animations.
    static GameObject ZombiePrefab(ZombieGameControl zgc)
    {
        GameObject root = new GameObject("Zombie");
        Zombie zombie = root.AddComponent<Zombie>();
        // One pose for each EPose value below EPose_All.
        zombie.poses = new Pose[(int)Zombie.EPose.EPose_All];
        for (int i = 0; i < zombie.poses.Length; i++)
        {
            // Names the pose after its enum value minus its first six characters, the length of
            // the EPose_ prefix.
            GameObject pose = new GameObject(((Zombie.EPose)i).ToString().Substring(6));
            pose.transform.parent = root.transform;
            zombie.poses[i] = pose.AddComponent<Pose>();
            // The parts of every pose share these three base material instances.
            foreach (Material m in new Material[] { zgc.zombieHeadBaseMaterial, zgc.zombieShirtBaseMaterial, zgc.zombieLegsBaseMaterial })
            {
                GameObject part = new GameObject(m.name);
                part.transform.parent = pose.transform;
                part.AddComponent<SkinnedMeshRenderer>().material = m;
            }
            // Only pose 0 gets the idle, stun, hit and attack clips. idleA is added first, so it
            // becomes the default; every other pose has only a die clip.
            if (i == 0)
            {
                Animations(pose, WrapMode.Loop, "idleA", 2f, "idleB", 2f, "Stun", 1f, "AttackLoop", 1f);
                Animations(pose, WrapMode.Once, "HitLeft", 0.4f, "HitRight", 0.4f, "Attack", 1f, "BreakAway", 1f);
            }
            else
            {
                Animations(pose, WrapMode.Once, "die", 1f);
            }
        }
        Engine.MakePrefab(root);
        return root;
    }

    static GameObject ScreenRoot(string name, float x, float y, float depth, string tag)
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        // Load gives each screen its own y, 2000 apart, so their contents do not overlap. Depth
        // orders the cameras, and tag marks the main camera or the interface.
        go.transform.position = new Vector3(x, y, -100);
        go.AddComponent<Camera>().depth = depth;
        return go;
    }

    // An object placed at a pixel of its screen, in front of the screen's camera.
    static GameObject Place(Transform screen, string name, float px, float py)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = screen;
        // Centres the 1024 x 768 screen on its camera and puts the object 100 in front of it:
        // pixel (980, 720) becomes (468, 336, 100).
        go.transform.localPosition = new Vector3(px - 512, py - 384, 100);
        return go;
    }

    static AudioClip Sound(string name)
    {
        AudioClip clip = new AudioClip();
        clip.name = name;
        clip.length = 1f;
        return clip;
    }

    // Named clips with their lengths; the first one added is the default clip.
    static void Animations(GameObject go, WrapMode wrapMode, params object[] namesAndLengths)
    {
        // Reuses an existing Animation, so a second call on the same object adds to its clips.
        Animation anim = go.animation ?? go.AddComponent<Animation>();
        // The arguments alternate name and length. Each length must be a boxed float such as 2f,
        // because unboxing an int as float throws, and an odd count throws on the missing length.
        for (int i = 0; i < namesAndLengths.Length; i += 2)
        {
            AnimationClip clip = new AnimationClip();
            clip.name = (string)namesAndLengths[i];
            clip.length = (float)namesAndLengths[i + 1];
            clip.wrapMode = wrapMode;
            anim.AddClip(clip, clip.name);
            // Keeps the first clip ever added as the default, even across calls.
            anim.clip = anim.clip ?? clip;
        }
    }

    static Material[] Materials(string baseName)
    {
        return new Material[] { new Material(baseName), new Material(baseName + "B"), new Material(baseName + "C"), new Material(baseName + "D") };
    }

    static int Image(string name, int w, int h)
    {
        // Looks up by name only: a repeated name returns the first entry's index and ignores the
        // new size.
        int index = atlas.FindIndex(t => t.TextureName == name);
        if (index < 0)
        {
            TextureDesc td = new TextureDesc();
            td.TextureName = name;
            td.Width = w;
            td.Height = h;
            // Wraps to a new shelf when the image would pass the right edge. With shelfX 1900 and
            // w 256, 2156 > 2048, so the image starts at x 0, below the tallest image of the last
            // shelf.
            if (shelfX + w > script.atlasMaterial.mainTexture.width)
            {
                shelfX = 0;
                shelfY += shelfHeight;
                shelfHeight = 0;
            }
            td.X = shelfX;
            td.Y = shelfY;
            shelfX += w;
            shelfHeight = System.Math.Max(shelfHeight, h);
            atlas.Add(td);
            script.textureDescriptionArray = atlas.ToArray();
            index = atlas.Count - 1;
        }
        return index;
    }

    static SpriteGameObject Sprite(Transform screen, string image, float px, float py, int w, int h)
    {
        Image(image, w, h);
        // The image is registered first, because the sprite's own atlas lookups need its entry.
        SpriteGameObject sgo = Place(screen, image, px, py).AddComponent<SpriteGameObject>();
        sgo.imageName = image;
        return sgo;
    }

    // A button: its sprite's first animation holds the up, pushed and disabled images.
    static ButtonScript Button(Transform screen, string image, float px, float py)
    {
        SpriteGameObject sgo = Sprite(screen, image, px, py, 256, 96);
        AnimDesc reset = new AnimDesc();
        reset.Name = image + "_reset";
        // The first frame reuses the index that Sprite just registered, followed by the pushed and
        // disabled images; the frame animation steps through the indexes in this order.
        reset.FrameIndexes = new int[] { Image(image, 256, 96), Image(image + "_pushed", 256, 96), Image(image + "_disabled", 256, 96) };
        sgo.animDesc = new AnimDesc[] { reset };
        return sgo.gameObject.AddComponent<ButtonScript>();
    }

    static TextMesh Text(Transform screen, string name, float px, float py, bool shown)
    {
        GameObject go = Place(screen, name, px, py);
        // The shown flag sets only the renderer, so a hidden text still exists and can be enabled
        // later.
        go.AddComponent<MeshRenderer>().enabled = shown;
        return go.AddComponent<TextMesh>();
    }

    static CustomFont Font(Transform screen, string name, SpriteGameObject[] glyphs, SpriteImageMgr sim)
    {
        CustomFont font = Place(screen, name, 512, 384).AddComponent<CustomFont>();
        font.numGlyphs = glyphs;
        font.sim = sim;
        return font;
    }

    // A tally counter drawn in the custom font; a tap on it ends the count. Its layer (16) is
    // the one that gestures see through.
    static TallyUp Tally(Transform screen, string name, SpriteGameObject[] glyphs, SpriteImageMgr sim, SoundMgr soundMgr)
    {
        GameObject go = Place(screen, name, 512, 340);
        go.layer = 16;
        go.AddComponent<BoxCollider>().size = new Vector3(400, 100, 1);
        TallyUp tally = go.AddComponent<TallyUp>();
        // The counter's font is a separate object at the screen centre, not a child of the tally.
        tally.cf = Font(screen, name + "Font", glyphs, sim);
        tally.soundMgr = soundMgr;
        // These clips are made here for this tally only, outside soundMgr.sounds.
        tally.tallyLoop = Sound("tally_loop");
        tally.tallyEnd = Sound("tally_end");
        return tally;
    }
}
