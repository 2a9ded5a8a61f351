/*
 * Static bridge from C# to an Android Java notification plugin through Unity's JNI proxies. Each
 * method opens the plugin class, calls one static Java method and disposes the proxy with using,
 * so no Java reference outlives the call. Init hands the plugin singleton the running activity and
 * an icon id; the other methods call static Java methods directly.
 */
using UnityEngine;
using System;

public class DXJavaLib
{
    /// <summary>
    /// Fully qualified Java class name; every method here resolves the plugin through it.
    /// </summary>
    const string LIB_CLASS_NAME = "com.belnerio.dxpushnotification.DXNotification";

    public static void Init ()
    {
        using (var unityActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            // Unity's player class exposes the running activity as a static field, and the
            // plugin's init takes it as its first argument.
            using (var activity = unityActivity.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                using (var jLib = new AndroidJavaClass(LIB_CLASS_NAME))
                {
                    using (var instance = jLib.CallStatic<AndroidJavaObject>("getInstance"))
                    {
                        try
                        {
                            int icon = 0; // default icon
                            
                            using (var resource = activity.Call<AndroidJavaObject>("getResources"))
                            {
                                // Resources.getIdentifier returns 0 when no drawable of that name
                                // exists in the given package, so icon is also 0 in that case.
                                icon = resource.Call<int>("getIdentifier", 
                                    "app_icon", "drawable", "com.RalmenoLab.WrathOfFighters");
                            }
                            
                            instance.Call("init", activity, icon);
                        }
                        catch (Exception e)
                        {
                            // If any Java call in the try throws, the message goes to the
                            // on-screen log and the plugin is initialised without an icon.
                            LoggerUtils.Log(e.Message);
                            instance.Call("init", activity);
                        }                        
                    }
                }
            }
        }
    }

    /// <summary>
    /// Cancels the notification already shown, then any pending scheduled one.
    /// </summary>
    public static void StopNotification ()
    {
        using (var jLib = new AndroidJavaClass(LIB_CLASS_NAME))
        {
            // cancel notification
            jLib.CallStatic("stopNotification");

            // cancel schedule
            jLib.CallStatic("stopScheduleNotification");
        }
    }

    public static void ShowNotification ()
    {
        using (var jLib = new AndroidJavaClass(LIB_CLASS_NAME))
        {
            // params: title, content text, ticker text
            jLib.CallStatic("showNotification", "Quick Notification",
                "Hey this is just a tesing quick notification", 
                "Somebody beat your scores!");
        }
    }

    /// <summary>
    /// The delay is in milliseconds and is passed as a Java long, while title and texts are fixed;
    /// for example, 24000 shows the notification 24 seconds later.
    /// </summary>
    public static void ScheduleNotification(long miliseconds, bool isLifeNotification = false)
    {
        using (var jLib = new AndroidJavaClass(LIB_CLASS_NAME))
        {
            // params: title, content text, ticker text, delay miliseconds
            jLib.CallStatic("scheduleNotification", "Wake up Fighter!", 
                "It's time to seek for more battles", "AHHHHHHHHHHHHH!!!",
                miliseconds);
        }
    }

    public static void ShowToast (string message)
    {
        using (var jLib = new AndroidJavaClass(LIB_CLASS_NAME))
        {
            jLib.CallStatic("showToast", message);
        }
    }

    public static void MinimizeApp ()
    {
        using (var jLib = new AndroidJavaClass(LIB_CLASS_NAME))
        {
            jLib.CallStatic("minimizeApp");
        }
    }

    public static void ShowAlertDialog (string message, string title, string ok)
    {
        using (var jLib = new AndroidJavaClass(LIB_CLASS_NAME))
        {
            jLib.CallStatic("showAlertDialog", message, title, ok);
        }
    }
}
