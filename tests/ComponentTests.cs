/*
 * Drives single components through the test engine's scene and frame loop: Engine.BeginScene
 * starts a scene, components are configured, Engine.EndScene finishes it, and Engine.Run or
 * Engine.Frame advances time before the assertions. The Atlas helper opens a scene holding a
 * sprite atlas, and the sprite and move tests then finish that same scene themselves. The class is
 * also the move-start listener that both move kinds call back, so their starts add to one shared
 * counter. Further tests check the seeded random generator, the MNG chunk reader and a generic
 * state machine without any scene at all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

// The studio's other components, each on a GameObject set up as a scene would and run by the loop.
public class ComponentTests : IMoveGoStartedCallBack, IMoveStartedCallBack
{
    /// <summary>
    /// Shared by both MoveStarted overloads, so it counts starts from either move kind together.
    /// </summary>
    int movesStarted;

    public void MoveStarted(goMove cm)
    {
        movesStarted++;
    }

    public void MoveStarted(SgoMove cm)
    {
        movesStarted++;
    }

    /// <summary>
    /// A one-second clip with only a name, enough for components that look sounds up or play them.
    /// </summary>
    static AudioClip Sound(string name)
    {
        AudioClip clip = new AudioClip();
        clip.name = name;
        clip.length = 1f;
        return clip;
    }

    // A scene whose atlas of 1024 x 64 pixels holds square images of 32 pixels, one per name, in a row.
    static void Atlas(params string[] images)
    {
        // Leaves the scene open so the caller can add objects before calling Engine.EndScene.
        Engine.BeginScene();
        SpriteImageMgr sim = new GameObject("sim").AddComponent<SpriteImageMgr>();
        sim.spriteScript = ScriptableObject.CreateInstance<ScriptableScript>();
        // Each image's X is 32 times the first index of its name, so a repeated name would share
        // the first one's place. With eleven names the last starts at X = 320.
        sim.spriteScript.textureDescriptionArray = Array.ConvertAll(images, n => { TextureDesc t = new TextureDesc(); t.TextureName = n; t.X = 32 * Array.IndexOf(images, n); t.Width = t.Height = 32; return t; });
        sim.spriteScript.atlasMaterial = new Material("atlas");
        sim.spriteScript.atlasMaterial.mainTexture = new Texture();
        sim.spriteScript.atlasMaterial.mainTexture.width = 1024;
        sim.spriteScript.atlasMaterial.mainTexture.height = 64;
    }

    [Fact]
    public void CoinsFallPastTheKillLineBackIntoThePoolAndKillCoinsClearsThem()
    {
        Engine.BeginScene();
        GameObject coin = new GameObject("coin");
        coin.AddComponent<MeshRenderer>();
        Engine.MakePrefab(coin);
        Camera cam = new GameObject("coinCam").AddComponent<Camera>();
        cam.enabled = false;
        CoinDumper dumper = new GameObject("dumper").AddComponent<CoinDumper>();
        dumper.coinCamera = cam;
        dumper.coinPrefabs = new GameObject[] { coin };
        dumper.range = new Vector3(200, 10, 5);
        dumper.maxCoins = 10;
        dumper.yKill = -300;
        dumper.coinSounds = new AudioClip[] { Sound("coins") };
        // Coins are cloned from this prefab, and the range, limit and kill height set how many
        // fall and how far.
        Engine.EndScene();
        // Counts only coins whose CheapPhysics is active, meaning still falling.
        Func<int> falling = () => Array.FindAll(Object.FindObjectsOfType(typeof(CheapPhysics)), c => ((CheapPhysics)c).act).Length;
        AudioSource sound = dumper.GetComponent<AudioSource>();

        // After half a second the dump should have the camera on, a looping sound playing and all
        // maxCoins, here 10, coins falling.
        dumper.DumpCoins(1f);
        Engine.Run(0.5f);
        Assert.True(cam.enabled && sound.isPlaying && sound.loop);
        Assert.Equal(10, falling());
        CheapPhysics one = (CheapPhysics)Object.FindObjectOfType(typeof(CheapPhysics));
        float y = one.transform.position.y;
        Engine.Run(0.1f);
        Assert.True(one.transform.position.y < y);
        // By this point every coin has dropped past yKill at -300, so the sound and camera are off
        // and no CheapPhysics objects remain.
        Engine.Run(2f);
        Assert.False(sound.isPlaying);
        Assert.Equal(0, falling());
        Assert.False(cam.enabled);
        Assert.Empty(Object.FindObjectsOfType(typeof(CheapPhysics)));

        // A longer dump is cut short: KillCoins stops the falling coins well before their five
        // seconds, and the sound and camera stop with them.
        dumper.DumpCoins(5f);
        Engine.Run(0.3f);
        dumper.KillCoins();
        Engine.Run(0.5f);
        Assert.Equal(0, falling());
        Assert.False(sound.isPlaying || cam.enabled);
    }

    [Fact]
    public void FadeBlendsTheColourOverItsTimeThenSwitchesOff()
    {
        Engine.BeginScene();
        GameObject go = new GameObject("fade");
        go.AddComponent<MeshRenderer>().material = new Material("fade");
        Fade fade = go.AddComponent<Fade>();
        // With a one-second fade, the green channel is halfway at 0.5 s. The check uses precision
        // 1, meaning one decimal place.
        fade.fadeTime = 1f;
        Engine.EndScene();
        Engine.Run(0.5f);
        Assert.Equal(0.5f, go.renderer.material.GetColor("_Color").g, 1);
        Assert.True(go.active);
        // At 1.1 s the fade is over, so the colour has reached white and the object has switched
        // itself off.
        Engine.Run(0.6f);
        Assert.Equal(Color.white.ToString(), go.renderer.material.GetColor("_Color").ToString());
        Assert.False(go.active);
    }

    [Fact]
    public void MovesWaitThenGoAtTheirSpeedCallingBackOnce()
    {
        Atlas("card");
        goMove go = new GameObject("go").AddComponent<goMove>();
        go.gameObject.AddComponent<MeshRenderer>();
        SgoMove sgo = new GameObject("sgo").AddComponent<SpriteGameObject>().gameObject.AddComponent<SgoMove>();
        sgo.GetComponent<SpriteGameObject>().imageName = "card";
        Engine.EndScene();
        // This test object is registered with both moves, so each start adds to movesStarted.
        go.RegisterMoveStarted(this);
        sgo.RegisterMoveStarted(this);
        // Both moves wait 0.5 s before starting. At 0.45 s neither has started or moved.
        go.MoveCard(Vector3.zero, new Vector3(100, 0, 0), 100f, 0.5f);
        sgo.MoveCardFromCurrent(new Vector3(0, 50, 0), 100f, 0.5f);
        Engine.Run(0.45f);
        Assert.Equal(0, movesStarted);
        Assert.Equal(0f, go.transform.position.x);
        // At 1.05 s both have started. The sprite has covered 50 units at speed 100 in 0.5 s and
        // is done, while the other still has 100 units to go, which takes a full second.
        Engine.Run(0.6f);
        Assert.Equal(2, movesStarted);
        Assert.True(go.IsInMotion && sgo.DoneMoving);
        Assert.Equal(new Vector3(0, 50, 0).ToString(), sgo.transform.position.ToString());
        // Once the second move ends the count is still 2, so each move reports its start only
        // once.
        Engine.Run(0.5f);
        Assert.Equal(2, movesStarted);
        Assert.True(go.DoneMoving);
        Assert.Equal(new Vector3(100, 0, 0).ToString(), go.transform.position.ToString());
        go.ShowHide(false);
        sgo.ShowHide(false);
        Assert.False(go.renderer.enabled || sgo.GetComponent<SpriteGameObject>().Visible);
    }

    [Fact]
    public void RetriggerShowsItsBannerWithSoundThenHides()
    {
        Engine.BeginScene();
        GameObject go = new GameObject("retrigger");
        // The banner children are added in this order. The retrigger count of 8 should light only
        // the second one, banners[1].
        foreach (string banner in new string[] { "05_MFSA", "08_MFSA", "15_MFSA", "20_MFSA" })
        {
            GameObject child = new GameObject(banner);
            child.transform.parent = go.transform;
            child.AddComponent<MeshRenderer>().enabled = false;
        }
        AnimationClip clip = new AnimationClip();
        clip.name = "show";
        clip.length = 2f;
        Animation anim = go.AddComponent<Animation>();
        anim.AddClip(clip, "show");
        anim.clip = clip;
        RetriggerSpins spins = go.AddComponent<RetriggerSpins>();
        spins.soundEffect = Sound("retrigger");
        Engine.EndScene();
        spins.ShowRetrigger(8);
        // A single frame is enough for the banner, animation, state flag and sound to start.
        Engine.Frame();
        Renderer[] banners = go.GetComponentsInChildren<Renderer>();
        Assert.True(banners[1].enabled && spins.playing && anim.isPlaying && go.GetComponent<AudioSource>().isPlaying);
        Assert.False(banners[0].enabled || banners[2].enabled);
        // The banner is still lit after three seconds, beyond the clip's two-second length, and it
        // is gone by 3.5 s.
        Engine.Run(3f);
        Assert.True(banners[1].enabled);
        Engine.Run(0.5f);
        Assert.False(banners[1].enabled || spins.playing);
    }

    [Fact]
    public void RandomNumbersAreSeededFromTheDeviceIdAndStayInRange()
    {
        // The device id is global, so it is saved here and restored once the generators are built.
        string id = SystemInfo.deviceUniqueIdentifier;
        SystemInfo.deviceUniqueIdentifier = "123";
        // Each id gives a fixed triple of seeds. An id that is not hexadecimal digits gives three
        // non-zero seeds.
        Assert.Equal(new uint[] { 0, 0x918, 0 }, new MHRandom().Seeds);
        SystemInfo.deviceUniqueIdentifier = "0A1B";
        Assert.Equal(new uint[] { 0, 0x50D80, 0 }, new MHRandom().Seeds);
        SystemInfo.deviceUniqueIdentifier = "not-an-id";
        MHRandom a = new MHRandom();
        Assert.Equal(new uint[] { 0xDEAD0892, 0xA4BC7D, 0x10623A4 }, a.Seeds);
        SystemInfo.deviceUniqueIdentifier = id;
        // A zero middle argument leaves the middle seed as it was, which is why it still reads
        // 0xA4BC7D afterwards.
        a.InitSeeds(7, 0, 9);
        Assert.Equal(new uint[] { 7, 0xA4BC7D, 9 }, a.Seeds);
        MHRandom b = new MHRandom();
        b.InitSeeds(7, 0xA4BC7D, 9);
        // Range(-10, 10) stays within -10 to 9, so the upper bound is excluded. Two generators
        // with equal seeds give the same sequence.
        for (int i = 0; i < 200; i++)
        {
            int r = a.Range(-10, 10);
            Assert.InRange(r, -10, 9);
            Assert.Equal(r, b.Range(-10, 10));
        }

        Engine.BeginScene();
        new GameObject("test").AddComponent<TestRandom>();
        Engine.EndScene();
        // TestRandom prints one "R=" line per frame, so three frames of console output contain
        // three of them.
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        Engine.Run(3 * Engine.FrameTime);
        Console.SetOut(console);
        Assert.Equal(3, log.ToString().Split("R=").Length - 1);
    }

    /// <summary>
    /// Writes a four-byte big-endian length with only its low byte set, so lengths must stay under
    /// 256. Then come the four ASCII type bytes, the length data bytes and four more zero bytes for
    /// the trailing check field.
    /// </summary>
    static byte[] Chunk(string type, int length)
    {
        List<byte> bytes = new List<byte> { 0, 0, 0, (byte)length };
        bytes.AddRange(Encoding.ASCII.GetBytes(type));
        bytes.AddRange(new byte[length + 4]);
        return bytes.ToArray();
    }

    [Fact]
    public void MngStreamsAreReadIntoTypedChunksAndWrongOnesRefused()
    {
        // Each chunk type maps to the typed wrapper that should accept a chunk read with that
        // type.
        Dictionary<string, Func<CMNGChunk, CMNGChunk>> typed = new Dictionary<string, Func<CMNGChunk, CMNGChunk>> {
            { "IHDR", c => new CIHDRChunk(c) }, { "PLTE", c => new CPLTEChunk(c) }, { "IDAT", c => new CIDATChunk(c) },
            { "IEND", c => new CIENDChunk(c) }, { "BACK", c => new CBACKChunk(c) }, { "bKGD", c => new CBKGDChunk(c) },
            { "TERM", c => new CTERMChunk(c) }, { "MEND", c => new CMENDChunk(c) }
        };
        MemoryStream stream = new MemoryStream();
        // The stream opens with the eight header bytes that CMngHeader.Read expects, followed by
        // one chunk per type with lengths 0, 1, 2 and so on.
        stream.Write(new byte[] { 0x8A, (byte)'M', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A });
        int length = 0;
        foreach (string type in typed.Keys)
        {
            stream.Write(Chunk(type, length++));
        }
        stream.Position = 0;
        new CMngHeader().Read(stream);
        length = 0;
        // Chunks are read back in the same dictionary order they were written in, so each one's
        // length matches the counter.
        foreach (KeyValuePair<string, Func<CMNGChunk, CMNGChunk>> type in typed)
        {
            CMNGChunk chunk = new CMNGChunk();
            chunk.Read(stream);
            CMNGChunk t = type.Value(chunk);
            Assert.Equal(type.Key, t.ChunkType);
            Assert.Equal((uint)length++, t.ChunkLength);
        }
        CMNGChunk plte = new CMNGChunk();
        plte.Read(new MemoryStream(Chunk("PLTE", 0)));
        Assert.True(new CPLTEChunk(plte).IsEmpty());
        // A typed wrapper refuses a chunk of another type, and the header reader refuses a header
        // that differs from the one written above.
        Assert.Throws<ApplicationException>(() => new CIDATChunk(plte));
        Assert.Throws<ApplicationException>(() => new CMngHeader().Read(new MemoryStream(Encoding.ASCII.GetBytes("\x89PNG\r\n\x1a\n"))));
    }

    [Fact]
    public void SpritesComeFromTheAtlasAnimateAndMakeCustomFontNumbers()
    {
        Atlas("num_0", "num_1", "num_2", "num_3", "num_4", "num_5", "num_6", "num_7", "num_8", "num_9", "wide");
        ScriptableScript atlas = ((SpriteImageMgr)Object.FindObjectOfType(typeof(SpriteImageMgr))).spriteScript;
        // The last image, "wide", is made 64 wide. Its X stays 320, the slot given by its index
        // 10.
        atlas.textureDescriptionArray[10].Width = 64;
        int index;
        Assert.True(atlas.FindTexture("num_7", out index));
        Assert.Equal(7, index);
        Assert.False(atlas.FindTexture("missing", out index));
        // A missing name gives false and an index of -1.
        Assert.Equal(-1, index);
        CustomFont font = new GameObject("font").AddComponent<CustomFont>();
        font.numGlyphs = new SpriteGameObject[10];
        for (int i = 0; i < 10; i++)
        {
            font.numGlyphs[i] = new GameObject("glyph").AddComponent<SpriteGameObject>();
            font.numGlyphs[i].imageName = "num_" + i;
        }
        Engine.EndScene();
        // After one frame the glyph sprites that make up the font's templates are hidden.
        Engine.Frame();
        Assert.False(font.numGlyphs[3].Visible);

        SpriteGameObject sgo = SpriteGameObject.CreateSpriteGameObject("wide", true);
        Assert.Equal(64, sgo.width);
        Mesh quad = sgo.GetComponent<MeshFilter>().sharedMesh;
        // With the default origin the quad is centred on the object.
        Assert.Equal("(0.0, 0.0, 0.0)", quad.bounds.center.ToString());
        // the quad shows the image's place in the atlas, drawn with the atlas's material
        Assert.Equal(new Vector2[] { new Vector2(0.3125f, 1f), new Vector2(0.375f, 1f), new Vector2(0.375f, 0.5f), new Vector2(0.3125f, 0.5f) }, quad.uv);
        Assert.Same(atlas.atlasMaterial, sgo.renderer.sharedMaterial);
        sgo.Flags = SpriteGameObject.ESpriteImageOriginFlags.ESIOF_UpperLeft;
        // With the upper-left origin the 64 x 32 quad hangs right and down from the object, so its
        // centre is (32, -16).
        Assert.Equal("(32.0, -16.0, 0.0)", sgo.GetComponent<MeshFilter>().sharedMesh.bounds.center.ToString());
        // The frames are atlas indices 1, 2 and 3, meaning num_1 to num_3. Over 14 looping frames
        // only those three names appear, and the width follows them back to 32.
        sgo.CreateAnimation(new int[] { 1, 2, 3 }, "count", WrapMode.Loop);
        sgo.animation.Play("count");
        List<string> shown = new List<string>();
        for (int i = 0; i < 14; i++)
        {
            Engine.Frame();
            shown.Add(sgo.imageName);
        }
        Assert.Equal(new string[] { "num_1", "num_2", "num_3" }, new HashSet<string>(shown));
        Assert.Equal(32, sgo.width);
        // each frame rebuilds the one quad of the sprite, no new mesh
        Assert.Same(quad, sgo.GetComponent<MeshFilter>().sharedMesh);
        SpriteGameObject.DestroyGameObject(sgo);
        // Destroying the sprite also destroys its mesh.
        Assert.False(sgo || quad);

        // Three digits of 32 pixels each give 96.
        Assert.Equal(96, font.GetNumWidth(407));
        GameObject num = font.CreateNum(407);
        SpriteGameObject[] glyphs = num.GetComponentsInChildren<SpriteGameObject>();
        Assert.Equal(new string[] { "num_4", "num_0", "num_7" }, Array.ConvertAll(glyphs, g => g.imageName));
        // The digits are placed left to right from -48, half the 96 width, in steps of 32, so the
        // number is centred on its parent.
        Assert.Equal(new float[] { -48, -16, 16 }, Array.ConvertAll(glyphs, g => g.transform.localPosition.x));
        font.DeleteNum(num);
        Assert.False(num || glyphs[0]);
    }

    [Fact]
    public void TheEditorsGizmoBoxHasTheDesiredResolution()
    {
        Engine.BeginScene();
        Camera2DWindow window = new GameObject("window").AddComponent<Camera2DWindow>();
        window.transform.position = new Vector3(10, 20, 0);
        window.desiredResolution = new Vector2(1024, 768);
        Engine.EndScene();
        Engine.Frame();
        // The gizmo is a yellow wire box at the window's position, sized to the desired
        // resolution.
        window.OnDrawGizmos();
        Assert.Equal(Color.yellow.ToString(), Gizmos.color.ToString());
        Assert.Equal("(10.0, 20.0, 0.0)", Gizmos.lastWireCube.center.ToString());
        Assert.Equal("(1024.0, 768.0, 0.0)", Gizmos.lastWireCube.size.ToString());
    }

    /// <summary>
    /// Records each enter and leave in the shared log so the test can see the order of calls.
    /// </summary>
    class Step : FSMState<List<string>>
    {
        string name;

        public Step(string name)
        {
            this.name = name;
        }

        public override void DoBeforeEntering(List<string> log) { log.Add("enter " + name); }
        public override void DoBeforeLeaving(List<string> log) { log.Add("leave " + name); }
    }

    [Fact]
    public void StateMachinesTakeTheFirstTrueTransitionAndRefuseUnknownOnes()
    {
        List<string> log = new List<string>();
        FSMSystem<List<string>> fsm = new FSMSystem<List<string>>();
        Step a = new Step("a"), b = new Step("b"), c = new Step("c");
        fsm.AddState(a);
        fsm.AddState(b);
        fsm.AddState(c);
        bool go = false;
        // Both transitions out of a test the same flag. Once it is true, the one added first, to
        // b, is taken.
        FSMState<List<string>>.TransitionDelegate toB = () => go, toC = () => go;
        a.AddTransition(toB, b);
        a.AddTransition(toC, c);
        // The first state added is current. While go is false, Update keeps it there.
        fsm.Update(log);
        Assert.Same(a, fsm.CurrentState);
        go = true;
        fsm.Update(log);
        Assert.Same(b, fsm.CurrentState);
        Assert.Equal(new string[] { "enter a", "leave a", "enter b" }, log);

        StringWriter errors = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(errors);
        // Performing a transition that b does not have, and adding a transition with a null
        // condition, each print one ERROR and change nothing.
        fsm.PerformTransition(toC, log);
        b.AddTransition(null, c);
        Console.SetOut(console);
        Assert.Same(b, fsm.CurrentState);
        Assert.Equal(2, errors.ToString().Split("ERROR").Length - 1);
        // SetCurrentState writes nothing to the log. The next Update enters a and, since go is
        // still true, leaves it for b in the same call.
        fsm.SetCurrentState(a);
        Assert.Equal(3, log.Count);
        fsm.Update(log);
        Assert.Equal(new string[] { "enter a", "leave a", "enter b" }, log.GetRange(3, 3));
    }
}
