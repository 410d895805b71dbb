// Stand-in for the Facebook plug-in's FacebookAndroid calls: sign-in and graph requests answered from
// FacebookHost through FacebookManager's events; no dialog is shown.
using System.Collections.Generic;

public static class FacebookAndroid
{
    /// <summary>Nothing to set up: the session stays as it is.</summary>
    public static void init()
    {
    }

    public static bool isSessionValid()
    {
        return FacebookHost.sessionOpen;
    }

    /// <summary>A token naming the signed-in user, or null without a session.</summary>
    public static string getAccessToken()
    {
        return FacebookHost.AccessToken();
    }

    public static void login()
    {
        FacebookManager.Later(FacebookManager.AnswerLogin);
    }

    /// <summary>Every permission asked for is granted with the login.</summary>
    public static void loginWithReadPermissions(string[] permissions)
    {
        FacebookManager.Later(FacebookManager.AnswerLogin);
    }

    public static void logout()
    {
        FacebookHost.sessionOpen = false;
    }

    /// <summary>No dialog here: nothing is shown and nothing answers.</summary>
    public static void showDialog(string dialogType, Dictionary<string, string> parameters)
    {
    }

    /// <summary>The answer comes through graphRequestCompletedEvent or graphRequestFailedEvent.</summary>
    public static void graphRequest(string graphPath, string httpMethod, Dictionary<string, string> parameters)
    {
        FacebookManager.Later(delegate { FacebookManager.AnswerGraph(graphPath); });
    }
}
