// Stand-in for the Olleh store's billing: a purchase answers unpaid (OllehManager.ErrorEvent) unless a
// test's own call has set OllehHost.PurchasesSucceed; the answer comes a second later, as from the
// store's payment screen.
using System.Collections.Generic;

public static class Olleh
{
    /// <summary>The store's products for this app: package key -> Olleh product id (di_id). Empty
    /// until the host registers one; a package that is not there cannot be bought.</summary>
    public static readonly Dictionary<string, string> packages = new Dictionary<string, string>();

    static int transactions;

    public static void Purchase(string packageKey)
    {
        string productId;
        if (!packages.TryGetValue(packageKey, out productId))
        {
            OllehManager.AnswerError("NO_PRODUCT", "no product for " + packageKey);
        }
        else if (!OllehHost.PurchasesSucceed)
        {
            OllehManager.AnswerError("UNPAID", "the purchase of " + productId + " was not paid");
        }
        else
        {
            transactions++;
            // No app id is registered with the stand-in store.
            OllehManager.AnswerPaid("TR" + transactions, string.Empty, productId);
        }
    }
}

/// <summary>The host's side of the store stand-in.</summary>
public static class OllehHost
{
    /// <summary>False (unpaid) unless a test's own call sets it; nothing in the game or the example may.</summary>
    public static bool PurchasesSucceed;
}
