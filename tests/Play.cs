using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// Plays the zombie scene of example/ as a player does: typed commands, and the screen read back.
static class Play
{
    // The tests keep their own saved prefs beside their build, never a player's.
    [ModuleInitializer]
    internal static void OwnPrefs()
    {
        // This runs before any test touches PlayerPrefs, so no test reads or writes a player's own
        // prefs.
        PlayerPrefs.file = Path.Combine(AppContext.BaseDirectory, "test-playerprefs.txt");
    }

    public static ZombieGameControl Load()
    {
        // Every test that loads the scene starts with no saved prefs.
        PlayerPrefs.DeleteAll();
        ZombieGameControl zgc = ZombieScene.Load();
        // One frame lets the scene start before the first command.
        Engine.Frame();
        return zgc;
    }

    // The start run anew in a process of its own on the same saved prefs; what it printed.
    public static string NextStart(params string[] commands)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "example.dll");
        start.WorkingDirectory = AppContext.BaseDirectory;
        // The child process reads and writes the same prefs file as the tests.
        start.Environment["PLAYER_PREFS_FILE"] = PlayerPrefs.file;
        start.RedirectStandardInput = start.RedirectStandardOutput = true;
        using (Process process = Process.Start(start))
        {
            process.StandardInput.WriteLine(string.Join("\n", commands));
            // Closing input ends the commands. Reading all output before waiting keeps a full pipe
            // from stalling the child.
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }
    }

    public static void Do(params string[] commands)
    {
        foreach (string c in commands)
        {
            Assert.True(Player.Run(c), c);
        }
    }

    public static string Screen()
    {
        return Player.Describe();
    }

    public static void Shows(params string[] things)
    {
        string screen = Player.Describe();
        foreach (string t in things)
        {
            Assert.Contains(t, screen);
        }
    }

    public static void Hides(params string[] things)
    {
        string screen = Player.Describe();
        foreach (string t in things)
        {
            Assert.DoesNotContain(t, screen);
        }
    }

    // From the title past the main menu's Start into the first zombie.
    public static ZombieGameControl Start(bool neverEnding = false)
    {
        ZombieGameControl zgc = Load();
        if (neverEnding)
        {
            Do("tap 512 200", "tap 512 440", "tap 512 100");
        }
        Do("wait 4", "tap 512 340");
        return zgc;
    }

    // The sign that has just popped up, as a player sees it appear.
    public static string Sign(ZombieGameControl zgc)
    {
        foreach (SpriteGameObject sgo in zgc.gestureSprites)
        {
            // A sign that is visible and still animating is the one that has just appeared.
            if (sgo.Visible && sgo.animation.isPlaying)
            {
                return sgo.imageName;
            }
        }
        return null;
    }

    public static bool Until(System.Func<bool> done, float seconds = 10f)
    {
        // Time is counted in frames of Engine.FrameTime, not wall-clock time, so ten seconds means
        // ten simulated seconds.
        for (float t = 0; t < seconds && !done(); t += Engine.FrameTime)
        {
            Engine.Frame();
        }
        // Checking once more lets a condition met on the last frame count.
        return done();
    }

    public static void Gesture(string sign)
    {
        if (sign.Contains("tap"))
        {
            Do("tap 300 300");
        }
        else if (sign.Contains("slash"))
        {
            Do("slash 200 300 800 300");
        }
        else
        {
            Do(sign.Contains("expand") ? "pinch 512 300 100 400" : "pinch 512 300 400 100");
        }
    }

    // Does another gesture than the zombie's sign asks for.
    public static void Miss(ZombieGameControl zgc)
    {
        Assert.True(Until(() => Sign(zgc) != null));
        Do("wait 0.1");
        // A tap sign gets a slash, and any other sign gets a tap.
        Gesture(Sign(zgc).Contains("tap") ? "slash" : "tap");
    }

    // The time the zombie of this sign allows, less the extra for two fingers.
    public static float TimeAllowed(ZombieGameControl zgc, string sign)
    {
        // Expand and squish signs allow an extra 0.25 seconds, which is taken off so different
        // signs compare fairly.
        return zgc.timeLeftMeter.TotalTime - (sign.Contains("expand") || sign.Contains("squish") ? 0.25f : 0f);
    }

    // Does what the zombie's sign asks until it dies; returns the sign.
    public static string Kill(ZombieGameControl zgc)
    {
        string sign = null;
        Assert.True(Until(() => (sign = Sign(zgc)) != null), "no sign shown");
        Zombie z = zgc.closestZombie;
        // The 60 tries leave room for a boss that needs a row of hits.
        for (int i = 0; i < 60 && !z.Dead; i++)
        {
            Do("wait 0.1");
            // The last sign seen is kept when none shows between hits.
            sign = Sign(zgc) ?? sign;
            Gesture(sign);
            // Being attacked means a gesture missed.
            Assert.False(z.GettingAttacked, "attacked");
        }
        Assert.True(z.Dead);
        return sign;
    }
}
