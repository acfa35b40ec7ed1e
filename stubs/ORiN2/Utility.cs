// Stand-in for DENSO's ORiN2 SDK: the provider utilities that this provider calls. It is not DENSO's library.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ORiN2.CAO.Provider.Utility
{
    /// <summary>
    /// Reads a CAO option string "Key=Value,Key=Value". Keys ignore case; a missing key reads as "".
    /// </summary>
    public class OptionStringParser
    {
        private readonly Dictionary<string, string> _options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public OptionStringParser(string option)
        {
            foreach (var item in (option ?? "").Split(','))
            {
                var pos = item.IndexOf('=');
                if (pos > 0) _options[item.Substring(0, pos).Trim()] = item.Substring(pos + 1).Trim();
            }
        }

        public string this[string key]
        {
            get { string value; return _options.TryGetValue(key, out value) ? value : ""; }
        }

        public bool ContainsKey(string key)
        {
            return _options.ContainsKey(key);
        }
    }

    public static class ManagedCaoProvUtility
    {
        /// <summary>
        /// A decimal goes to COM as a currency (VT_CY); any other value is handed on as it is.
        /// </summary>
        public static object ConvertDecimalToCy(object value)
        {
            return value is decimal ? new CurrencyWrapper((decimal)value) : value;
        }
    }

    /// <summary>
    /// The out-of-process COM server of a provider. There is no COM here: it holds the provider class and
    /// serves until its standard input closes.
    /// </summary>
    public class ExeCOMServer
    {
        public static ExeCOMServer Instance { get; private set; }

        public Type ProviderType { get; private set; }

        public static void Initialize(Type providerType)
        {
            Instance = new ExeCOMServer { ProviderType = providerType };
        }

        public void Run()
        {
            Console.WriteLine("{0} is serving; close standard input to stop.", ProviderType.FullName);
            while (Console.In.ReadLine() != null) { }
        }
    }
}
