/*
 * Shows the main menu and routes its two buttons. The start button hides the menu cameras, starts
 * the zombie game and stops the music stream. The menu button hands control to the settings screen
 * through ISwitchScreen.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour, ISwitchScreen
{
	public ButtonScript startButton;
	public ButtonScript menuButton;
	public ZombieGameControl zgameControl;
	public SettingsMenu settingsMenu;
	public SoundMgr soundMgr;
	public Camera zombieCam;
	
	
	// Use this for initialization
	void Awake ()
	{
		// Replaces any inspector value with the first SoundMgr found in the scene.
		soundMgr = FindObjectOfType(typeof(SoundMgr)) as SoundMgr;
	}
	
	
	void ButtonPressed( ButtonScript bs )
	{
		if (bs == startButton)
		{
			SwitchCameras(false);
			zgameControl.StartGame();
			soundMgr.StopStream();
		}
		else if (bs == menuButton)
		{
			SwitchScreen( false, settingsMenu );
		}
	}
	
	public void SwitchScreen( bool activateUs, ISwitchScreen toSwitchTo )
	{
		if (activateUs)
		{
			// The menu song starts only if no stream is already playing.
			if (!soundMgr.StreamPlaying())
			{
				soundMgr.PlayStream("menusongvc.mp3");
			}
			
			SwitchCameras(true);
		}
		else
		{
			SwitchCameras(false);
			toSwitchTo.SwitchScreen( true, null );
		}
	}
	
	void SwitchCameras( bool activateOurs )
	{
		// camera is this object's own Camera component.
		camera.enabled = activateOurs;
		zombieCam.enabled = activateOurs;
	}

	public void DoMenu()
	{
		SwitchScreen(true, null);
	}	
	
	// Use this for initialization
	void Start ()
	{
		DoMenu();
		if (startButton)
			startButton.AddListener( gameObject );
		if (menuButton)
			menuButton.AddListener( gameObject );
	}
}
