/*
 * Turns typed lines into simulated device input and reports the scene as text. Run splits a line
 * into a verb and float arguments and picks a case by verb and argument count. Each case does one
 * of two things: it sets Input.touches or Input.acceleration and steps Engine.Frame, or it sends
 * application messages through Engine.SendToAll. Touch gestures go through Stroke, which calls
 * Touches once per frame, so in any frame all fingers share one phase. Describe reads the result
 * afterwards: cameras by depth with the visible renderers inside each camera's box, then the
 * playing AudioSources and the media player streams.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

// The player's hand on the device: typed commands become touches, shakes and application
// messages, run through the engine's frames of 1/60 s. Describe tells what is on screen.
public static class Player
{
    // Runs one command; false if it is not one.
    public static bool Run(string line)
    {
        // Empty entries are removed, so several spaces can separate arguments, and a blank line
        // leaves words empty.
        string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // There is one slot per argument after the verb. Math.Max keeps the length at zero when
        // words is empty, where words.Length - 1 would be -1 and the allocation would throw.
        float[] n = new float[Math.Max(words.Length - 1, 0)];
        for (int i = 1; i < words.Length; i++)
        {
            // Arguments parse with the invariant culture, so 1.5 reads the same on any locale. A
            // single non-number makes the whole line unknown before anything runs.
            if (!float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i - 1]))
            {
                return false;
            }
        }
        // The case key is the verb plus the argument count, so "tap 100 200" gives "tap/2". The
        // right verb with the wrong count, or an empty line with its empty key, falls to default
        // and returns false.
        switch (words.Length == 0 ? string.Empty : words[0] + "/" + n.Length)
        {
            case "tap/2":
                // With 2 frames the finger goes Began then Ended at the same point, followed by a
                // frame with no touch.
                Stroke(2, t => new Vector2[] { new Vector2(n[0], n[1]) });
                break;
            case "slash/4":
                // The finger moves in a straight line from (n0, n1) to (n2, n3) over 8 frames.
                // Here t runs 0, 1/7, ... 1, so the fourth frame lies 3/7 of the way along.
                Stroke(8, t => new Vector2[] { new Vector2(n[0] + (n[2] - n[0]) * t, n[1] + (n[3] - n[1]) * t) });
                break;
            case "pinch/4":
                // The fingers stay centred on (n0, n1) while their distance goes from n2 to n3.
                // For example, pinch 500 300 100 300 starts with fingers at x 450 and 550 and ends
                // at x 350 and 650.
                Stroke(8, t => Fingers(new Vector2(n[0], n[1]), n[2] + (n[3] - n[2]) * t));
                break;
            case "shake/0":
                // i % 4 < 2 gives x acceleration +1.5, +1.5, -1.5, -1.5, twice over eight frames,
                // then a frame at rest.
                for (int i = 0; i < 8; i++)
                {
                    Input.acceleration = new Vector3(i % 4 < 2 ? 1.5f : -1.5f, 0, 0);
                    Engine.Frame();
                }
                Input.acceleration = Vector3.zero;
                Engine.Frame();
                break;
            case "wait/1":
                // The half-frame margin in Engine.Run rounds to whole frames, so wait 0.5 runs 30
                // frames.
                Engine.Run(n[0]);
                break;
            case "pause/0":
                // Focus is lost before the pause is sent, and resume reverses that order. No frame
                // runs for these messages, so scripts only update on the next command that steps
                // frames.
                Engine.SendToAll("OnApplicationFocus", false);
                Engine.SendToAll("OnApplicationPause", true);
                break;
            case "resume/0":
                Engine.SendToAll("OnApplicationPause", false);
                Engine.SendToAll("OnApplicationFocus", true);
                break;
            case "quit/0":
                // Only the message is sent here; Program leaves its loop itself after a quit line.
                Engine.SendToAll("OnApplicationQuit", null);
                break;
            default:
                return false;
        }
        return true;
    }

    // Fingers down, moving over the frames, up, then a frame with no touch; at(t) places them for t from 0 to 1.
    static void Stroke(int frames, Func<float, Vector2[]> at)
    {
        for (int i = 0; i < frames; i++)
        {
            // The first frame is Began, the last is Ended, and the rest are Moved. With 2 frames
            // there is no Moved frame.
            TouchPhase phase = i == 0 ? TouchPhase.Began : (i == frames - 1 ? TouchPhase.Ended : TouchPhase.Moved);
            // t = i / (frames - 1) reaches exactly 1 on the last frame. Both callers pass at least
            // 2, since 1 frame would divide 0 by 0.
            Touches(phase, at(i / (float)(frames - 1)));
        }
        // With no positions this sets an empty touch array, so the following frame sees no fingers
        // at all.
        Touches(TouchPhase.Ended);
    }

    // Two fingers about the centre, their distance going from one to the other.
    static Vector2[] Fingers(Vector2 centre, float distance)
    {
        Vector2 half = new Vector2(distance * 0.5f, 0);
        return new Vector2[] { centre - half, centre + half };
    }

    /// <summary>
    /// All touches are replaced at once and exactly one frame runs. fingerId is the index into
    /// positions, so each finger keeps its id through a stroke.
    /// </summary>
    static void Touches(TouchPhase phase, params Vector2[] positions)
    {
        Touch[] touches = new Touch[positions.Length];
        for (int i = 0; i < positions.Length; i++)
        {
            touches[i].fingerId = i;
            touches[i].position = positions[i];
            touches[i].phase = phase;
        }
        Input.touches = touches;
        Engine.Frame();
    }

    // What each enabled camera shows, by depth: sprites, custom-font numbers, texts, zombies and
    // other drawn objects with their screen positions; then the sounds and the music playing.
    public static string Describe()
    {
        StringBuilder sb = new StringBuilder();
        List<Camera> cameras = new List<Camera>(Camera.allCameras);
        // Lower depth comes first in the listing.
        cameras.Sort((a, b) => a.depth.CompareTo(b.depth));
        foreach (Camera cam in cameras)
        {
            sb.AppendLine("[" + cam.name + "]");
            Plane[] planes = GeometryUtility.CalculateFrustumPlanes(cam);
            // told is kept per camera: an object may appear under several cameras but only once
            // under each, even when several child renderers map to the same number or zombie.
            HashSet<GameObject> told = new HashSet<GameObject>();
            foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(Renderer)))
            {
                Renderer r = (Renderer)o;
                GameObject go = r.gameObject;
                Transform parent = go.transform.parent;
                Vector3 pos = go.transform.position;
                MeshFilter mf = go.GetComponent<MeshFilter>();
                if (mf != null && mf.sharedMesh != null)
                {
                    // pos is offset by the mesh's local bounds centre, without the transform's
                    // scale or rotation.
                    pos += mf.sharedMesh.bounds.center;
                }
                TextMesh tm = go.GetComponent<TextMesh>();
                // Skipped are disabled renderers, trails, empty texts, and objects whose 1-unit
                // box around pos lies wholly outside the camera's planes.
                if (!r.enabled || r is TrailRenderer || (tm != null && tm.text.Length == 0) || !GeometryUtility.TestPlanesAABB(planes, new Bounds(pos, Vector3.one)))
                {
                    continue;
                }
                string what;
                // A renderer under an object named number is listed as its parent's digits. go
                // becomes the parent, so told merges the glyphs into one line.
                if (parent != null && parent.name == "number")
                {
                    go = parent.gameObject;
                    what = "number " + Digits(go);
                }
                else if (parent != null && parent.GetComponent<Pose>() != null)
                {
                    // A child of an object holding a Pose reports that object's name. The other
                    // children of the same object are then dropped by told.
                    go = parent.gameObject;
                    what = "zombie " + go.name;
                }
                else if (go.GetComponent<SpriteGameObject>() != null)
                {
                    what = "sprite " + go.GetComponent<SpriteGameObject>().imageName;
                }
                else if (tm != null)
                {
                    what = "text \"" + tm.text + "\"";
                }
                else
                {
                    what = go.name;
                }
                if (told.Add(go))
                {
                    // The cast to Vector2 drops the depth, and its ToString prints whole pixels.
                    sb.AppendLine("  " + what + " at " + (Vector2)cam.WorldToScreenPoint(pos));
                }
            }
        }
        List<string> sounds = new List<string>();
        foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)))
        {
            if (((AudioSource)o).isPlaying)
            {
                // A clip is listed once for each source playing it.
                sounds.Add(((AudioSource)o).clip.name);
            }
        }
        sb.AppendLine("sounds: " + string.Join(", ", sounds));
        // Append rather than AppendLine leaves no trailing newline; Console.WriteLine in Program
        // supplies it.
        sb.Append("music: " + string.Join(", ", AndroidJavaObject.playingStreams));
        return sb.ToString();
    }

    static string Digits(GameObject number)
    {
        string digits = string.Empty;
        foreach (SpriteGameObject glyph in number.GetComponentsInChildren<SpriteGameObject>())
        {
            // The last character of each glyph's imageName is taken in child order, so names
            // ending in 4 then 2 give "42".
            digits += glyph.imageName.Substring(glyph.imageName.Length - 1);
        }
        return digits;
    }
}
