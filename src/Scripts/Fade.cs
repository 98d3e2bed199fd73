/*
 * Blends the material colour linearly from startColor to endColor over fadeTime seconds, then
 * deactivates its GameObject once the blend is complete. StartFade restarts the timer.
 */
using UnityEngine;

public class Fade : MonoBehaviour {
    public Color startColor = Color.black;
    public Color endColor = Color.white;
    float alpha;
    public float fadeTime;
    float curFadeTime;
    Material mat;

    void Awake() {
        MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();
        mat = mr.material;
        // Shows red until SetStartColor or the first Update overwrites it.
        mat.SetColor("_Color", new Color(1,0,0,1));
    }

    // Use this for initialization
    void Start() {
        curFadeTime = 0f;
    }
	
    public void SetStartColor(Color c) {
        startColor = c;
        mat.SetColor("_Color", c);
    }

    public void SetEndColor(Color c) {
        endColor = c;
    }

    public void StartFade(float time) {
        fadeTime = time;
        curFadeTime = 0f;
    }

	void Update () {
        curFadeTime += Time.deltaTime;
        // Clamped to 1 so the colour holds at endColor. With fadeTime 2, after 0.5 s t is 0.25:
        // three quarters start colour and one quarter end colour.
        float t = curFadeTime / fadeTime;
        if (t > 1.0) {
            t = 1;
        }


        Color newColor = new Color((1-t) * startColor.r + t * endColor.r,
                                   (1-t) * startColor.g + t * endColor.g,
                                   (1-t) * startColor.b + t * endColor.b,
                                   (1-t) * startColor.a + t * endColor.a);

        mat.SetColor("_Color",newColor);

        if (t == 1.0) {
            gameObject.active = false;
        }
	}
}
