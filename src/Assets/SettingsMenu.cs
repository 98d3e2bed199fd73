/*
 * Settings screen that receives "ButtonPressed" messages from its buttons. It moves to the main or
 * achievements menu by turning its own camera off and asking the target to activate, and it
 * switches the game type on ZombieGameControl. DoMenu moves a highlight under the button for the
 * current game type, both when the screen opens and after every change.
 */
using UnityEngine;

public class SettingsMenu : MonoBehaviour, ISwitchScreen
{
    public ButtonScript backButton;
    public ButtonScript achieveButton;
    public ButtonScript levelBasedButton;
    public ButtonScript neverEndButton;
    public SpriteGameObject buttonHighLight;
    public ZombieGameControl zgameControl;
    public AchieveMenu achieveMenu;
    public MainMenu mainMenu;


    /// <summary>
    /// Called through SendMessage from ButtonScript, which passes the pressed button.
    /// </summary>
    void ButtonPressed( ButtonScript bs )
    {
        if ( bs == backButton )
        {
            SwitchScreen( false, mainMenu );
        }
        else if ( bs == achieveButton )
        {
            SwitchScreen( false, achieveMenu );
        }
        else if ( bs == levelBasedButton )
        {
            SwitchGameType( ZombieGameControl.EGameType.EGT_levelBased );
        }
        else if ( bs == neverEndButton )
        {
            SwitchGameType( ZombieGameControl.EGameType.EGT_neverending );
        }
    }

    // ISwitchScreen
    public void SwitchScreen( bool activateUs, ISwitchScreen toSwitchTo )
    {
        // When activating, toSwitchTo is not used, so callers pass null, as this class does.
        if ( activateUs )
        {
            DoMenu();
            SwitchCameras( true );
        }
        else
        {
            SwitchCameras( false );
            toSwitchTo.SwitchScreen( true, null );
        }
    }

    void SwitchCameras( bool activateOurs )
    {
        gameObject.camera.enabled = activateOurs;
    }

    void SwitchGameType( ZombieGameControl.EGameType gameType )
    {
        zgameControl.gameType = gameType;
        DoMenu();
    }

    public void DoMenu()
    {
        if ( ZombieGameControl.EGameType.EGT_levelBased == zgameControl.gameType )
        {
            buttonHighLight.transform.parent = levelBasedButton.transform;
        }
        else
        {
            buttonHighLight.transform.parent = neverEndButton.transform;
        }
        // Reparenting and then setting localPosition puts the highlight on the button's origin,
        // one unit back along its z axis.
        buttonHighLight.transform.localPosition = new Vector3( 0, 0, -1f );
        buttonHighLight.Visible = true;
    }


    void Start()
    {
        // The camera starts off, so this screen stays hidden until another screen switches to it;
        // only buttons that are assigned get this object as a listener.
        SwitchCameras( false );
        if ( backButton )
        {
            backButton.AddListener( gameObject );
        }
        if ( achieveButton )
        {
            achieveButton.AddListener( gameObject );
        }
        if ( levelBasedButton )
        {
            levelBasedButton.AddListener( gameObject );
        }
        if ( neverEndButton )
        {
            neverEndButton.AddListener( gameObject );
        }
    }
}
