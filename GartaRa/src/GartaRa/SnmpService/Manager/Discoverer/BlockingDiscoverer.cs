/*
 * Defines the discoverer contract, a static factory that creates discoverers, and
 * SnmpDiscoveryRequest, which encodes one discovery packet for an IPv4 endpoint. Callers obtain a
 * discoverer from Factory, and BlockingAsyncDiscoverer builds one request per address and sends
 * its Bytes.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;

namespace GartaRa.SnmpService.Manager.Discoverer
{
    /// <summary>
    /// Base for network discoverers using IP Scan and SNMP GetRequests (for sysDescr).
    /// </summary>
    public abstract class BlockingDiscoverer
    {
        private static BlockingDiscovererFactory _instance;
        public abstract BlockingDiscovererResult Discover(IEnumerable<IPAddress> addresses, CancellationToken cancellation);

        public static BlockingDiscovererFactory Factory
        {
            get
            {
                // Created on first access and then reused, so every later Factory call returns the
                // same instance.
                _instance = _instance ?? new BlockingAsyncDiscoverer.AsyncDiscovererFactory();
                return _instance;
            }
        }
    }

    public abstract class BlockingDiscovererFactory
    {
        public abstract BlockingDiscoverer Create(VersionCode version, string community, int port, TimeSpan packetDelay);
    }

    /// <summary>
    /// Encodes its packet once, in the constructor, so the send path only passes the stored Bytes
    /// array to the socket.
    /// </summary>
    public struct SnmpDiscoveryRequest
    {

        public readonly IPEndPoint Ip;
        public readonly int RequestId;
        public readonly byte[] Bytes;

        public SnmpDiscoveryRequest(IPEndPoint address, VersionCode version, OctetString community)
        {
            if (address == null)
                throw new ArgumentNullException("address");

            // Only IPv4 endpoints are accepted; IPv6 throws ArgumentException.
            if (address.AddressFamily == AddressFamily.InterNetworkV6)
                throw new ArgumentException("IP v6 is not yet supported", "address");

            // Each request takes a new id from SharpSnmpLib's Messenger, and SnmpDiscoveryResponse
            // reads the id back from the reply.
            RequestId = Messenger.NextRequestId;
            Ip = address;

            // V3 sends a Discovery message, which carries no community; other versions send a
            // GetRequest for one variable that uses the community.
            if (version == VersionCode.V3)
            {
                Discovery discovery = new Discovery(Messenger.NextMessageId, RequestId, int.MaxValue);
                Bytes = discovery.ToBytes();
            }
            else
            {
                Variable variable = new Variable(new ObjectIdentifier(new uint[] {1, 3, 6, 1, 2, 1, 1, 1, 0}));


                List<Variable> list = new List<Variable> {variable};
                GetRequestMessage message = new GetRequestMessage(RequestId, version, community, list);
                Bytes = message.ToBytes();
            }
        }
    }
}
