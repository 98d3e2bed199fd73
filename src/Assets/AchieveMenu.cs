/*
 * A menu screen shown or hidden only by enabling its own camera. It starts hidden, and its back
 * button hides it and turns on the settings menu through ISwitchScreen.
 */
using UnityEngine;

public class AchieveMenu : MonoBehaviour, ISwitchScreen
{
    public ButtonScript backButton;
    public SettingsMenu settingsMenu;


    void ButtonPressed( ButtonScript bs )
    {
        if ( bs == backButton )
        {
            SwitchScreen( false, settingsMenu );
        }
    }

    // ISwitchScreen
    public void SwitchScreen( bool activateUs, ISwitchScreen toSwitchTo )
    {
        if ( activateUs )
        {
            SwitchCameras( true );
        }
        else
        {
            SwitchCameras( false );
            // The other screen is passed null as its target, since turning a screen on does not
            // use one here.
            toSwitchTo.SwitchScreen( true, null );
        }
    }

    void SwitchCameras( bool activateOurs )
    {
        gameObject.camera.enabled = activateOurs;
    }


    void Start()
    {
        SwitchCameras( false );
        if ( backButton )
        {
            backButton.AddListener( gameObject );
        }
    }
}
