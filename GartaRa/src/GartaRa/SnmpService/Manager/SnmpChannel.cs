using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using QuaroRen.Monads;
using log4net;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using GartaRa.SnmpService.Manager.Polling;
using GartaRa.SnmpService.TransactionalPolling;

namespace GartaRa.SnmpService.Manager
{
    /// <summary>
    /// Holds one UDP socket per channel, created on the first request and reused for every call
    /// until Dispose.
    /// </summary>
    public class SnmpChannel : ISnmpChannel
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IPEndPoint _endpoint;
        private readonly SnmpCredentials _printerCredentials;
        private readonly int _timeout;
        private readonly OctetString _community;
        private readonly VersionCode _version;
        private Socket _socket;
        private readonly IdGenerator _idGenerator;

        public SnmpChannel(SnmpCredentials printerCredentials, int timeout)
        {
            _community = new OctetString(printerCredentials.Community);
            _version = printerCredentials.SnmpVersion;
            _printerCredentials = printerCredentials;
            _timeout = timeout;
            _endpoint = new IPEndPoint(printerCredentials.IpAddress, printerCredentials.Port);

            _idGenerator = new IdGenerator();
        }

        private Socket GetSocket()
        {
            return _socket ?? (_socket = new Socket(_endpoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp));
        }

        public IPEndPoint IPEndPoint => _endpoint;

        public Maybe<IList<Variable>> Get(IList<ObjectIdentifier> oidList)
        {
            var variableList = oidList.Select(x => new Variable(x)).ToList();

            ISnmpMessage response;
            // Until a previous response is stored, a community-based request is sent whatever the
            // version, and this branch stores no response.
            if (_printerCredentials.LastResponseMessage == null)
            {
                var request = new GetRequestMessage(_idGenerator.NextId, _version, _community, variableList);
                response = SharpSnmpLibRetry.GetResponseWithRetry(request, _timeout, _endpoint, GetSocket());
            }
            else
            {
                // A V3 request is built from the last stored response, and each reply is stored so
                // the next V3 request builds on it.
                if (_version == VersionCode.V3)
                {
                    var request = new GetRequestMessage(
                        _version, Messenger.NextMessageId, Messenger.NextRequestId, _printerCredentials.Username,
                        new OctetString(_printerCredentials.ContextName), variableList, _printerCredentials.Privacy,
                        Messenger.MaxMessageSize, _printerCredentials.LastResponseMessage);
                    response = SharpSnmpLibRetry.GetResponseWithRetry(request, _timeout, _endpoint, GetSocket());
                    _printerCredentials.SetLastResponseMessage(response);
                }
                else
                {
                    var request = new GetRequestMessage(_idGenerator.NextId, _version, _community, variableList);
                    response = SharpSnmpLibRetry.GetResponseWithRetry(request, _timeout, _endpoint, GetSocket());
                }
            }

            // Any error status discards the returned variables, so callers only see None.
            if (response.Pdu().ErrorStatus.ToErrorCode() != ErrorCode.NoError)
            {
                LogErrorCode(response);

                return Maybe.None<IList<Variable>>();
            }

            return Maybe.Some(response.Pdu().Variables);
        }

        private void LogErrorCode(ISnmpMessage response)
        {
            // Error index is 1-based; 0 names no variable, so the lookup uses index - 1 only when
            // it is nonzero.
            int index = response.Pdu().ErrorIndex.ToInt32();

            Log.Warn($"Snmp response error: {response.Pdu().ErrorStatus.ToErrorCode()}. " +
                            $"Index: {index.ToString(System.Globalization.CultureInfo.InvariantCulture)}. " +
                            $"Errored Object ID: {(index == 0 ? null : response.Pdu().Variables[index - 1].Id)}");
        }

        public Maybe<Variable> Get(ObjectIdentifier oid)
        {
            // Single throws if the reply holds more than one variable.
            return Get(new[] { oid }).Bind(list => list.Any()
                    ? Maybe.Some(list.Single()) : Maybe.None<Variable>());
        }

        public Maybe<Variable> GetNext(ObjectIdentifier oid)
        {
            var variable = new Variable(oid);

            ISnmpMessage response;
            if (_version == VersionCode.V3)
            {
                var request = new GetNextRequestMessage(_version, Messenger.NextMessageId, Messenger.NextRequestId,
                    _printerCredentials.Username, new[] { variable }, _printerCredentials.Privacy,
                    Messenger.MaxMessageSize, _printerCredentials.LastResponseMessage);
                response = SharpSnmpLibRetry.GetResponseWithRetry(request, _timeout, _endpoint, GetSocket());
                _printerCredentials.SetLastResponseMessage(response);
            }
            else
            {
                var request = new GetNextRequestMessage(_idGenerator.NextId, _version, _community, new[] { variable });
                response = SharpSnmpLibRetry.GetResponseWithRetry(request, _timeout, _endpoint, GetSocket());
            }

            if (response.Pdu().ErrorStatus.ToErrorCode() != ErrorCode.NoError)
            {
                LogErrorCode(response);

                return Maybe.None<Variable>();
            }

            // An empty reply ends a walk rather than failing.
            if (!response.Pdu().Variables.Any())
            {
                return Maybe.None<Variable>();
            }

            var nextVariable = response.Pdu().Variables.Single();

            // end of subtree mib can contain multiple readings that the same as first one
            if (variable.Id.Equals(nextVariable.Id))
            {
                return Maybe.None<Variable>();
            }

            return Maybe.Some(nextVariable);
        }

        public Maybe<IList<Variable>> GetSubtree(ObjectIdentifier oid)
        {
            IList<Variable> subtree = new List<Variable>();

            ObjectIdentifier nextOid = oid;
            // Each step starts from the last OID returned; the walk stops on None (error, empty
            // reply or repeated OID) or at the first OID outside the subtree. The result is always
            // Some, possibly empty.
            while (GetNext(nextOid).Select(variable =>
            {
                if (!variable.Id.IsChildOf(oid))
                {
                    return false;
                }

                subtree.Add(variable);
                nextOid = variable.Id;

                return true;

            }).Resolve(false))
            {
            }

            return Maybe.Some(subtree);
        }

        public Maybe<IList<Variable>> ScanSubtree(ObjectIdentifier oid, uint limit)
        {
            IList<Variable> subtree = new List<Variable>();

            // Probes oid.1 to oid.limit with one Get each: limit 3 sends three requests. Failing
            // indexes are skipped, and limit 0 yields an empty list.
            for (uint j = 1; j <= limit; j++)
            {
                ObjectIdentifier newOid = oid.Append(j);
                Get(newOid).MatchWith(subtree.Add);
            }

            return Maybe.Some(subtree);
        }

        public void Dispose()
        {
            // Null when no request was ever sent.
            _socket?.Dispose();
        }
    }
}
