/*
 * Sends SNMP Get and GetNext requests to one device and appends every response, error responses
 * included, to a list supplied by the caller, so the exchanges can be inspected afterwards. Get
 * and GetNext are the building blocks; the single-OID Get, GetSubtree and ScanSubtree are built on
 * them. Every request goes through SharpSnmpLibRetry over one UDP socket, which is created on
 * first use and reused until Dispose. For V3 requests, each response is written back into the
 * credentials with SetLastResponseMessage, and the next V3 request is built from it.
 */
using QuaroRen.Monads;
using GartaRa.SnmpService.Manager;
using GartaRa.SnmpService.Manager.Polling;
using log4net;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace GartaRa.SnmpService.TransactionalPolling
{
    /// <summary>
    /// Creates snmp message and wraps it into operational model.
    /// </summary>
    public class MibRecordingSnmpChannel : ISnmpChannel, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IPEndPoint _endpoint;
        private readonly SnmpCredentials _printerCredentials;
        private readonly int _timeout;
        private readonly OctetString _community;
        private readonly VersionCode _version;
        private Socket _socket;
        private readonly IdGenerator _idGenerator;
        /// <summary>
        /// Shared with the creating factory; every channel from that factory appends to this same
        /// list as responses arrive.
        /// </summary>
        private List<ISnmpMessage> _result;

        public IPEndPoint IPEndPoint => _endpoint;

        public MibRecordingSnmpChannel(List<ISnmpMessage> result, SnmpCredentials printerCredentials, int timeout)
        {
            _community = new OctetString(printerCredentials.Community);
            _version = printerCredentials.SnmpVersion;
            _printerCredentials = printerCredentials;
            _timeout = timeout;
            _endpoint = new IPEndPoint(printerCredentials.IpAddress, printerCredentials.Port);
            _idGenerator = new IdGenerator();
            _result = result;
        }

        private Socket GetSocket()
        {
            // Created lazily, so a channel that never sends opens no socket; later requests reuse
            // the same socket.
            return _socket ?? (_socket = new Socket(_endpoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp));
        }

        /// <summary>
        /// Performs a Get operation.
        /// </summary>
        /// <param name="oidList">The list of OIDs to get.</param>
        /// <returns>The maybe variable result.</returns>
        public Maybe<IList<Variable>> Get(IList<ObjectIdentifier> oidList)
        {
            var variables = oidList.Select(x => new Variable(x)).ToList();

            //send get snmp request
            ISnmpMessage response;
            // The V3 form needs an earlier stored response; without one, even a V3 channel sends
            // the community-based request.
            if (_printerCredentials.LastResponseMessage != null)
            {
                if (_version == VersionCode.V3)
                {
                    response = SharpSnmpLibRetry.GetResponseWithRetry(
                    new GetRequestMessage(_version, Messenger.NextMessageId, Messenger.NextRequestId,
                    _printerCredentials.Username, new OctetString(_printerCredentials.ContextName), variables,
                    _printerCredentials.Privacy, Messenger.MaxMessageSize, _printerCredentials.LastResponseMessage),
                  _timeout, _endpoint, GetSocket(), 4);

                    // Storing the response lets the next V3 request be built from it.
                    _printerCredentials.SetLastResponseMessage(response);
                    _result.Add(response);
                }
                else
                {
                    response = SharpSnmpLibRetry.GetResponseWithRetry(new GetRequestMessage(_idGenerator.NextId, _version, _community, variables), _timeout, _endpoint, GetSocket(), 4);
                    _result.Add(response);
                }
            }
            else
            {
                response = SharpSnmpLibRetry.GetResponseWithRetry(new GetRequestMessage(_idGenerator.NextId, _version, _community, variables), _timeout, _endpoint, GetSocket(), 4);
                _result.Add(response);
            }

            // The response is recorded before this check, so failed exchanges still appear in the
            // list; only the return value becomes None.
            if (response.Pdu().ErrorStatus.ToErrorCode() == ErrorCode.NoError)
            {
                return Maybe.Some(response.Pdu().Variables);
            }

            LogErrorCode(response);
            return Maybe.None<IList<Variable>>();
        }

        private void LogErrorCode(ISnmpMessage response)
        {
            // ErrorIndex is one-based: 0 means no single variable is at fault, while 2, for
            // example, names the second variable, Variables[1].
            var errorIndex = response.Pdu().ErrorIndex.ToInt32();
            Log.Warn($"Snmp response error: {response.Pdu().ErrorStatus.ToErrorCode()}. Index: {errorIndex.ToString(CultureInfo.InvariantCulture)}. Errored Object ID: {(errorIndex == 0 ? null : response.Pdu().Variables[errorIndex - 1].Id)}");
        }

        /// <summary>
        /// Performs a Get operation.
        /// </summary>
        /// <param name="oid">The oid to get.</param>
        /// <returns>The maybe variable result.</returns>
        public Maybe<Variable> Get(ObjectIdentifier oid)
        {
            // Gives None when the agent returns no variables; Single throws if it returns more
            // than one.
            return Get(new[] { oid })
                .Bind(list => list.Any() ? Maybe.Some(list.Single()) : Maybe.None<Variable>());
        }

        /// <summary>
        /// Performs a GetNext operation.
        /// </summary>
        /// <param name="oid">The oid to get.</param>
        /// <returns>The maybe variable result.</returns>
        public Maybe<Variable> GetNext(ObjectIdentifier oid)
        {
            var variable = new Variable(oid);

            ISnmpMessage response;
            // Unlike Get, this V3 branch is taken without checking for a stored response, and it
            // passes LastResponseMessage as it stands.
            if (_version == VersionCode.V3)
            {
                response = SharpSnmpLibRetry.GetResponseWithRetry(new GetNextRequestMessage(_version, Messenger.NextMessageId, Messenger.NextRequestId,
                    _printerCredentials.Username, new[] { variable }, _printerCredentials.Privacy, Messenger.MaxMessageSize, _printerCredentials.LastResponseMessage),
                    _timeout, _endpoint, GetSocket(), 4);

                _printerCredentials.SetLastResponseMessage(response);
                _result.Add(response);
            }
            else
            {
                response = SharpSnmpLibRetry.GetResponseWithRetry(new GetNextRequestMessage(_idGenerator.NextId, _version, _community, new[] { variable }), _timeout, _endpoint, GetSocket(), 4);
                _result.Add(response);
            }

            if (response.Pdu().ErrorStatus.ToErrorCode() != ErrorCode.NoError)
            {
                LogErrorCode(response);
                return Maybe.None<Variable>();
            }

            if (!response.Pdu().Variables.Any())
            {
                return Maybe.None<Variable>();
            }

            var nextVar = response.Pdu().Variables.Single();

            // A reply that repeats the requested OID counts as having no next value, which stops
            // GetSubtree from sending the same request forever.
            if (variable.Id.Equals(nextVar.Id))
            {
                return Maybe.None<Variable>();
            }

            return Maybe.Some(nextVar);
        }

        /// <summary>
        /// Performs a Walk operation starting at the specified oid.
        /// </summary>
        /// <param name="oid">The starting oid.</param>
        /// <returns>The result.</returns>
        public Maybe<IList<Variable>> GetSubtree(ObjectIdentifier oid)
        {
            IList<Variable> subtree = new List<Variable>();
            var nextOid = oid;

            // Each pass asks for the OID after the last one found. The loop ends when GetNext
            // gives None, which Resolve(false) turns into false, or when the returned OID fails
            // IsChildOf(oid). For example, walking 1.3.6.1.2.1.1 collects from 1.3.6.1.2.1.1.1.0
            // on and stops at the first OID outside it.
            while (GetNext(nextOid).Select(variable =>
            {
                if (variable.Id.IsChildOf(oid) == false)
                {
                    return false;
                }

                subtree.Add(variable);
                nextOid = variable.Id;
                return true;
            }).Resolve(false))
            { }

            // Always Some: failures only end the walk early, so the list may be partial or empty.
            return Maybe.Some(subtree);
        }

        /// <summary>
        /// Performs a scan operation starting at the specified oid.
        /// </summary>
        /// <param name="oid">The starting oid</param>
        /// <param name="limit">The maximum number of variables to return.</param>
        /// <returns>Returns the variables found</returns>
        public Maybe<IList<Variable>> ScanSubtree(ObjectIdentifier oid, uint limit)
        {
            IList<Variable> subtree = new List<Variable>();

            // Sends one Get per index, from oid.1 to oid.limit; limit 3 requests oid.1, oid.2 and
            // oid.3. Indexes that return no value are skipped, and limit 0 sends nothing.
            for (uint columnNumber = 1; columnNumber <= limit; columnNumber++)
            {
                var instanceOid = oid.Append(columnNumber);
                Get(instanceOid).MatchWith(subtree.Add);
            }

            return Maybe.Some(subtree);
        }


        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Only the socket is released; the shared result list stays with the factory.
            if (_socket != null)
            {
                _socket.Dispose();
            }
        }
    }
}
