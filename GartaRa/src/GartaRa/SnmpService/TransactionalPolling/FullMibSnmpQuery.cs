/*
 * Captures a device's whole MIB in one SNMP walk and serves later lookups from that snapshot. The
 * FullMibSnmpQuery constructor calls WalkReliable. WalkReliable sends GetNext requests one at a
 * time through HasNextFailsafe and HasNext until the agent reports the end of the MIB, a request
 * fails or the global time budget runs out. Each collected Variable is wrapped in a
 * FakeSnmpMessage so the snapshot can be returned where ISnmpMessage results are expected. A walk
 * failure is not thrown: it is stored in Exception, and whatever was collected before it can still
 * be queried.
 */
using GartaRa.SnmpService.Manager;
using GartaRa.SnmpService.Manager.Polling;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Security;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace GartaRa.SnmpService.TransactionalPolling
{
    public class FullMibSnmpQuery : ISnmpQuery
    {
        /// <summary>
        /// Keyed by OID; ToDictionary throws if the walk returned the same OID twice.
        /// </summary>
        private readonly Dictionary<ObjectIdentifier, FakeSnmpMessage> _state;

        public Exception Exception { get; set; }

        public FullMibSnmpQuery(IPEndPoint ipEndPoint, string community, int timeout, VersionCode version, int globalTimeout, SnmpCredentials credentials, string root)
        {
            var variables = new List<Variable>();

            var result = MessengerExtensions.WalkReliable(version, ipEndPoint, new OctetString(community), new ObjectIdentifier(root ?? "1.3.6.1"), variables, timeout,
                    WalkMode.Default, globalTimeout, credentials);
            Exception = result.Item2;

            _state = variables.ToDictionary(r => r.Id, r => new FakeSnmpMessage(r));
        }

        /// <summary>
        /// Throws KeyNotFoundException for an OID the walk did not reach.
        /// </summary>
        public ISnmpMessage Query(ObjectIdentifier oid) => _state[oid];

        /// <summary>
        /// Returns each snapshot entry for which IsEqualOrChildOf(oid) holds, or an empty list if
        /// there are none.
        /// </summary>
        public List<ISnmpMessage> QueryList(ObjectIdentifier oid) => _state.Where(x => x.Key.IsEqualOrChildOf(oid)).Select(x => (ISnmpMessage)x.Value).ToList();
    }

    public class FakeSnmpMessage : ISnmpMessage
    {
        public FakeSnmpMessage(Variable variable)
        {
            // Only Pdu and Scope are filled in; the other message properties keep their default
            // values.
            Pdu = new FakePdu(variable);
            Scope = new Scope(Pdu);
        }

        public byte[] ToBytes()
        {
            throw new NotSupportedException();
        }

        public Header Header { get; }
        public ISnmpPdu Pdu { get; }
        public SecurityParameters Parameters { get; }
        public Scope Scope { get; }
        public VersionCode Version { get; }
        public IPrivacyProvider Privacy { get; }
        public int RequestId { get; }
        public int MessageId { get; }
    }

    public static class MessengerExtensions
    {
        /// <summary>
        /// Shared by all walks in the process and supplies request IDs for community-based GetNext
        /// messages.
        /// </summary>
        private static readonly IdGenerator RequestCounter = new IdGenerator();

        public static Tuple<int, Exception> WalkReliable(VersionCode version, IPEndPoint endpoint, OctetString community, ObjectIdentifier table, IList<Variable> list, int timeout,
            WalkMode mode, int globalTimeout, SnmpCredentials credentials)
        {
            var globalStartDate = DateTime.UtcNow;

            if (list == null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            int variablesCollected = 0;

            // The walk starts at the table OID itself. The first pass skips it with continue,
            // which in a do-while jumps to the condition, so the first request asks for the OID
            // after it and the root is never stored.
            Variable root = new Variable(table);
            Variable seed = root;
            var rootIndexedOidString =
                string.Format(CultureInfo.InvariantCulture, "{0}.1.1.", table);
            var rootOidString = string.Format(CultureInfo.InvariantCulture, "{0}.", table);

            Exception exception = null;

            try
            {
                Variable current;
                do
                {
                    // Checked only before each step, so one step's retries can run past the global
                    // limit.
                    if (DateTime.UtcNow - globalStartDate > TimeSpan.FromMilliseconds(globalTimeout))
                    {
                        throw new System.TimeoutException($"Global mibwalk timeout of {TimeSpan.FromMilliseconds(globalTimeout)} reached.");
                    }

                    current = seed;
                    if (current.Id == root.Id)
                    {
                        continue;
                    }

                    // Only WithinSubtree stops on leaving the table; FullMibSnmpQuery passes
                    // Default, so its walk runs on to the end of the MIB.
                    if (mode == WalkMode.WithinSubtree && !current.Id.ToString().StartsWith(rootOidString, StringComparison.Ordinal))
                    {
                        break;
                    }

                    list.Add(current);

                    if (current.Id.ToString().StartsWith(rootIndexedOidString, StringComparison.Ordinal))
                    {
                        variablesCollected++;
                    }
                } while (HasNextFailsafe(version, endpoint, community, current, timeout, credentials, out seed));
            }
            catch (Exception exc)
            {
                // Any failure ends the walk; variables already added to list remain there, and the
                // exception is returned instead of thrown.
                exception = exc;
            }

            return Tuple.Create(variablesCollected, exception);
        }

        private static bool HasNextFailsafe(VersionCode version, IPEndPoint endpoint, OctetString community, Variable seed, int timeout, SnmpCredentials credentials, out Variable next)
        {
            var retries = 0;
            // The windows sum to 116, so timeout is split into 116 steps. With timeout 32000, a
            // step is about 275.9 ms: the first try waits about 276 ms, the fifth about 2207 ms
            // and the last four about 5793 ms each, and all ten together add up to timeout.
            var windows = new double[] { 1, 2, 3, 5, 8, 13, 21, 21, 21, 21 };

            var timeoutPerStep = timeout / windows.Sum();
            while (true)
            {
                try
                {
                    var currentTimeout = windows[retries] * timeoutPerStep;

                    return HasNext(version, endpoint, community, seed, (int)currentTimeout, credentials, out next);
                }
                catch (Lextm.SharpSnmpLib.Messaging.TimeoutException)
                {
                    // Only SharpSnmpLib timeouts are retried, and any other exception propagates
                    // at once; after the tenth timeout the exception is rethrown to WalkReliable.
                    retries++;

                    if (retries >= windows.Length)
                    {
                        throw;
                    }
                }
            }
        }

        private static bool HasNext(VersionCode version, IPEndPoint endpoint, OctetString community, Variable seed, int timeout, SnmpCredentials credentials, out Variable next)
        {
            if (seed == null)
            {
                throw new ArgumentNullException(nameof(seed));
            }

            IList<Variable> request = new List<Variable> { new Variable(seed.Id) };
            ISnmpPdu reply;

            // The V3 form is used only once an earlier response is stored in credentials;
            // otherwise the community-based message is sent, even for V3.
            if (version == VersionCode.V3 && credentials.LastResponseMessage != null)
            {
                reply = new GetNextRequestMessage(version, Messenger.NextMessageId, Messenger.NextRequestId,
                        credentials.Username, request, credentials.Privacy, Messenger.MaxMessageSize,
                        credentials.LastResponseMessage)
                    .GetResponse(timeout, endpoint).Pdu();
            }
            else
            {
                reply = new GetNextRequestMessage(RequestCounter.NextId, version, community, request)
                    .GetResponse(timeout, endpoint)
                    .Pdu();
            }

            // End of data is signalled by a NoSuchName error status or by an EndOfMibView value in
            // the first variable; next is then null and the loop in WalkReliable stops.
            var noMoreData = reply.ErrorStatus.ToErrorCode() == ErrorCode.NoSuchName ||
                            reply.Variables.FirstOrDefault()?.Data?.TypeCode == SnmpType.EndOfMibView;

            next = noMoreData ? null : reply.Variables[0];

            return !noMoreData;
        }
    }
}
