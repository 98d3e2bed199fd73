/*
 * Drives a sprite button through its enabled, pressed and disabled looks, and tells registered
 * listener objects when it is pressed. Start builds "push" and "disable" animations from the
 * sprite's first animation description, then enables the button. After that, mouse or touch down
 * plays "push" and release plays "reset". Listeners get a "ButtonPressed" message carrying this
 * script, either on press or on release depending on triggerOnButtonUp, and only while the button
 * is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent( typeof( MeshCollider ) )]
public class ButtonScript : MonoBehaviour
{
    public AudioClip pressAudioClip;
    public AudioClip unpressAudioClip;
    public bool triggerOnButtonUp;

    private AudioSource audioS;
    private AnimationClip[] anims;
    private SpriteGameObject sgo;
    private bool buttonPressed;
    private bool buttonEnabled;
    private List<GameObject> buttonListeners;

    /// <summary>
    /// Creates the list on demand, so listeners can be added even if this runs before Awake.
    /// </summary>
    public void AddListener( GameObject go )
    {
        if ( null == buttonListeners )
        {
            buttonListeners = new List<GameObject>();
        }
        buttonListeners.Add( go );
    }

    public void Awake()
    {
        audioS = gameObject.AddComponent<AudioSource>();

        if ( null == buttonListeners )
        {
            buttonListeners = new List<GameObject>();
        }
    }

    /// <summary>
    /// When an IosTouches object is in the scene, its touch events go to the same down and up
    /// handlers used for mouse input.
    /// </summary>
    private void RegisterWithIosTouchesMgr()
    {
        IosTouches ios = FindObjectOfType( typeof( IosTouches ) ) as IosTouches;
        if ( ios )
        {
            ios.RegisterGameObjectForTouchEvents( this.gameObject, OnMouseDown, OnMouseUp );
        }
    }

    void Start()
    {
        RegisterWithIosTouchesMgr();

        sgo = gameObject.GetComponent<SpriteGameObject>();

        // Any animation state whose name contains "reset" is renamed to exactly "reset", so the
        // Play("reset") calls in Enable and OnMouseUp can find it.
        foreach ( AnimationState state in sgo.gameObject.animation )
        {
            if ( state.name.Contains( "reset" ) )
            {
                state.name = "reset";
            }
        }

        // Frame 1 of the first description becomes the pushed look and frame 2 the disabled look,
        // each falling back to frame 0 when absent; for example, FrameIndexes {4, 7} gives push =
        // 7 and disable = 4.
        AnimDesc[] animD = sgo.animDesc;
        if ( animD[ 0 ].FrameIndexes.Length >= 2 )
        {
            sgo.CreateAnimation( new int[] { animD[ 0 ].FrameIndexes[ 1 ] }, "push", WrapMode.Once );
        }
        else
        {
            sgo.CreateAnimation( new int[] { animD[ 0 ].FrameIndexes[ 0 ] }, "push", WrapMode.Once );
        }

        if ( animD[ 0 ].FrameIndexes.Length >= 3 )
        {
            sgo.CreateAnimation( new int[] { animD[ 0 ].FrameIndexes[ 2 ] }, "disable", WrapMode.Once );
        }
        else
        {
            sgo.CreateAnimation( new int[] { animD[ 0 ].FrameIndexes[ 0 ] }, "disable", WrapMode.Once );
        }

        buttonPressed = false;
        // Starting from false makes Enable(true) see a change and play "reset".
        buttonEnabled = false;
        Enable( true );
    }

    public void Enable( bool enable )
    {
        // The animation and pressed state change only on a real transition, while the flag and
        // collider are set on every call. Turning the collider off stops mouse events from
        // reaching the button.
        if ( buttonEnabled != enable )
        {
            buttonPressed = false;
            if ( enable )
            {
                sgo.gameObject.animation.Play( "reset" );
            }
            else
            {
                sgo.gameObject.animation.Play( "disable" );
            }
        }
        buttonEnabled = enable;
        gameObject.collider.enabled = enable;
    }

    void OnMouseDown()
    {
        if ( false == buttonEnabled )
        {
            return;
        }

        if ( false == buttonPressed )
        {
            sgo.gameObject.animation.Play( "push" );
            buttonPressed = true;
            if ( pressAudioClip )
            {
                audioS.clip = pressAudioClip;
                audioS.Play();
            }
            // With triggerOnButtonUp false, listeners hear about the press here; otherwise
            // OnMouseUp notifies them, and only after a press that was seen while enabled.
            if ( false == triggerOnButtonUp )
            {
                foreach ( GameObject go in buttonListeners )
                {
                    go.SendMessage( "ButtonPressed", this );
                }
            }
        }
    }

    void OnMouseUp()
    {
        if ( false == buttonEnabled )
        {
            return;
        }

        if ( buttonPressed )
        {
            sgo.gameObject.animation.Play( "reset" );
            buttonPressed = false;
            if ( triggerOnButtonUp )
            {
                foreach ( GameObject go in buttonListeners )
                {
                    go.SendMessage( "ButtonPressed", this );
                }
            }
        }
    }
}
