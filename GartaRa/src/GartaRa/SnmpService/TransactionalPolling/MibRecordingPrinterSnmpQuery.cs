/*
 * Runs SNMP GET and GET-NEXT requests against one printer and appends every reply without an error
 * status to a list the caller supplies, so the whole exchange can be kept as a MIB capture. Query
 * sends a single GET, and QueryList walks a subtree with repeated GET-NEXT calls. Both go through
 * Get or GetNext. These build a community message for v1/v2c or a v3 message from the credentials
 * and send it with the timeout-retry helper. They store the reply on the credentials as the last
 * response, count packet sizes and throw on an SNMP error status.
 */
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using log4net;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using GartaRa.SnmpService.Manager;
using GartaRa.SnmpService.Manager.Polling;
using GartaRa.SnmpService.Manager.Polling.Queries;

namespace GartaRa.SnmpService.TransactionalPolling
{
    public class MibRecordingPrinterSnmpQuery : ISnmpQuery
    {
        private readonly IPAddress _ip;
        private readonly int _port;
        private readonly int _timeout;
        private readonly string _community;
        private readonly VersionCode _version;
        /// <summary>
        /// Owned by the caller and only appended to. It also receives the GET-NEXT reply that ends
        /// a walk, which QueryList itself does not return.
        /// </summary>
        private List<ISnmpMessage> _result;

        private static readonly ILog Log = LogManager.GetLogger
            (MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Optional; when null, packet sizes are not counted.
        /// </summary>
        private readonly IQueryStatistics _queryStatistics;
        private readonly Manager.SnmpCredentials _printerCredentials;

        /// <summary>
        /// The timeout is in milliseconds and applies to each attempt. GetResponseWithRetry makes
        /// up to 4 attempts on timeout, so with the default one request can wait about 4 × 32000 =
        /// 128000 ms before the timeout exception reaches the caller.
        /// </summary>
        public MibRecordingPrinterSnmpQuery(List<ISnmpMessage> result, Manager.SnmpCredentials printerCredentials, int timeout = 32000, IQueryStatistics queryStatistics = null)
        {
            _ip = printerCredentials.IpAddress;
            _port = printerCredentials.Port;
            _timeout = timeout;
            _community = printerCredentials.Community;
            _version = printerCredentials.SnmpVersion;
            _queryStatistics = queryStatistics;
            _result = result;
            _printerCredentials = printerCredentials;
        }

        public ISnmpMessage Query(ObjectIdentifier oid)
        {
            Log.Debug($"Querying {_ip} {oid}");
            return Get(new Variable(oid));
        }

        public List<ISnmpMessage> QueryList(ObjectIdentifier oid)
        {
            Log.Debug($"Querying list {_ip} {oid}");

            var result = new List<ISnmpMessage>();

            var isMoreToBeDone = true;
            var currentOid = new Variable(oid);
            while (isMoreToBeDone)
            {
                // Send the GET Next message to the device.
                // The GetNext method returns the value of the very next part in the MIB after the supplied OID.
                // The Variable returned is tested against the original search OID.
                // If the response OID is not a child of the search OID we must have made it to the end of the list.
                var snmpMessage = GetNext(currentOid);
                // Only the first variable is read, because each request here carries exactly one
                // variable.
                var lastOid = snmpMessage.Pdu().Variables[0];
                // The walk ends at the first OID outside the requested subtree, or at a reply
                // that repeats the requested OID (end of the MIB view), and that response is not
                // kept in the returned list.
                isMoreToBeDone = lastOid.Id.IsEqualOrChildOf(oid) && lastOid.Id != currentOid.Id;
                if (isMoreToBeDone)
                {
                    result.Add(snmpMessage);
                    // The next request starts from the OID just returned, so each step moves one
                    // entry further through the MIB.
                    currentOid = lastOid;
                    _printerCredentials.SetLastResponseMessage(snmpMessage);
                }
            }

            return result;
        }

        private ISnmpMessage GetNext(params Variable[] variablesToGet)
        {
            var receiver = new IPEndPoint(_ip, _port);
            GetNextRequestMessage message = null;
            ISnmpMessage response = null;

            try
            {
                // A v3 request carries the user name, the privacy provider and the last response
                // kept on the credentials instead of the community string.
                if (_version == VersionCode.V3)
                {
                    message = new GetNextRequestMessage(_version, Messenger.NextMessageId, Messenger.NextRequestId, _printerCredentials.Username, variablesToGet, _printerCredentials.Privacy, Messenger.MaxMessageSize, _printerCredentials.LastResponseMessage);
                }
                else
                {
                    message = new GetNextRequestMessage(Messenger.NextMessageId, _version, new OctetString(_community), variablesToGet);
                }

                Log.Debug($"{message} [{message.Variables().FormatVariables()}] -> {_ip}:{_port}");

                response = message.GetResponseWithRetry(_timeout, receiver);

                // This is stored before the error check, so a reply with an error status still
                // becomes the last response for the next v3 request.
                _printerCredentials.SetLastResponseMessage(response);

                Log.Debug($"{_ip}:{_port} -> Received [{response.FormatVariables()}]");

                var errorCode = response.Pdu().ErrorStatus.ToErrorCode();
                // A reply with an error status throws here and is therefore never added to
                // _result.
                if (errorCode != ErrorCode.NoError)
                {
                    throw new SnmpException(
                        $"SNMP Query for {response.FormatVariables()} returned error: {errorCode}");
                }
            }
            finally
            {
                // Sizes are counted in the finally block even when the request throws. A timeout
                // leaves response null, so only the sent size is added.
                if (message != null)
                {
                    _queryStatistics?.AddSentPacket(message.ToBytes().Length);
                }

                if (response != null)
                {
                    _queryStatistics?.AddReceivedPacket(response.ToBytes().Length);
                }
            }

            _result.Add(response);
            return response;
        }

        private ISnmpMessage Get(params Variable[] variablesToGet)
        {
            var receiver = new IPEndPoint(_ip, _port);
            GetRequestMessage message = null;
            ISnmpMessage response = null;

            try
            {
                if (_version == VersionCode.V3)
                {
                    // Unlike the v3 GET-NEXT, the v3 GET also sends the context name from the
                    // credentials.
                    message = new GetRequestMessage(_version, Messenger.NextMessageId, Messenger.NextRequestId, _printerCredentials.Username, new OctetString(_printerCredentials.ContextName), variablesToGet, _printerCredentials.Privacy, Messenger.MaxMessageSize, _printerCredentials.LastResponseMessage);
                }
                else
                {
                    message = new GetRequestMessage(Messenger.NextMessageId, _version, new OctetString(_community), variablesToGet);
                }

                Log.Debug($"{message} [{message.Variables().FormatVariables()}] -> {_ip}:{_port}");

                response = message.GetResponseWithRetry(_timeout, receiver);

                _printerCredentials.SetLastResponseMessage(response);

                Log.Debug($"{_ip}:{_port} -> Received [{response.FormatVariables()}]");

                var errorCode = response.Pdu().ErrorStatus.ToErrorCode();
                if (errorCode != ErrorCode.NoError)
                {
                    throw new SnmpException($"SNMP Query for {variablesToGet.FormatVariables()} returned error: {errorCode}");
                }
            }
            finally
            {
                if (message != null)
                {
                    _queryStatistics?.AddSentPacket(message.ToBytes().Length);
                }

                if (response != null)
                {
                    _queryStatistics?.AddReceivedPacket(response.ToBytes().Length);
                }
            }

            _result.Add(response);
            return response;
        }
    }
}
