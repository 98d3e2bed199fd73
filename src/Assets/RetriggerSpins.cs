/*
 * Shows a banner for a number of awarded spins. ShowRetrigger reveals the matching child; Update
 * then starts this object's animation and sound, and once the animation has stopped and 3.25
 * seconds have passed, it hides every banner.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent( typeof( AudioSource ) )]
public class RetriggerSpins : MonoBehaviour
{
    public bool playing;
    public AudioClip soundEffect;

    private List<GameObject> obList;
    private float showTime;
    private float delayTime;
    private bool delayedFire;
    private bool bigWin;
    private AudioSource audioS;

    void Awake()
    {
        audioS = gameObject.GetComponent<AudioSource>();
        audioS.clip = soundEffect;
        playing = false;

        // collect the child banners, one per number of spins
        obList = new List<GameObject>();
        // Children are matched by name in ShowRetrigger, so their order here does not matter.
        for ( int i = 0 ; i < gameObject.transform.GetChildCount() ; i++ )
        {
            obList.Add( gameObject.transform.GetChild( i ).gameObject );
        }

        delayTime = 0f;
        delayedFire = false;
        bigWin = false;
    }

    void Hide()
    {
        foreach ( GameObject go in obList )
        {
            go.renderer.enabled = false;
        }
    }

    void Start()
    {
    }

    public void ShowRetrigger( int numSpins )
    {
        bigWin = false;
        delayTime = 0f;
        delayedFire = true;
        showTime = 3.25f;

        string bannerName = string.Empty;
        // Only 5, 8, 15 and 20 map to a banner name; the first child with that name is made
        // visible.
        switch ( numSpins )
        {
            case 5:
                bannerName = "05_MFSA";
                break;
            case 8:
                bannerName = "08_MFSA";
                break;
            case 15:
                bannerName = "15_MFSA";
                break;
            case 20:
                bannerName = "20_MFSA";
                break;
        }

        foreach ( GameObject go in obList )
        {
            if ( go.name == bannerName )
            {
                go.renderer.enabled = true;
                break;
            }
        }
        playing = true;
    }

    void Go()
    {
        audioS.Play();
        gameObject.animation.Play();
    }

    void Update()
    {
        // ShowRetrigger sets delayTime to zero, so Go runs on the next Update and later frames
        // take the else branch.
        if ( delayedFire )
        {
            if ( delayTime <= 0f )
            {
                Go();
                delayedFire = false;
            }
            delayTime -= Time.deltaTime;
        }
        else if ( playing || showTime > 0f )
        {
            // Hiding waits for both the animation to finish and showTime to run out, so the banner
            // stays up for at least 3.25 seconds.
            if ( false == gameObject.animation.isPlaying && showTime <= 0f )
            {
                playing = false;
                Hide();
            }
            showTime -= Time.deltaTime;
        }
    }
}
