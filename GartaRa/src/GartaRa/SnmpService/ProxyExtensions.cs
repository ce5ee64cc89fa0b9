/*
 * Turns agent proxy settings into an IWebProxy. System uses the operating system's proxy, and
 * Custom builds a WebProxy for the given URI with optional credentials. Null settings or any other
 * proxy type give null.
 */
using System;
using System.Net;
using GartaRa.Data.Remote;

namespace GartaRa.SnmpService
{
    public static class ProxyExtensions
    {
        public static IWebProxy CreateDefaultProxySettings(this AgentProxySettings settings)
        {
            IWebProxy proxy = null;
            if (settings != null)
            {
                switch (settings.ProxyType)
                {
                    case ProxyType.System:
                        proxy = WebRequest.GetSystemWebProxy();
                        break;
                    case ProxyType.Custom:
                        // false means local addresses are not bypassed.
                        proxy = new WebProxy(settings.ProxyUri, false);

                        if (settings.IsAuthenticationEnabled)
                        {
                            // A null domain becomes an empty string.
                            proxy.Credentials = new NetworkCredential(settings.Username, settings.Password, settings.Domain ?? String.Empty);
                        }

                        break;
                }
            }
            return proxy;
        }

        private static bool IsProxyScript(Uri uri)
        {
            return uri != null && uri.PathAndQuery != "/";
        }
    }
}
