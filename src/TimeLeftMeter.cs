/*
 * Draws a time meter as a one-quad mesh whose width and color follow the share of time left, with
 * a text showing a count beside it. Start builds the quad and material link, then each setter of
 * TotalTime, TimeLeft or ZombiesRemaining calls UpdateMeter to redraw both.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class TimeLeftMeter : MonoBehaviour {
	private Mesh ourMesh;			// the actual mesh we are displaying
	public Material mat;
	public Color startColor;
	public Color endColor;
	private int zombiesRemaining;
	public TextMesh zombiesRemainingText;
	private bool show;

	/// <summary>
	/// Corners 0 and 3 stay at the left edge; UpdateMeter only moves the right-edge corners 1 and
	/// 2.
	/// </summary>
	private Vector3[] vertices = new Vector3[4];
    private int[] triangles = new int[6];

	private float totalTime = 1;
	private float timeLeft = 1;

	public float width = 100;

	// Use this for initialization
	void Start () {
		ourMesh = new Mesh ();

		gameObject.GetComponent<MeshFilter>().sharedMesh = ourMesh;
		renderer.sharedMaterial = mat;
		InitMesh();
		UpdateMeter();
		Show = false;
	}

	public bool Show {
		get { return show; }
		set { 
			show = value; 
			ShowHide(show);
		}
	}

	public float TotalTime {
		get { return totalTime;	}
		set { totalTime = value;
			  UpdateMeter();
		}
	}

	public float TimeLeft {
		get { return timeLeft;	}
		set { timeLeft = value;
			  UpdateMeter();
		}
	}

	private void ShowHide(bool show) {
		renderer.enabled = show;
		zombiesRemainingText.renderer.enabled = show;
	}

	public int ZombiesRemaining {
		get { return zombiesRemaining; }
		set { zombiesRemaining = value;
			UpdateMeter();
		} 
	}

	private void UpdateMeter() {
		// With timeLeft 30 and totalTime 60 this is 0.5, giving a color halfway from endColor to
		// startColor and a right edge at 50 when width is 100.
		float percentage = timeLeft / totalTime;
		Color c = Color.Lerp(endColor, startColor, percentage);
		mat.SetColor("_Color", c);

		vertices[1].x = vertices[2].x = percentage * width;
		ourMesh.vertices = vertices;

		// A negative count blanks the text.
		if (zombiesRemaining < 0)
			zombiesRemainingText.text = System.String.Empty;
		else
			zombiesRemainingText.text = zombiesRemaining.ToString();
	}

	private void InitMesh() {
		 vertices[0] = new Vector3 (0, 0, 0);
		 vertices[1] = new Vector3 (width, 0, 0);
		 // The bar is 16 units tall, hanging below the origin.
		 vertices[2] = new Vector3 (width, -16, 0);
		 vertices[3] = new Vector3 (0, -16, 0);

		 // Triangles 0-1-2 and 0-2-3 together cover the quad.
		 triangles[0] = 0;
		 triangles[1] = 1;
		 triangles[2] = 2;

		 triangles[3] = 0;
		 triangles[4] = 2;
		 triangles[5] = 3;

		 ourMesh.vertices = vertices;
		 ourMesh.triangles = triangles;
	}

	// Update is called once per frame
	void Update () {
	}
}
