/*
 * Forwards each of its three public methods to the matching UIManager call that opens a community
 * page.
 */
using UnityEngine;

public class CommunityPopUp : PopUp
{
    public void OpenFacebookGroupUrl()
    {
        MonoSingleton<UIManager>.Instance.OpenFacebookGroupUrl();
    }

    public void OpenRedditUrl()
    {
        MonoSingleton<UIManager>.Instance.OpenRedditUrl();
    }

    public void OpenDiscordUrl()
    {
        MonoSingleton<UIManager>.Instance.OpenDiscordUrl();
    }
}
