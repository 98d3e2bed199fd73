/*
 * Builds on-screen numbers from digit sprites. Each character's offset from the digit zero indexes
 * numGlyphs: indices 0 to 9 are plain digits and 10 to 19 highlighted ones. CreateNum lays the
 * sprites out as children of a new GameObject centred on its origin. The width and height helpers
 * read the plain glyphs, so callers can place a number before creating it, and DeleteNum tears one
 * down.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomFont : MonoBehaviour {
    public SpriteGameObject[] numGlyphs;
    public SpriteImageMgr sim;
    int unicodeZero;

    void Awake() {
        // Stores the code of the character that formatting 0 produces, so each digit character
        // maps straight to its glyph index.
        string s = string.Format("{0:d}",0);
        unicodeZero = s[0];

        foreach (SpriteGameObject sgo in numGlyphs) {
            // The template glyphs stay hidden; only their image names and sizes are used.
            sgo.Visible = false;
        }
    }

    public void SetVisibility(GameObject numGo, bool vis) {
        SpriteGameObject[] sgos = numGo.GetComponentsInChildren<SpriteGameObject>();
        foreach (SpriteGameObject sgo in sgos) {
            sgo.Visible = vis;
        }
    }

    public int GetCharHeight() {
        return numGlyphs[0].height;
    }

    public int GetCharWidth(char c) {
        int charIndex = c - unicodeZero;
        return numGlyphs[charIndex].width;
    }

    public int GetNumWidth(int num) {
        string numToShow = string.Format("{0:d}", num);
        int totalWidth = 0;
        foreach (char c in numToShow) {
            int charIndex = c - unicodeZero;
            totalWidth += numGlyphs[charIndex].width;
        }
        return totalWidth;
    }

    public void DeleteNum(GameObject numGo) {
        SpriteGameObject[] sgos = numGo.GetComponentsInChildren<SpriteGameObject>();
        for (int i = 0; i < sgos.Length; ++i) {
            SpriteGameObject.DestroyGameObject(sgos[i]);
            sgos[i] = null;
        }

        Destroy(numGo);
        System.GC.Collect(0);
    }

    public GameObject CreateNum(int num, bool highlighted = false) {
        GameObject numGo = new GameObject("number");
        string numToShow = string.Format("{0:d}", num);
        int totalWidth = 0;
        int totalHeight = 0;
        List<SpriteGameObject> sgoList = new List<SpriteGameObject>();

        foreach (char c in numToShow) {
            int charIndex = c - unicodeZero;

            if (highlighted) {
                charIndex += 10;
            }

            totalWidth += numGlyphs[charIndex].width;
            totalHeight += numGlyphs[charIndex].height;

            SpriteGameObject sgo = SpriteGameObject.CreateSpriteGameObject(numGlyphs[charIndex].imageName, true);
            sgoList.Add(sgo);
            sgo.Flags = SpriteGameObject.ESpriteImageOriginFlags.ESIOF_UpperLeft;
            sgo.transform.parent = numGo.transform;

            sgo.transform.localPosition = Vector3.zero;
        }

        // Starting at minus half the total width centres the row horizontally: widths 10 and 12
        // give starts of -11 and -1. yStart is half the average glyph height, so with upper-left
        // origins the row is also centred vertically.
        float xStart = -(totalWidth/2.0f);
        float yStart = (numToShow.Length == 0) ? 0 : ((float)totalHeight/numToShow.Length) * 0.5f;

        foreach (SpriteGameObject sgo in sgoList) {
            sgo.transform.localPosition = new Vector3(xStart, yStart, 0);
            xStart += sgo.width;
        }

        return numGo;
    }
}
