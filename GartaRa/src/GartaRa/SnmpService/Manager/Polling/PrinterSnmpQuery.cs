/*
 * Sends SNMP get and get-next requests to one printer and walks subtrees by chaining get-next
 * calls. PrinterQueryFactory builds one PrinterSnmpQuery per set of credentials and gives every
 * instance the same IQueryStatistics. Query issues a single get, while QueryList repeats GetNext
 * from the requested OID until a reply leaves that subtree. Both request helpers build either a
 * community-based or a v3 message, wait with retries, and throw on a non-NoError status. They
 * record packet counts and sizes in the shared statistics whether or not the exchange succeeds.
 */
using System.Collections.Generic;
using System.Net;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using GartaRa.SnmpService.Manager.Polling.Queries;
using GartaRa.SnmpService.TransactionalPolling;

namespace GartaRa.SnmpService.Manager.Polling
{
    public class PrinterSnmpQuery : ISnmpQuery
    {

        public class PrinterQueryFactory : ISnmpQueryFactory
        {
            private readonly IQueryStatistics _queryStatistics;

            public PrinterQueryFactory(IQueryStatistics queryStatistics)
            {
                _queryStatistics = queryStatistics;
            }

            /// <summary>
            /// The port keeps its default of 161. Only the timeout can be chosen here.
            /// </summary>
            public ISnmpQuery Create(SnmpCredentials printerCredentials, int timeout = 2500)
            {
                return new PrinterSnmpQuery(printerCredentials, timeout: timeout, queryStatistics: _queryStatistics);
            }
        }

        /// <summary>
        /// Must be non-null, because both request helpers report to it in their finally blocks.
        /// </summary>
        private readonly IQueryStatistics _queryStatistics;
        private readonly IPAddress _ip;
        private readonly int _port;
        private readonly int _timeout;
        private readonly string _community;
        private readonly VersionCode _version;
        /// <summary>
        /// Kept whole because v3 requests need the username, privacy provider and last response
        /// message, not just the fields copied above.
        /// </summary>
        private readonly SnmpCredentials _printerCredentials;

        /// <summary>
        /// Protected, so other code obtains instances through PrinterQueryFactory or a subclass.
        /// </summary>
        protected PrinterSnmpQuery(SnmpCredentials printerCredentials, int port = 161, int timeout = 2500, IQueryStatistics queryStatistics = null)
        {
            _ip = printerCredentials.IpAddress;
            _port = port;
            _timeout = timeout;
            _community = printerCredentials.Community;
            _version = printerCredentials.SnmpVersion;
            _printerCredentials = printerCredentials;
            _queryStatistics = queryStatistics;
        }

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public ISnmpMessage Query(ObjectIdentifier oid)
        {
            Log.Debug($"Querying {_ip} {oid}");
            return Get(new Variable(oid));
        }

        /// <summary>
        /// Returns every response whose variable lies under oid, in walk order. For example,
        /// walking 1.3.6.1.2.1.43.11 keeps 1.3.6.1.2.1.43.11.1.1.2.1.1, then
        /// 1.3.6.1.2.1.43.11.1.1.2.1.2 and so on, and the first reply outside that subtree ends the
        /// loop without being added. The result is empty if the first reply is already outside.
        /// </summary>
        public List<ISnmpMessage> QueryList(ObjectIdentifier oid)
        {
            Log.Debug($"Querying list {_ip} {oid}");
            var result = new List<ISnmpMessage>();
            var next = true;
            var requestVariable = new Variable(oid);
            do
            {
                // A non-NoError status makes GetNext throw, which aborts the whole walk and
                // discards the responses gathered so far.
                var response = GetNext(requestVariable);
                var resultVariable = response.Pdu().Variables[0];
                // The requested OID itself counts as inside the subtree, because IsEqualOrChildOf
                // accepts equality; a reply that repeats the requested OID (end of the MIB view)
                // ends the walk.
                next = resultVariable.Id.IsEqualOrChildOf(oid) && resultVariable.Id != requestVariable.Id;
                if (next)
                {
                    result.Add(response);
                    // Sending the reply's own variable back makes the next get-next continue after
                    // it.
                    requestVariable = resultVariable;
                }
            }
            while (next);
            return result;
        }

        private ISnmpMessage GetNext(params Variable[] variablesToGet)
        {
            var receiver = new IPEndPoint(_ip, _port);
            GetNextRequestMessage request = null;
            ISnmpMessage response = null;
            try
            {
                // v3 has no community: the request is built from the user, keys and engine values the
                // credentials found.
                request = _version == VersionCode.V3
                    ? new GetNextRequestMessage(_version, Messenger.NextMessageId, Messenger.NextRequestId, _printerCredentials.Username, variablesToGet, _printerCredentials.Privacy, Messenger.MaxMessageSize, _printerCredentials.LastResponseMessage)
                    : new GetNextRequestMessage(Messenger.NextMessageId, _version, new OctetString(_community), variablesToGet);
                Log.Debug($"{request} [{request.Variables().FormatVariables()}] -> {_ip}:{_port}");
                // If this throws, response stays null, so the finally block counts only the sent
                // packet.
                response = request.GetResponseWithRetry(_timeout, receiver, 4);
                Log.Debug($"{_ip}:{_port} -> Received [{response.FormatVariables()}]");
                var errorCode = response.Pdu().ErrorStatus.ToErrorCode();
                // The response was already assigned, so it is still counted by the finally block
                // before the SnmpException reaches the caller.
                if (errorCode != ErrorCode.NoError)
                {
                    throw new SnmpException($"SNMP Query for {response.FormatVariables()} returned error: {errorCode}");
                }
            }
            finally
            {
                // Statistics are recorded on success and failure alike, and each existing message
                // is serialized again to measure its size.
                if (request != null)
                {
                    _queryStatistics.AddSentPacket(request.ToBytes().Length);
                }

                if (response != null)
                {
                    _queryStatistics.AddReceivedPacket(response.ToBytes().Length);
                }
            }

            return response;
        }

        /// <summary>
        /// The same exchange as GetNext but with a get request. Unlike GetNext, the v3 form also
        /// passes the credentials' context name.
        /// </summary>
        private ISnmpMessage Get(params Variable[] variablesToGet)
        {
            var receiver = new IPEndPoint(_ip, _port);
            GetRequestMessage request = null;
            ISnmpMessage response = null;
            try
            {
                request = _version == VersionCode.V3
                    ? new GetRequestMessage(_version, Messenger.NextMessageId, Messenger.NextRequestId, _printerCredentials.Username, new OctetString(_printerCredentials.ContextName), variablesToGet, _printerCredentials.Privacy, Messenger.MaxMessageSize, _printerCredentials.LastResponseMessage)
                    : new GetRequestMessage(Messenger.NextMessageId, _version, new OctetString(_community), variablesToGet);
                Log.Debug($"{request} [{request.Variables().FormatVariables()}] -> {_ip}:{_port}");
                response = request.GetResponseWithRetry(_timeout, receiver, 4);
                Log.Debug($"{_ip}:{_port} -> Received [{response.FormatVariables()}]");
                var errorCode = response.Pdu().ErrorStatus.ToErrorCode();
                if (errorCode != ErrorCode.NoError)
                {
                    throw new SnmpException($"SNMP Query for {variablesToGet.FormatVariables()} returned error: {errorCode}");
                }
            }
            finally
            {
                if (request != null)
                {
                    _queryStatistics.AddSentPacket(request.ToBytes().Length);
                }

                if (response != null)
                {
                    _queryStatistics.AddReceivedPacket(response.ToBytes().Length);
                }
            }

            return response;
        }
    }

    /// <summary>
    /// Running totals of packets and bytes. Each Add call counts one packet and adds its serialized
    /// length, and the protected setters leave these methods and subclasses as the only writers.
    /// </summary>
    public class QueryStatistics : IQueryStatistics
    {
        public int PacketsSent { get; protected set; }
        public int PacketsReceived { get; protected set; }
        public int BytesSent { get; protected set; }
        public int BytesReceived { get; protected set; }

        public void AddSentPacket(int bytes)
        {
            PacketsSent++;
            BytesSent += bytes;
        }

        public void AddReceivedPacket(int bytes)
        {
            PacketsReceived++;
            BytesReceived += bytes;
        }
    }
}
