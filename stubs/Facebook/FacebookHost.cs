// Stand-in for the Facebook service behind the sign-in plug-in: the user the host signs in, the session
// and the graph answers ("me" and the friends query), read by FacebookAndroid, Prime31.Facebook and
// FacebookManager.
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The host's side: there is no user until the host sets one, so a login fails; once one is set,
/// a login opens a session as that user.
/// </summary>
public static class FacebookHost
{
    static string userId;
    static string userName;
    static Dictionary<string, string> friends = new Dictionary<string, string>();
    internal static bool sessionOpen;

    /// <summary>
    /// Sets the user that the next login signs in as. Ids are numeric text (the friends query
    /// answers uids as numbers); friends maps each friend's id to its name (null: none).
    /// Any open session closes: the game must log in again.
    /// </summary>
    public static void SetUser(string id, string name, Dictionary<string, string> friendNames)
    {
        userId = id;
        userName = name;
        friends = friendNames != null ? new Dictionary<string, string>(friendNames) : new Dictionary<string, string>();
        sessionOpen = false;
    }

    /// <summary>No user, no session, and answers not yet delivered are dropped.</summary>
    public static void Reset()
    {
        SetUser(null, null, null);
        FacebookManager.DropPending();
    }

    /// <summary>Opens the session when a user is set; otherwise returns the failure text.</summary>
    internal static string Login()
    {
        if (userId == null)
        {
            return "no user is signed in on this device";
        }
        sessionOpen = true;
        return null;
    }

    internal static string AccessToken()
    {
        return sessionOpen ? "token-" + userId : null;
    }

    /// <summary>
    /// Answers a graph path for the signed-in user: "me" gives a Hashtable {id, name}; "fql" (the
    /// friends query, whose friends all use the app) gives a Hashtable {"data": ArrayList of
    /// Hashtable {uid (double), name, pic_square}}. Returns the error text, or null.
    /// </summary>
    internal static string Graph(string path, out object result)
    {
        result = null;
        if (!sessionOpen)
        {
            return "no open session";
        }
        if (path == "me")
        {
            Hashtable me = new Hashtable();
            me["id"] = userId;
            me["name"] = userName;
            result = me;
            return null;
        }
        if (path == "fql")
        {
            ArrayList data = new ArrayList();
            foreach (KeyValuePair<string, string> friend in friends)
            {
                Hashtable row = new Hashtable();
                row["uid"] = double.Parse(friend.Key, System.Globalization.CultureInfo.InvariantCulture);
                row["name"] = friend.Value;
                row["pic_square"] = "https://graph.facebook.com/" + friend.Key + "/picture";
                data.Add(row);
            }
            Hashtable answer = new Hashtable();
            answer["data"] = data;
            result = answer;
            return null;
        }
        return "unknown graph path: " + path;
    }
}
