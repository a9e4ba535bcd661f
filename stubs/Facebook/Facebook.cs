// Stand-in for the Facebook SDK's app events (namespace Facebook.Unity): Init marks the SDK
// initialized and calls back; each logged event (app activation, app events, purchases) is
// printed to standard output as one line, e.g. "facebook event: StageClear {fb_content_id=...}".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => Print("fb_mobile_activate_app", null, null);

        public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters) =>
            Print(logEvent, valueToSum?.ToString(CultureInfo.InvariantCulture), parameters);

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters) =>
            Print("fb_mobile_purchase", logPurchase.ToString(CultureInfo.InvariantCulture) + " " + currency, parameters);

        static void Print(string name, string value, Dictionary<string, object> parameters)
        {
            StringBuilder line = new StringBuilder("facebook event: ").Append(name);
            if (value != null) line.Append(' ').Append(value);
            line.Append(" {");
            bool first = true;
            if (parameters != null)
                foreach (KeyValuePair<string, object> p in parameters)
                {
                    if (!first) line.Append(", ");
                    line.Append(p.Key).Append('=').Append(Convert.ToString(p.Value, CultureInfo.InvariantCulture));
                    first = false;
                }
            line.Append('}');
            Console.WriteLine(line.ToString());
        }
    }
}
