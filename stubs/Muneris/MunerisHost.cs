// Stand-in for the Muneris service's server side: the cargo, messages and offers that the host sets
// for the SDK stand-in to hand to the game.
using System.Collections.Generic;

public static class MunerisHost
{
    /// <summary>The cargo JSON text (e.g. {"forceUpdate": {...}, "advBanner": {...}}); null: none.</summary>
    public static string Cargo;

    internal static List<Muneris.Message> messages = new List<Muneris.Message>();
    internal static List<Muneris.Message> offers = new List<Muneris.Message>();

    /// <summary>A message that the game's next message check receives.</summary>
    public static void AddMessage(string text, long credits)
    {
        messages.Add(new Muneris.Message(text, credits));
    }

    /// <summary>A completed offer: HasOffers is true and the offer wall pays it out.</summary>
    public static void AddOffer(string text, long credits)
    {
        offers.Add(new Muneris.Message(text, credits));
    }

    /// <summary>No cargo, no messages, no offers.</summary>
    public static void Reset()
    {
        Cargo = null;
        messages.Clear();
        offers.Clear();
    }

    internal static Muneris.Message[] Take(List<Muneris.Message> list)
    {
        Muneris.Message[] taken = list.ToArray();
        list.Clear();
        return taken;
    }
}
