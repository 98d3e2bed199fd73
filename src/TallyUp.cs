using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]
public class TallyUp : MonoBehaviour {
	public int curScore;						// current score that's being tallyed up
	public float curScoreF;		
	public int desiredScore;					// score to tally up to
	public float unitsPerSecond;					// via SetUpScore()
	private bool changed = false;				// has the score changed?
	private TextMesh tm;
	public CustomFont cf;      // if we don't have one, then go old-school
	private GameObject fontString;              // our "string" of CustomFont num objects
	private List<GameObject> tallyUpListeners;	// who to message upon tallyup completion
	public SoundMgr soundMgr;
	public AudioClip tallyLoop;
	public AudioClip tallyEnd;
	public bool tallyUpDone = true;
	private bool visible = false;
    private float baseFontCharSize;		// we get bigger and bigger when we have more digits

	public void AddListener(GameObject go) {
		tallyUpListeners.Add(go);
	}

	void Awake() {
		if (soundMgr == null) {
			soundMgr = FindObjectOfType(typeof(SoundMgr)) as SoundMgr;
		}
		tallyUpListeners = new List<GameObject>();
		tm = gameObject.GetComponent<TextMesh>();
		curScore = 0;
		SetScore(curScore);
        // Resizing only applies to the TextMesh path, so CustomFont uses a base of 1.
        baseFontCharSize = cf != null ? 1 : tm.characterSize;
        Visible = false;
	}
	
	void SetScore(int score) {
		if (cf != null) {
			if (fontString) {
                cf.DeleteNum(fontString);
				fontString = null;
			}
			// Number objects are built only while visible. Turning Visible on rebuilds them.
			if (Visible) {
				fontString = cf.CreateNum(score);

				fontString.transform.parent = gameObject.transform; //  make us the parent of the CustomFont
				fontString.transform.localPosition = Vector3.zero;
			}

		} else if (tm != null) {
			tm.text = curScore.ToString ();
		}
	}

	void Start () {
    }

	// usually used to set the initial score
	public void SetCurrentScore(int newAmount) {
		// changed forces one redraw even though the score equals its target.
		curScore = desiredScore = newAmount;
		curScoreF = curScore;
		tallyUpDone = true;
		changed = true;
	}

	public bool Visible {
		get { return visible; }
		set {
			visible = value;
			if (fontString) {
				cf.DeleteNum(fontString);
			}
			// only bother with CustomFont creation if we're visible
			if (visible) {
				SetScore(curScore);
			} else {
				// Hiding jumps straight to the target score, so a hidden tally never ramps.
				EndTallyup ();
			}
		}
	}

	// tally up amount of points, taking numSeconds to get there (butting up scores if > 1, otherwise, smoothly ramping up
	public void SetDesiredScore(int newAmount, float numSeconds) {
		desiredScore = newAmount;
		curScoreF = curScore;
		if (numSeconds > 0) {
			// From 0 to 500 over 2 seconds gives 250 units per second. If numSeconds is 0 or less,
			// the previous rate is kept.
			unitsPerSecond = (desiredScore - curScore) / numSeconds;
		}
		if(unitsPerSecond > 0 && newAmount > 0) {
			soundMgr.PlayClip(tallyLoop, true, 0.25f);
		}
		tallyUpDone = false;
	}
	
	public bool DoneTallying() {
		return tallyUpDone;
	}

	public void EndTallyup() {
		curScore = desiredScore;
		curScoreF = curScore;
		changed = true;
	}

	void NotifyListeners() {
		foreach (GameObject go in tallyUpListeners) {
			// Each listener receives "Tallyed" with this component as its argument.
			go.SendMessage("Tallyed", this);
		} 
	}

	void Update() {
		// Runs only while the target differs or a change was flagged. A lower target snaps down at
		// once, with no end sound and no listener message.
		if (desiredScore != curScore || changed) {
			if (desiredScore < curScore) {
				curScore = desiredScore;
				tallyUpDone = true;
			} else {
				// The float keeps fractional progress between frames. At 30 units per second and
				// 60 fps each frame adds 0.5, which rounding curScore alone would lose.
				curScoreF += unitsPerSecond * Time.deltaTime;
				curScore = Mathf.RoundToInt(curScoreF);
				if (curScore >= desiredScore) {
					curScore = desiredScore;
					curScoreF = curScore;
					// The end sound plays only when a tally began through SetDesiredScore.
					if (!tallyUpDone) {
						soundMgr.StopClip(tallyLoop);
						soundMgr.PlayClip(tallyEnd, false);
					}
					tallyUpDone = true;
					
					NotifyListeners();
				}
			}
			UpdateTally();
			changed = false;
		}
	}

	void UpdateTally() {
		SetScore(curScore);

		// fiddle with the size of the font
		if (cf == null) {
			// Each character past 12 shrinks the text by 10%, down to half size. For example, 15
			// characters gives 0.7 of the base size.
			int digits = tm.text.Length - 12; // subtract by the digits we initially settled on
			if (digits > 0) {
				float size = 1 - (0.1f * digits);
				if (size < 0.5f)
					size = 0.5f;
				tm.characterSize = baseFontCharSize * size;
			}
		}
}

	// clicking skips straight to the end of the tally
	void OnMouseUp() {
		changed = true;
		EndTallyup();
	}
}
