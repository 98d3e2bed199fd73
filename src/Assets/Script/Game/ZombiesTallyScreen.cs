using UnityEngine;

public class ZombiesTallyScreen : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void DoZombieTally(int totalZombiesKilled)
	{
	
	}
	
	public void EndTally()
	{
	
	}	
}
