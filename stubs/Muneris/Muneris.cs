// Stand-in for the Muneris ads/analytics SDK: analytics events print one line each, no ad is shown, and
// the cargo, the messages and the offers are what MunerisHost set (none by default).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Muneris : MonoBehaviour
{
    public enum MessageType
    {
        LOCAL,
        GLOBAL
    }

    public enum AdAlignment
    {
        TOP
    }

    public interface MessageListener
    {
        void OnMessagesFailed(string error);
        void OnMessagesReceived(Message[] messages);
    }

    public interface AdListener
    {
        void OnBannerClosed();
        void OnBannerFailed(string error);
        void OnBannerLoaded();
    }

    public interface TakeoverListener
    {
        void DidFailedToLoadTakeover();
        void DidFinishedLoadingTakeover();
        void OnDismissTakeover();
        bool ShouldShowTakeover();
    }

    /// <summary>The offer wall's listener; it pays out through MessageListener and closes through
    /// TakeoverListener when it also is one.</summary>
    public interface OfferListener
    {
    }

    /// <summary>A message from the service, with the credits it gives.</summary>
    public class Message
    {
        readonly string text;
        readonly long credits;

        internal Message(string text, long credits)
        {
            this.text = text;
            this.credits = credits;
        }

        public string GetText()
        {
            return text;
        }

        public long GetCredits()
        {
            return credits;
        }
    }

    /// <summary>Where the SDK would send its messages; nothing is sent here.</summary>
    public GameObject eventMessageTarget;

    public static string GetCargo()
    {
        return MunerisHost.Cargo;
    }

    public static void LogEvent(string eventName)
    {
        Debug.Log("Muneris event: " + eventName);
    }

    public static void LogEvent(string eventName, Dictionary<string, object> parameters)
    {
        StringBuilder line = new StringBuilder("Muneris event: " + eventName);
        foreach (KeyValuePair<string, object> pair in parameters)
        {
            line.Append(" " + pair.Key + "=" + pair.Value);
        }
        Debug.Log(line.ToString());
    }

    /// <summary>Parameters come as name, value, name, value...</summary>
    public static void LogEventParams(string eventName, params object[] parameters)
    {
        StringBuilder line = new StringBuilder("Muneris event: " + eventName);
        for (int i = 0; i + 1 < parameters.Length; i += 2)
        {
            line.Append(" " + parameters[i] + "=" + parameters[i + 1]);
        }
        Debug.Log(line.ToString());
    }

    public static void CompleteAction(string actionName)
    {
        Debug.Log("Muneris action completed: " + actionName);
    }

    /// <summary>Hands the host's waiting messages (of every type) to the listener, once.</summary>
    public static void CheckMessages(MessageType[] types, MessageListener listener)
    {
        listener.OnMessagesReceived(MunerisHost.Take(MunerisHost.messages));
    }

    public static bool HasOffers()
    {
        return MunerisHost.offers.Count > 0;
    }

    /// <summary>
    /// No wall is shown: the host's completed offers pay out at once as messages, then the wall
    /// closes. Without offers the wall fails to load.
    /// </summary>
    public static void ShowOffers(OfferListener listener)
    {
        TakeoverListener wall = listener as TakeoverListener;
        if (MunerisHost.offers.Count == 0)
        {
            if (wall != null) wall.DidFailedToLoadTakeover();
            return;
        }
        MessageListener payout = listener as MessageListener;
        Message[] paid = MunerisHost.Take(MunerisHost.offers);
        if (payout != null) payout.OnMessagesReceived(paid);
        if (wall != null) wall.OnDismissTakeover();
    }

    /// <summary>No ad is shown: the banner fails to load.</summary>
    public static void LoadAds(string zone, AdListener listener, AdAlignment alignment)
    {
        listener.OnBannerFailed("no ad for zone " + zone);
    }

    /// <summary>No banner is shown, so there is none to close.</summary>
    public static void CloseAds()
    {
    }

    /// <summary>No ad is shown: the takeover fails to load.</summary>
    public static void LoadTakeover(string zone, TakeoverListener listener)
    {
        listener.DidFailedToLoadTakeover();
    }

    /// <summary>No screen of other apps is shown.</summary>
    public static void ShowMoreApps()
    {
    }

    /// <summary>No support screen is shown.</summary>
    public static void ShowCustomerSupport()
    {
    }
}
