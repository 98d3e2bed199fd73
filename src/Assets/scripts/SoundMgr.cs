/*
 * Plays sound effects from a fixed pool of eight AudioSources, plus a looping background stream
 * through Android's MediaPlayer. SoundMgr looks clips up by name ignoring case, takes a free
 * source from the queue for each play and returns finished sources on every Update. The stream
 * wrapper opens an app asset, releases the player when the app is paused and rebuilds it from the
 * last file name on resume, so the music continues after the app returns to the foreground.
 */
using UnityEngine;
using System.Collections.Generic;

public class AndroidMediaBackgroundAudioPlayer
{
    AndroidJavaObject m_mediaPlayer = null;//The Media Player
    bool m_isPlaying = false;//Your current state
    string m_lastStreamName = string.Empty;

    public AndroidMediaBackgroundAudioPlayer()
    {
    }

    /// <summary>
    /// Asset file descriptors share the package file, so setDataSource needs the start offset and
    /// length to read just this asset. The descriptor is closed once the player has it, and prepare
    /// runs synchronously before the stream is recorded as the one to restore.
    /// </summary>
    public void Initialize( string fileName )
    {
        m_isPlaying = false;

        // Get the current activity
        AndroidJavaClass jo = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
        AndroidJavaObject jObj = jo.GetStatic<AndroidJavaObject>( "currentActivity" );

        // Get the Assets folder (and their soundFiles) ready as a stream
        AndroidJavaObject assets = jObj.Call<AndroidJavaObject>( "getAssets" );
        AndroidJavaObject afd = assets.Call<AndroidJavaObject>( "openFd", fileName );
        AndroidJavaObject fd = afd.Call<AndroidJavaObject>( "getFileDescriptor" );

        // Setup the android Media player and Open the stream
        m_mediaPlayer = new AndroidJavaObject( "android.media.MediaPlayer" );
        m_mediaPlayer.Call( "setDataSource", fd, afd.Call<long>( "getStartOffset" ), afd.Call<long>( "getLength" ) );
        afd.Call( "close" );
        m_mediaPlayer.Call( "prepare" );
        m_mediaPlayer.Call( "setLooping", true );
        m_lastStreamName = fileName;
    }

    public void Play()
    {
        if ( null != m_mediaPlayer )
        {
            m_mediaPlayer.Call( "start" );
            m_isPlaying = true;
        }
    }

    public void Pause()
    {
        if ( null != m_mediaPlayer )
        {
            m_mediaPlayer.Call( "pause" );
            m_isPlaying = false;
        }
    }

    public bool IsPlaying()
    {
        return m_isPlaying;
    }

    /// <summary>
    /// Later calls only clear the flag, since the player reference is nulled after release.
    /// </summary>
    public void OnDestroy()
    {
        // make sure the Android Media player is dead before this script dies.
        m_isPlaying = false;
        if ( null != m_mediaPlayer )
        {
            m_mediaPlayer.Call( "stop" );
            m_mediaPlayer.Call( "release" );
            m_mediaPlayer = null;
        }
    }

    // Your OnApplicationPause() function receives the pauseStatus
    // which if true == you should pause your music / if false == resume it...
    public void OnApplicationPause( bool pause )
    {
        if ( pause )
        {
            // The player is released while the app is paused, but m_isPlaying is set back to true
            // so that resuming knows to rebuild it; a stream stopped with Pause stays stopped.
            if ( m_isPlaying && null != m_mediaPlayer )
            {
                OnDestroy();
                m_isPlaying = true;//Leave this here at all times... in order to resume
            }
        }
        else
        {
            // On resume, GL state is invalidated, and the player is recreated from
            // m_lastStreamName and started.
            GL.InvalidateState();
            if ( m_isPlaying && null == m_mediaPlayer )
            {
                Initialize( m_lastStreamName );
                Play();
            }
        }
    }
}

public class SoundMgr : MonoBehaviour
{
    /// <summary>
    /// Upper limit on simultaneous effects; once every source is busy, further plays are dropped
    /// with a warning.
    /// </summary>
    const int cMaxSources = 8;

    public AudioClip[] sounds;
    Queue<AudioSource> audioQ;
    List<AudioSource> activeList;
    List<AudioSource> delList;
    Dictionary<string, AudioClip> nameToClipDict;
    AndroidMediaBackgroundAudioPlayer androidPlayer;

    void Start()
    {
        audioQ = new Queue<AudioSource>();
        activeList = new List<AudioSource>();
        delList = new List<AudioSource>();
        nameToClipDict = new Dictionary<string, AudioClip>();

        // create the AudioSources we're going to use
        for ( int i = 0 ; i < cMaxSources ; i++ )
        {
            AudioSource audioS = gameObject.AddComponent<AudioSource>();
            audioS.playOnAwake = false;
            audioS.Stop();
            audioQ.Enqueue( audioS );
        }

        foreach ( AudioClip clip in sounds )
        {
            // Keys are upper-cased names, so lookups ignore case; two clips whose names differ
            // only in case make Add throw.
            nameToClipDict.Add( clip.name.ToUpper(), clip );
        }

        androidPlayer = new AndroidMediaBackgroundAudioPlayer();
    }

    /// <summary>
    /// Any current stream is released before the new file is opened.
    /// </summary>
    public void PlayStream( string fname )
    {
        if ( null != androidPlayer )
        {
            androidPlayer.OnDestroy();
            androidPlayer.Initialize( fname );
            androidPlayer.Play();
        }
    }

    public bool StreamPlaying()
    {
        if ( null != androidPlayer )
        {
            return androidPlayer.IsPlaying();
        }
        return false;
    }

    public void StopStream()
    {
        if ( null != androidPlayer )
        {
            androidPlayer.OnDestroy();
        }
    }

    public void OnApplicationPause( bool pause )
    {
        if ( null != androidPlayer )
        {
            androidPlayer.OnApplicationPause( pause );
        }
    }

    public void OnApplicationQuit()
    {
        if ( null != androidPlayer )
        {
            androidPlayer.OnDestroy();
        }
    }

    void UpdateActiveList()
    {
        // delist any audios that have finished playing
        if ( activeList.Count > 0 )
        {
            // Finished sources are gathered in delList and removed afterwards, because removing
            // from activeList inside its own foreach would throw. Each one goes back into the
            // queue for reuse.
            foreach ( AudioSource audioS in activeList )
            {
                if ( false == audioS.isPlaying )
                {
                    audioS.Stop();
                    audioQ.Enqueue( audioS );
                    delList.Add( audioS );
                }
            }

            foreach ( AudioSource del in delList )
            {
                activeList.Remove( del );
            }

            delList.Clear();
        }
    }

    public void PlaySound( string name, bool loop = false, float volume = 1.0f, float pitch = 1.0f )
    {
        AudioClip clip = null;
        if ( nameToClipDict.TryGetValue( name.ToUpper(), out clip ) )
        {
            PlayClip( clip, loop, volume, pitch );
        }
    }

    public void PlayRandomSound( string[] names, bool loop = false, float volume = 1.0f, float pitch = 1.0f )
    {
        AudioClip clip = null;
        // Integer Random.Range excludes the maximum, so any index from 0 to Length-1 can be
        // picked; names must not be empty.
        string name = names[ UnityEngine.Random.Range( 0, names.Length ) ];
        if ( nameToClipDict.TryGetValue( name.ToUpper(), out clip ) )
        {
            PlayClip( clip, loop, volume, pitch );
        }
    }

    public void PlayClip( AudioClip ac, bool loop = false, float volume = 1.0f, float pitch = 1.0f )
    {
        if ( audioQ.Count > 0 )
        {
            AudioSource audio = audioQ.Dequeue();
            activeList.Add( audio );

            audio.loop = loop;
            audio.clip = ac;
            audio.volume = volume;
            audio.Play();
            audio.pitch = pitch;
        }
        else
        {
            Debug.LogWarning( "Ran out of audio sources!" );
            foreach ( AudioSource audio in activeList )
            {
                Debug.Log( "audio <" + audio.clip.name + "> playing" );
            }
        }
    }

    public bool SoundPlaying( string name )
    {
        foreach ( AudioSource audio in activeList )
        {
            if ( audio.clip.name.ToUpper() == name.ToUpper() )
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Stopping only halts the source; UpdateActiveList returns it to the pool on the next Update
    /// because it is no longer playing. Looping sources stay in activeList until they are stopped
    /// this way.
    /// </summary>
    public void StopSound( string name )
    {
        foreach ( AudioSource audio in activeList )
        {
            if ( audio.clip.name.ToUpper() == name.ToUpper() )
            {
                audio.Stop();
            }
        }
    }

    public void StopSound( string[] names )
    {
        foreach ( string name in names )
        {
            StopSound( name );
        }
    }

    public void StopClip( AudioClip clip )
    {
        foreach ( AudioSource audio in activeList )
        {
            if ( audio.clip == clip )
            {
                audio.Stop();
            }
        }
    }

    void Update()
    {
        UpdateActiveList();
    }
}
