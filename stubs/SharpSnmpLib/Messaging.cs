// Part of the replacement for Lextm.SharpSnmpLib (see Data.cs): SNMP messages (RFC 1157, RFC 1901,
// RFC 3412, RFC 3414, RFC 3416) and their UDP exchange, written from the project's callers and the RFCs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Security;

namespace Lextm.SharpSnmpLib
{
    public interface ISnmpPdu
    {
        SnmpType TypeCode { get; }
        Integer32 RequestId { get; }
        Integer32 ErrorStatus { get; }
        Integer32 ErrorIndex { get; }
        IList<Variable> Variables { get; }
    }

    /// <summary>v3 msgGlobalData (RFC 3412).</summary>
    public sealed class Header
    {
        internal Header(int messageId, int maxSize, byte flags)
        {
            MessageId = messageId;
            MaxSize = maxSize;
            Flags = flags;
        }

        internal int MessageId { get; }
        internal int MaxSize { get; }
        internal byte Flags { get; }
    }

    /// <summary>USM security parameters (RFC 3414 §2.4); for v1/v2c the user name holds the community.</summary>
    public sealed class SecurityParameters
    {
        internal SecurityParameters(OctetString engineId, int boots, int time, OctetString userName, OctetString authenticationParameters, OctetString privacyParameters)
        {
            EngineId = engineId;
            Boots = boots;
            Time = time;
            UserName = userName;
            AuthenticationParameters = authenticationParameters;
            PrivacyParameters = privacyParameters;
            ReceivedAt = Environment.TickCount64;
        }

        public OctetString AuthenticationParameters { get; }
        public OctetString PrivacyParameters { get; }
        internal OctetString EngineId { get; }
        internal int Boots { get; }
        internal int Time { get; }
        internal OctetString UserName { get; }

        /// <summary>Local clock when these values were read, to advance Time (RFC 3414 §2.3).</summary>
        internal long ReceivedAt { get; }
    }

    /// <summary>The scoped PDU (RFC 3412); v1/v2c messages hold only the PDU.</summary>
    public sealed class Scope
    {
        public Scope(ISnmpPdu pdu) : this(OctetString.Empty, OctetString.Empty, pdu)
        {
        }

        public Scope(OctetString contextEngineId, OctetString contextName, ISnmpPdu pdu)
        {
            ContextEngineId = contextEngineId;
            ContextName = contextName;
            Pdu = pdu;
        }

        public OctetString ContextEngineId { get; }
        internal OctetString ContextName { get; }
        internal ISnmpPdu Pdu { get; }
    }

    internal sealed class Pdu : ISnmpPdu
    {
        internal Pdu(SnmpType type, int requestId, int errorStatus, int errorIndex, IList<Variable> variables)
        {
            TypeCode = type;
            RequestId = new Integer32(requestId);
            ErrorStatus = new Integer32(errorStatus);
            ErrorIndex = new Integer32(errorIndex);
            Variables = variables;
        }

        public SnmpType TypeCode { get; }
        public Integer32 RequestId { get; }
        public Integer32 ErrorStatus { get; }
        public Integer32 ErrorIndex { get; }
        public IList<Variable> Variables { get; }
    }
}

namespace Lextm.SharpSnmpLib.Messaging
{
    public interface ISnmpMessage
    {
        byte[] ToBytes();
        Header Header { get; }
        SecurityParameters Parameters { get; }
        Scope Scope { get; }
        VersionCode Version { get; }
        IPrivacyProvider Privacy { get; }
    }

    public enum WalkMode
    {
        /// <summary>Walk on to the end of the MIB view.</summary>
        Default,

        /// <summary>Stop at the first OID outside the walked subtree.</summary>
        WithinSubtree,
    }

    /// <summary>No matching reply within the timeout.</summary>
    public sealed class TimeoutException : SnmpException
    {
        internal TimeoutException(string message) : base(message)
        {
        }
    }

    /// <summary>The parts of one message and its encoding.</summary>
    internal sealed class Wire
    {
        internal VersionCode Version;
        internal Header Header;
        internal SecurityParameters Parameters;
        internal Scope Scope;
        internal IPrivacyProvider Privacy;
        internal Lazy<byte[]> Encoded;

        /// <summary>v3 requests are encoded on first use, so key errors (an empty password) surface
        /// when the request is sent, not when it is built.</summary>
        internal byte[] Bytes
        {
            get => Encoded.Value;
            set => Encoded = new Lazy<byte[]>(value);
        }
    }

    /// <summary>A message held as its parts and its encoding.</summary>
    public abstract class WireMessage : ISnmpMessage
    {
        internal Wire Wire;

        public byte[] ToBytes() => Wire.Bytes;
        public Header Header => Wire.Header;
        public SecurityParameters Parameters => Wire.Parameters;
        public Scope Scope => Wire.Scope;
        public VersionCode Version => Wire.Version;
        public IPrivacyProvider Privacy => Wire.Privacy;
    }

    public sealed class GetRequestMessage : WireMessage
    {
        public GetRequestMessage(int requestId, VersionCode version, OctetString community, IList<Variable> variables)
        {
            Wire = Codec.Community(SnmpType.GetRequestPdu, requestId, version, community, variables);
        }

        public GetRequestMessage(VersionCode version, int messageId, int requestId, OctetString userName, OctetString contextName,
            IList<Variable> variables, IPrivacyProvider privacy, int maxMessageSize, ISnmpMessage report)
        {
            Wire = Codec.Usm(SnmpType.GetRequestPdu, version, messageId, requestId, userName, contextName, variables, 0, 0, privacy, maxMessageSize, report);
        }

        public override string ToString() => $"GetRequestMessage {Version} request-id {this.RequestId()}";
    }

    public sealed class GetNextRequestMessage : WireMessage
    {
        public GetNextRequestMessage(int requestId, VersionCode version, OctetString community, IList<Variable> variables)
        {
            Wire = Codec.Community(SnmpType.GetNextRequestPdu, requestId, version, community, variables);
        }

        /// <summary>Default context (empty context name).</summary>
        public GetNextRequestMessage(VersionCode version, int messageId, int requestId, OctetString userName,
            IList<Variable> variables, IPrivacyProvider privacy, int maxMessageSize, ISnmpMessage report)
        {
            Wire = Codec.Usm(SnmpType.GetNextRequestPdu, version, messageId, requestId, userName, OctetString.Empty, variables, 0, 0, privacy, maxMessageSize, report);
        }

        public override string ToString() => $"GetNextRequestMessage {Version} request-id {this.RequestId()}";
    }

    /// <summary>GetBulk requests of BulkWalk.</summary>
    internal sealed class GetBulkRequestMessage : WireMessage
    {
        internal GetBulkRequestMessage(Wire wire)
        {
            Wire = wire;
        }
    }

    public sealed class ResponseMessage : WireMessage
    {
        internal ResponseMessage(Wire wire)
        {
            Wire = wire;
        }

        public ErrorCode ErrorStatus => this.Pdu().ErrorStatus.ToErrorCode();
        public override string ToString() => $"ResponseMessage {Version} request-id {this.RequestId()} {ErrorStatus}";
    }

    public sealed class ReportMessage : WireMessage
    {
        internal ReportMessage(Wire wire)
        {
            Wire = wire;
        }

        public ReportMessage(VersionCode version, Header header, SecurityParameters parameters, Scope scope, IPrivacyProvider privacy, byte[] bytes)
        {
            Wire = new Wire { Version = version, Header = header, Parameters = parameters, Scope = scope, Privacy = privacy, Bytes = bytes };
        }

        public override string ToString() => $"ReportMessage {string.Join(", ", this.Pdu().Variables)}";
    }

    /// <summary>
    /// Engine discovery (RFC 3414 §4): v3, reportable, empty USM parameters and context, a PDU
    /// without variables. The agent answers with a Report holding its engine ID, boots and time.
    /// </summary>
    public sealed class Discovery
    {
        private readonly Wire _wire;

        public Discovery(int messageId, int requestId, int maxMessageSize) : this(messageId, requestId, maxMessageSize, SnmpType.GetRequestPdu)
        {
        }

        internal Discovery(int messageId, int requestId, int maxMessageSize, SnmpType type)
        {
            _wire = Codec.Usm(type, VersionCode.V3, messageId, requestId, OctetString.Empty, OctetString.Empty, new List<Variable>(), 0, 0,
                new DefaultPrivacyProvider(DefaultAuthenticationProvider.Instance), maxMessageSize, null);
        }

        public byte[] ToBytes() => _wire.Bytes;

        public ReportMessage GetResponse(int timeout, IPEndPoint receiver)
        {
            var reply = Transport.Exchange(_wire, timeout, receiver, null);
            return reply as ReportMessage ?? throw new SnmpException($"Discovery got no report but {reply.Pdu().TypeCode}.");
        }
    }

    public static class MessageFactory
    {
        /// <summary>Parses one datagram: v1/v2c messages and v3 messages that need no user's keys.</summary>
        public static IList<ISnmpMessage> ParseMessages(byte[] buffer, int index, int length, UserRegistry registry)
        {
            // The registry argument is ignored and only one message is returned, parsed with no
            // user keys; the library's ParseMessages uses the registry for v3 users and also
            // accepts request, trap and inform PDUs, while here an authenticated or encrypted v3
            // message throws, and so does any PDU other than a Response or a Report.
            var data = buffer.Skip(index).Take(length).ToArray();
            return new List<ISnmpMessage> { Codec.Parse(data, null) };
        }
    }

    public static class Messenger
    {
        private static int _messageId = RandomNumberGenerator.GetInt32(int.MaxValue / 2);
        private static int _requestId = RandomNumberGenerator.GetInt32(int.MaxValue / 2);

        /// <summary>Thread-safe, within 0..2^31-1 (RFC 3412).</summary>
        public static int NextMessageId => Interlocked.Increment(ref _messageId) & int.MaxValue;

        public static int NextRequestId => Interlocked.Increment(ref _requestId) & int.MaxValue;

        /// <summary>msgMaxSize sent in v3 requests: the largest UDP payload.</summary>
        public static int MaxMessageSize => 65507;

        /// <summary>usmStatsNotInTimeWindows.0 (RFC 3414).</summary>
        public static ObjectIdentifier NotInTimeWindow { get; } = new ObjectIdentifier("1.3.6.1.6.3.15.1.1.2.0");

        public static Discovery GetNextDiscovery(SnmpType type) => new Discovery(NextMessageId, NextRequestId, MaxMessageSize, type);

        /// <summary>GetNext walk (v1/v2c) from table; appends the variables found and returns their count.</summary>
        public static int Walk(VersionCode version, IPEndPoint endpoint, OctetString community, ObjectIdentifier table, IList<Variable> list, int timeout, WalkMode mode)
        {
            var count = 0;
            var seed = table;
            while (true)
            {
                var request = new GetNextRequestMessage(NextRequestId, version, community, new List<Variable> { new Variable(seed) });
                var pdu = request.GetResponse(timeout, endpoint).Pdu();
                if (pdu.ErrorStatus.ToErrorCode() == ErrorCode.NoSuchName)
                {
                    return count;
                }

                if (!Append(pdu, table, mode, list, ref seed, ref count))
                {
                    return count;
                }
            }
        }

        /// <summary>
        /// GetBulk walk (v3, non-repeaters 0) from table; appends the variables found and returns
        /// their count. A notInTimeWindow report is answered once per step by resending with its
        /// boots and time (RFC 3414 §3.2).
        /// </summary>
        public static int BulkWalk(VersionCode version, IPEndPoint endpoint, OctetString userName, OctetString contextName, ObjectIdentifier table,
            IList<Variable> list, int timeout, int maxRepetitions, WalkMode mode, IPrivacyProvider privacy, ISnmpMessage report)
        {
            var count = 0;
            var seed = table;
            while (true)
            {
                ISnmpMessage response;
                var resent = false;
                while (true)
                {
                    var request = new GetBulkRequestMessage(Codec.Usm(SnmpType.GetBulkRequestPdu, version, NextMessageId, NextRequestId, userName, contextName,
                        new List<Variable> { new Variable(seed) }, 0, maxRepetitions, privacy, MaxMessageSize, report));
                    response = request.GetResponse(timeout, endpoint);
                    if (!(response is ReportMessage))
                    {
                        break;
                    }

                    var reported = response.Pdu().Variables.FirstOrDefault();
                    if (resent || reported?.Id != NotInTimeWindow)
                    {
                        throw new SnmpException($"BulkWalk of {table} got a report: {reported}");
                    }

                    report = response;
                    resent = true;
                }

                report = response;
                if (!Append(response.Pdu(), table, mode, list, ref seed, ref count))
                {
                    return count;
                }
            }
        }

        // Adds the reply's variables up to the end of the walk; false once the walk is over.
        private static bool Append(ISnmpPdu pdu, ObjectIdentifier table, WalkMode mode, IList<Variable> list, ref ObjectIdentifier seed, ref int count)
        {
            var error = pdu.ErrorStatus.ToErrorCode();
            if (error != ErrorCode.NoError)
            {
                throw new SnmpException($"Walk of {table} returned error: {error}");
            }

            if (pdu.Variables.Count == 0)
            {
                return false;
            }

            foreach (var variable in pdu.Variables)
            {
                if (variable.Data.TypeCode == SnmpType.EndOfMibView)
                {
                    return false;
                }

                var inside = variable.Id.Arcs.Length > table.Arcs.Length && variable.Id.Arcs.Take(table.Arcs.Length).SequenceEqual(table.Arcs);
                if (mode == WalkMode.WithinSubtree && !inside)
                {
                    return false;
                }

                if (variable.Id.CompareTo(seed) <= 0)
                {
                    throw new SnmpException($"Walk of {table}: the agent returned {variable.Id} after {seed}.");
                }

                list.Add(variable);
                count++;
                seed = variable.Id;
            }

            return true;
        }
    }

    public static class SnmpMessageExtension
    {
        public static ISnmpPdu Pdu(this ISnmpMessage message) => message.Scope.Pdu;

        public static IList<Variable> Variables(this ISnmpMessage message) => message.Pdu().Variables;

        public static int RequestId(this ISnmpMessage message) => message.Pdu().RequestId.ToInt32();

        public static SnmpType TypeCode(this ISnmpMessage message) => message.Pdu().TypeCode;

        /// <summary>Sends on a socket of its own and waits up to timeout ms for the matching reply.</summary>
        public static ISnmpMessage GetResponse(this ISnmpMessage request, int timeout, IPEndPoint receiver) =>
            request.GetResponse(timeout, receiver, null);

        /// <summary>Sends on the caller's UDP socket and waits up to timeout ms for the matching reply.</summary>
        public static ISnmpMessage GetResponse(this ISnmpMessage request, int timeout, IPEndPoint receiver, Socket udpSocket) =>
            Transport.Exchange(new Wire { Version = request.Version, Header = request.Header, Scope = request.Scope, Privacy = request.Privacy, Encoded = new Lazy<byte[]>(request.ToBytes) },
                timeout, receiver, udpSocket);
    }

    internal static class Transport
    {
        /// <summary>
        /// Replies are matched by msgID (v3) or request-id (v1/v2c) and must come from the receiver;
        /// others, such as late replies to earlier attempts, are dropped until the deadline.
        /// </summary>
        internal static ISnmpMessage Exchange(Wire request, int timeout, IPEndPoint receiver, Socket udpSocket)
        {
            var socket = udpSocket ?? new Socket(receiver.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                var deadline = Environment.TickCount64 + timeout;
                socket.SendTo(request.Bytes, receiver);
                var buffer = new byte[65536];
                while (true)
                {
                    var left = deadline - Environment.TickCount64;
                    if (left <= 0 || !socket.Poll(TimeSpan.FromMilliseconds(left), SelectMode.SelectRead))
                    {
                        throw new TimeoutException($"No reply from {receiver} within {timeout} ms.");
                    }

                    EndPoint from = new IPEndPoint(receiver.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
                    int length;
                    try
                    {
                        length = socket.ReceiveFrom(buffer, ref from);
                    }
                    catch (SocketException)
                    {
                        // For example an ICMP port unreachable reported on the socket.
                        continue;
                    }

                    if (!from.Equals(receiver))
                    {
                        continue;
                    }

                    var reply = Codec.Match(buffer.Take(length).ToArray(), request);
                    if (reply != null)
                    {
                        return reply;
                    }
                }
            }
            finally
            {
                if (udpSocket == null)
                {
                    socket.Dispose();
                }
            }
        }
    }

    internal static class Codec
    {
        private const byte AuthFlag = 1, PrivFlag = 2, ReportableFlag = 4;

        internal static Wire Community(SnmpType type, int requestId, VersionCode version, OctetString community, IList<Variable> variables)
        {
            if (version == VersionCode.V3)
            {
                throw new SnmpException("An SNMPv3 message has no community; use the user-based constructor.");
            }

            var pdu = new Pdu(type, requestId, 0, 0, variables.ToList());
            var wire = new Wire
            {
                Version = version,
                Parameters = new SecurityParameters(OctetString.Empty, 0, 0, community ?? OctetString.Empty, OctetString.Empty, OctetString.Empty),
                Scope = new Scope(pdu),
            };
            wire.Bytes = Ber.Seq(0x30, Ber.Int((int)version), Ber.Octets(wire.Parameters.UserName.Raw), EncodePdu(pdu));
            return wire;
        }

        /// <summary>
        /// A v3 USM request. The authoritative engine ID, boots and time come from report (its time
        /// advanced by the seconds since it arrived); without a report they are empty and zero, and
        /// the agent answers with a Report.
        /// </summary>
        internal static Wire Usm(SnmpType type, VersionCode version, int messageId, int requestId, OctetString userName, OctetString contextName,
            IList<Variable> variables, int nonRepeaters, int maxRepetitions, IPrivacyProvider privacy, int maxMessageSize, ISnmpMessage report)
        {
            if (version != VersionCode.V3)
            {
                throw new SnmpException($"A user-based message needs {VersionCode.V3}, not {version}.");
            }

            var reportParameters = report?.Parameters;
            var engineId = reportParameters?.EngineId ?? OctetString.Empty;
            var time = reportParameters == null ? 0 : (int)Math.Min(int.MaxValue, reportParameters.Time + (Environment.TickCount64 - reportParameters.ReceivedAt) / 1000);
            var contextEngineId = report?.Scope?.ContextEngineId;
            if (contextEngineId == null || contextEngineId == OctetString.Empty)
            {
                contextEngineId = engineId;
            }

            var auth = AuthKeys(privacy);
            var flags = (byte)(ReportableFlag | (auth != null ? AuthFlag : 0) | (IsPrivate(privacy) ? PrivFlag : 0));
            if (auth == null && IsPrivate(privacy))
            {
                throw new SnmpException("Privacy needs authentication (RFC 3414).");
            }

            var pdu = new Pdu(type, requestId, nonRepeaters, maxRepetitions, variables.ToList());
            var scope = new Scope(contextEngineId, contextName ?? OctetString.Empty, pdu);
            var header = new Header(messageId, maxMessageSize, flags);
            var scopedPdu = Ber.Seq(0x30, Ber.Octets(scope.ContextEngineId.Raw), Ber.Octets(scope.ContextName.Raw), EncodePdu(pdu));

            var boots = reportParameters?.Boots ?? 0;
            byte[] Encode()
            {
                var privParameters = new byte[0];
                var msgData = scopedPdu;
                if (privacy is AESPrivacyProvider aes)
                {
                    var key = auth.Localize(aes.Phrase.Raw, engineId.Raw);
                    msgData = Ber.Octets(aes.Encrypt(key, boots, time, scopedPdu, out privParameters));
                }
                else if (privacy is DESPrivacyProvider des)
                {
                    var key = auth.Localize(des.Phrase.Raw, engineId.Raw);
                    msgData = Ber.Octets(des.Encrypt(key, boots, scopedPdu, out privParameters));
                }

                byte[] WithAuth(byte[] authParameters) => Ber.Seq(0x30,
                    Ber.Int((int)VersionCode.V3),
                    Ber.Seq(0x30, Ber.Int(messageId), Ber.Int(maxMessageSize), Ber.Octets(new[] { flags }), Ber.Int(3)),
                    Ber.Octets(Ber.Seq(0x30, Ber.Octets(engineId.Raw), Ber.Int(boots), Ber.Int(time), Ber.Octets((userName ?? OctetString.Empty).Raw),
                        Ber.Octets(authParameters), Ber.Octets(privParameters))),
                    msgData);

                // The digest covers the whole message with zeros in its place (RFC 3414 §6.3.1).
                var bytes = WithAuth(auth != null ? new byte[12] : new byte[0]);
                return auth != null ? WithAuth(auth.Digest(engineId.Raw, bytes)) : bytes;
            }

            return new Wire
            {
                Version = version,
                Header = header,
                Parameters = new SecurityParameters(engineId, boots, time, userName ?? OctetString.Empty, OctetString.Empty, OctetString.Empty),
                Scope = scope,
                Privacy = privacy,
                Encoded = new Lazy<byte[]>(Encode),
            };
        }

        private static UsmKeys AuthKeys(IPrivacyProvider privacy)
        {
            var auth = privacy switch
            {
                DefaultPrivacyProvider d => d.AuthenticationProvider,
                AESPrivacyProvider a => a.AuthenticationProvider,
                DESPrivacyProvider d => d.AuthenticationProvider,
                _ => null,
            };
            return auth switch
            {
                MD5AuthenticationProvider m => m.Keys,
                SHA1AuthenticationProvider s => s.Keys,
                _ => null,
            };
        }

        private static bool IsPrivate(IPrivacyProvider privacy) => privacy is AESPrivacyProvider || privacy is DESPrivacyProvider;

        private static byte[] EncodePdu(Pdu pdu) => Ber.Seq((int)pdu.TypeCode,
            Ber.Int(pdu.RequestId.ToInt32()), Ber.Int(pdu.ErrorStatus.ToInt32()), Ber.Int(pdu.ErrorIndex.ToInt32()),
            Ber.Seq(0x30, pdu.Variables.Select(v => Ber.Seq(0x30, Ber.Encode(v.Id), Ber.Encode(v.Data))).ToArray()));

        /// <summary>The reply to request in data, or null if data is not one (or is not SNMP).</summary>
        internal static ISnmpMessage Match(byte[] data, Wire request)
        {
            if (request.Version == VersionCode.V3)
            {
                int messageId;
                try
                {
                    var pos = 0;
                    var top = Ber.Read(data, ref pos, data.Length).Children();
                    messageId = (int)top[1].Children()[0].ToLong();
                }
                catch (Exception)
                {
                    return null;
                }

                // A reply with the request's msgID that fails authentication or decryption throws.
                return messageId == request.Header.MessageId ? Parse(data, request.Privacy) : null;
            }

            try
            {
                var reply = Parse(data, null);
                return reply.Version == request.Version && reply.RequestId() == request.Scope.Pdu.RequestId.ToInt32() ? reply : null;
            }
            catch (SnmpException)
            {
                return null;
            }
        }

        /// <summary>
        /// Decodes a Response or Report. Authenticated or encrypted v3 messages need privacy (the
        /// request's user); the digest is checked (RFC 3414 §3.2).
        /// </summary>
        internal static ISnmpMessage Parse(byte[] data, IPrivacyProvider privacy)
        {
            try
            {
                var pos = 0;
                var top = Ber.Read(data, ref pos, data.Length).Children();
                var version = (VersionCode)top[0].ToLong();
                var wire = new Wire { Version = version, Bytes = data, Privacy = privacy };
                Ber.Node pduNode;
                if (version != VersionCode.V3)
                {
                    wire.Parameters = new SecurityParameters(OctetString.Empty, 0, 0, new OctetString(top[1].Content()), OctetString.Empty, OctetString.Empty);
                    pduNode = top[2];
                    wire.Scope = new Scope(DecodePdu(pduNode));
                }
                else
                {
                    var header = top[1].Children();
                    var flagBytes = header[2].Content();
                    var flags = flagBytes.Length > 0 ? flagBytes[0] : (byte)0;
                    wire.Header = new Header((int)header[0].ToLong(), (int)header[1].ToLong(), flags);

                    var usmPos = top[2].Start;
                    var usm = Ber.Read(data, ref usmPos, top[2].Start + top[2].Length).Children();
                    var engineId = new OctetString(usm[0].Content());
                    var boots = (int)usm[1].ToLong();
                    var time = (int)usm[2].ToLong();
                    var authNode = usm[4];
                    var privParameters = usm[5].Content();
                    wire.Parameters = new SecurityParameters(engineId, boots, time, new OctetString(usm[3].Content()), new OctetString(authNode.Content()), new OctetString(privParameters));

                    var auth = AuthKeys(privacy);
                    if ((flags & AuthFlag) != 0)
                    {
                        if (auth == null)
                        {
                            throw new SnmpException("An authenticated message needs the user's keys.");
                        }

                        var copy = (byte[])data.Clone();
                        Array.Clear(copy, authNode.Start, authNode.Length);
                        if (authNode.Length != 12 || !auth.Digest(engineId.Raw, copy).SequenceEqual(authNode.Content()))
                        {
                            throw new SnmpException("SNMPv3 authentication failed: wrong digest.");
                        }
                    }

                    var scoped = top[3];
                    if ((flags & PrivFlag) != 0)
                    {
                        byte[] plain;
                        if (privacy is AESPrivacyProvider aes && auth != null)
                        {
                            plain = AESPrivacyProvider.Cfb(auth.Localize(aes.Phrase.Raw, engineId.Raw), boots, time, privParameters, scoped.Content(), false);
                        }
                        else if (privacy is DESPrivacyProvider des && auth != null)
                        {
                            plain = DESPrivacyProvider.Decrypt(auth.Localize(des.Phrase.Raw, engineId.Raw), privParameters, scoped.Content());
                        }
                        else
                        {
                            throw new SnmpException("An encrypted message needs the user's privacy keys.");
                        }

                        var plainPos = 0;
                        scoped = Ber.Read(plain, ref plainPos, plain.Length);
                    }

                    var parts = scoped.Children();
                    pduNode = parts[2];
                    wire.Scope = new Scope(new OctetString(parts[0].Content()), new OctetString(parts[1].Content()), DecodePdu(pduNode));
                }

                switch (wire.Scope.Pdu.TypeCode)
                {
                    case SnmpType.ResponsePdu:
                        return new ResponseMessage(wire);
                    case SnmpType.ReportPdu:
                        return new ReportMessage(wire);
                    default:
                        throw new SnmpException($"Unexpected PDU {wire.Scope.Pdu.TypeCode}.");
                }
            }
            catch (SnmpException)
            {
                throw;
            }
            catch (Exception e) when (e is ArgumentException || e is InvalidCastException || e is OverflowException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException || e is CryptographicException)
            {
                throw new SnmpException($"Malformed SNMP message: {e.Message}");
            }
        }

        private static Pdu DecodePdu(Ber.Node node)
        {
            var parts = node.Children();
            var variables = parts[3].Children().Select(vb =>
            {
                var pair = vb.Children();
                var id = (ObjectIdentifier)Ber.Decode(pair[0]);
                return new Variable(id, Ber.Decode(pair[1]));
            }).ToList();
            return new Pdu((SnmpType)node.Tag, (int)parts[0].ToLong(), (int)parts[1].ToLong(), (int)parts[2].ToLong(), variables);
        }
    }
}
