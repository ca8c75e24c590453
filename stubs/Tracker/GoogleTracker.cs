// Stand-in for the analytics tracker (both of its names, GoogleTracker and
// Valdara.Tracker.GoogleTracker, reach this one): it keeps what it was sent, in order.
using System.Collections.Generic;

public static class GoogleTracker
{
    public static readonly List<string> Sent = new List<string>();

    public static void LogScreen(string screen) { Sent.Add("screen " + screen); }
    public static void PlayModeEvent(string type, string value) { Sent.Add("mode " + type + " " + value); }
    public static void ImmediatelyReviveEvent(string type, string value) { Sent.Add("revive " + type + " " + value); }
    public static void TransactionAction(string id, string affiliation, double revenue, string currency, double tax = 0, double shipping = 0)
    {
        Sent.Add(string.Format("transaction {0} {1} {2} {3}", id, affiliation, revenue, currency));
    }
    public static void TransactionItem(string id, string name, string sku, string category, double price, long quantity, string currency)
    {
        Sent.Add(string.Format("item {0} {1} {2} x{3} {4}", id, name, price, quantity, currency));
    }
}

namespace Valdara.Tracker
{
    public static class GoogleTracker
    {
        public static void TransactionAction(string id, string affiliation, double revenue, string currency, double tax, double shipping)
        {
            global::GoogleTracker.TransactionAction(id, affiliation, revenue, currency, tax, shipping);
        }
        public static void TransactionItem(string id, string name, string sku, string category, double price, long quantity, string currency)
        {
            global::GoogleTracker.TransactionItem(id, name, sku, category, price, quantity, currency);
        }
    }
}
