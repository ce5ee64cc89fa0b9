/*
 * Keeps one FullMibSnmpQuery snapshot per device, keyed by IP address, community, port and SNMP
 * version. Init must be called once per key before Create. Init runs the full walk synchronously,
 * and a second Init for the same key throws. Create for a key that was never initialized also
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Net;
using GartaRa.SnmpService.Manager;
using GartaRa.SnmpService.Manager.Polling;
using Lextm.SharpSnmpLib;

namespace GartaRa.SnmpService.TransactionalPolling
{
    public class FullMibSnmpQueryFactory : ISnmpQueryFactory
    {
        /// <summary>
        /// Devices that match on all four key values share one entry, whatever their other
        /// credentials.
        /// </summary>
        private readonly Dictionary<Tuple<IPAddress, string, int, VersionCode>, FullMibSnmpQuery> _queries = new Dictionary<Tuple<IPAddress, string, int, VersionCode>, FullMibSnmpQuery>();

        public void Init(SnmpCredentials printerCredentials, int timeout = 32000, int globalTimeout = 900000, string root = "1.3.6.1")
        {
            var key = Tuple.Create(printerCredentials.IpAddress, printerCredentials.Community, printerCredentials.Port, printerCredentials.SnmpVersion);
            if (!_queries.ContainsKey(key))
            {
                _queries[key] = new FullMibSnmpQuery(new IPEndPoint(printerCredentials.IpAddress, printerCredentials.Port), printerCredentials.Community, timeout, printerCredentials.SnmpVersion, globalTimeout, printerCredentials, root);
            }
            else
            {
                throw new InvalidOperationException("Already initialized");
            }
        }

        public ISnmpQuery Create(SnmpCredentials printerCredentials, int timeout = 32000)
        {
            var key = Tuple.Create(printerCredentials.IpAddress, printerCredentials.Community, printerCredentials.Port, printerCredentials.SnmpVersion);
            if (!_queries.ContainsKey(key))
            {
                throw new InvalidOperationException("Not initialized");
            }

            // Returns the snapshot that Init built; no new requests are sent.
            return _queries[key];
        }
    }
}
