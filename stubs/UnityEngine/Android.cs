// Stand-in for the device's Java side (not Android): it runs the calls the game makes on the
// activity, its assets and the media player, with objects named for what they stand for and
// numbers for long results, and keeps what each media player was given and whether it plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal static List<AndroidJavaObject> mediaPlayers = new List<AndroidJavaObject>();

        string className;
        string source = string.Empty;
        bool playing;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            if (className == "android.media.MediaPlayer")
            {
                mediaPlayers.Add(this);
            }
        }

        // The streams that the device's media players are playing now.
        public static string[] playingStreams
        {
            get { return mediaPlayers.FindAll(p => p.playing).ConvertAll(p => p.source).ToArray(); }
        }

        public T GetStatic<T>(string fieldName)
        {
            return (T)(object)new AndroidJavaObject("android.app.Activity");
        }

        public void Call(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "setDataSource":
                    source = ((AndroidJavaObject)args[0]).source;
                    break;
                case "start":
                    playing = true;
                    break;
                case "pause":
                case "stop":
                    playing = false;
                    break;
                case "release":
                    playing = false;
                    mediaPlayers.Remove(this);
                    break;
            }
        }

        public T Call<T>(string methodName, params object[] args)
        {
            if (typeof(T) == typeof(long))
            {
                return (T)(object)0L;
            }
            AndroidJavaObject result;
            switch (methodName)
            {
                case "getAssets":
                    result = new AndroidJavaObject("android.content.res.AssetManager");
                    break;
                case "openFd":
                    result = new AndroidJavaObject("android.content.res.AssetFileDescriptor");
                    result.source = (string)args[0];
                    break;
                default:
                    result = new AndroidJavaObject("java.io.FileDescriptor");
                    result.source = source;
                    break;
            }
            return (T)(object)result;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
