using System;

namespace GartaRa.Data.Remote
{
    /// <summary>
    /// Stored by name. Http is the name the settings file uses for a configured proxy; Custom is
    /// the same value under the name ProxyExtensions.CreateDefaultProxySettings builds a proxy
    /// for, so a stored Http proxy is used.
    /// </summary>
    public enum ProxyType
    {
        None = 0,
        System = 1,
        Http = 2,
        Custom = Http
    }

    public class AgentProxySettings
    {
        public ProxyType ProxyType { get; set; }

        public Uri ProxyUri { get; set; }

        public bool IsAuthenticationEnabled { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string Domain { get; set; }

        /// <summary>
        /// Connects directly: clears the proxy address and the credentials.
        /// </summary>
        public void NoProxy()
        {
            ProxyType = ProxyType.None;
            ProxyUri = null;
            IsAuthenticationEnabled = false;
            Username = null;
            Password = null;
            Domain = null;
        }

        public void HttpProxy(Uri proxyUri)
        {
            ProxyType = ProxyType.Http;
            ProxyUri = proxyUri;
        }

        public void WithAuthentication(string username, string password, string domain)
        {
            IsAuthenticationEnabled = true;
            Username = username;
            Password = password;
            Domain = domain;
        }
    }
}
