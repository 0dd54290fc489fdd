// Stand-in for the ad-channel SDK: it shows no ad and takes no payment; it only prints what was asked.
using System;
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    /// <summary>
    /// Found once in the scene and cached; found again when the cached object is gone.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (instance == null) instance = FindObjectOfType<T>();
            return instance;
        }
    }
}

public enum ChannelType
{
    ChannelType_Default,
    ChannelType_Oppo,
    ChannelType_Vivo
}

public class AdManager : SingletonMonoBehaviour<AdManager>
{
    public ChannelType channel;

    public void PlaySplash(Action onClosed)
    {
        Debug.Log("[ad] splash");
        onClosed?.Invoke();
    }

    public void PlayLoopBanner()
    {
        Debug.Log("[ad] banner");
    }

    public void MoreGames()
    {
        Debug.Log("[ad] more games");
    }
}
