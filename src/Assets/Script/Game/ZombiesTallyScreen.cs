/*
 * Shows the tally background and a kill tally that counts toward the given total, and hides both
 * again on EndTally.
 */
using UnityEngine;

public class ZombiesTallyScreen : MonoBehaviour {
	public TallyUp zombiesKilledTally;
	public SpriteGameObject tallyBG;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void DoZombieTally(int totalZombiesKilled)
	{
		tallyBG.Visible = true;
		zombiesKilledTally.Visible = true;
		// Reset first so each tally starts at zero.
		zombiesKilledTally.SetCurrentScore( 0 );
		zombiesKilledTally.SetDesiredScore( totalZombiesKilled, 4f );
	}
	
	public void EndTally()
	{
		tallyBG.Visible = false;
		zombiesKilledTally.Visible = false;
	}	
}
