using UnityEngine;

public class TestRandom : MonoBehaviour {

	private MHRandom gen;

	// Use this for initialization
	void Start () {
		gen = new MHRandom();
	}
	
	// Update is called once per frame
	void Update () {
		// Logs one gen.Range(-10, 10) result every frame.
		Debug.Log("R=" + gen.Range (-10, 10));
	}
}
