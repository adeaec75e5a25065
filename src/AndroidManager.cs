using UnityEngine;

/// <summary>
/// Holds the Java activity that the billing and notification calls go to.
/// </summary>
public static class AndroidManager
{
    public static AndroidJavaObject curActivity = new AndroidJavaObject("com.unity3d.player.UnityPlayer");
}
