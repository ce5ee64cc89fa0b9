// Replaces the Lextm.SharpSnmpLib package. Written from this project's callers (GartaRa) and the
// SNMP standards only (X.690 BER, RFC 2578, RFC 3412, RFC 3414, RFC 3416, RFC 3826), not from that
// library; it holds only the types and members the agent calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;

namespace Lextm.SharpSnmpLib
{
    /// <summary>Numeric values are the BER tags (X.690, RFC 2578, RFC 3416).</summary>
    public enum SnmpType
    {
        Integer32 = 0x02,
        OctetString = 0x04,
        Null = 0x05,
        ObjectIdentifier = 0x06,
        IPAddress = 0x40,
        Counter32 = 0x41,
        Gauge32 = 0x42,
        TimeTicks = 0x43,
        Counter64 = 0x46,
        NoSuchObject = 0x80,
        NoSuchInstance = 0x81,
        EndOfMibView = 0x82,
        GetRequestPdu = 0xA0,
        GetNextRequestPdu = 0xA1,
        ResponsePdu = 0xA2,
        GetBulkRequestPdu = 0xA5,
        ReportPdu = 0xA8,
    }

    /// <summary>RFC 3416 error-status values.</summary>
    public enum ErrorCode
    {
        NoError = 0, TooBig = 1, NoSuchName = 2, BadValue = 3, ReadOnly = 4, GenError = 5, NoAccess = 6,
        WrongType = 7, WrongLength = 8, WrongEncoding = 9, WrongValue = 10, NoCreation = 11,
        InconsistentValue = 12, ResourceUnavailable = 13, CommitFailed = 14, UndoFailed = 15,
        AuthorizationError = 16, NotWritable = 17, InconsistentName = 18,
    }

    /// <summary>Message version numbers: v1 (RFC 1157), v2c (RFC 1901), v3 (RFC 3412).</summary>
    public enum VersionCode
    {
        V1 = 0,
        V2 = 1,
        V3 = 3,
    }

    public interface ISnmpData
    {
        SnmpType TypeCode { get; }
    }

    public class SnmpException : Exception
    {
        public SnmpException(string message) : base(message)
        {
        }
    }

    public sealed class ObjectIdentifier : ISnmpData, IEquatable<ObjectIdentifier>, IComparable<ObjectIdentifier>
    {
        private readonly uint[] _arcs;

        /// <summary>Dotted decimal; a leading dot is accepted.</summary>
        public ObjectIdentifier(string text) : this(Parse(text))
        {
        }

        public ObjectIdentifier(uint[] numerical)
        {
            if (numerical == null || numerical.Length < 2)
            {
                throw new ArgumentException("An object identifier needs at least two arcs.", nameof(numerical));
            }

            _arcs = (uint[])numerical.Clone();
        }

        private static uint[] Parse(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException(nameof(text));
            }

            var trimmed = text.Trim();
            if (trimmed.StartsWith(".", StringComparison.Ordinal))
            {
                trimmed = trimmed.Substring(1);
            }

            var parts = trimmed.Split('.');
            var arcs = new uint[parts.Length];
            for (var i = 0; i < parts.Length; i++)
            {
                if (!uint.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out arcs[i]))
                {
                    throw new ArgumentException($"Invalid object identifier '{text}'.", nameof(text));
                }
            }

            return arcs;
        }

        public SnmpType TypeCode => SnmpType.ObjectIdentifier;

        public uint[] ToNumerical() => (uint[])_arcs.Clone();

        internal uint[] Arcs => _arcs;

        public override string ToString() => string.Join(".", _arcs.Select(a => a.ToString(CultureInfo.InvariantCulture)));

        public bool Equals(ObjectIdentifier other) => !ReferenceEquals(other, null) && _arcs.SequenceEqual(other._arcs);

        public override bool Equals(object obj) => Equals(obj as ObjectIdentifier);

        public override int GetHashCode()
        {
            var hash = 17;
            foreach (var arc in _arcs)
            {
                hash = unchecked(hash * 31 + (int)arc);
            }

            return hash;
        }

        /// <summary>RFC 3416 lexicographic order: arcs compared as unsigned integers, a prefix first.</summary>
        public int CompareTo(ObjectIdentifier other)
        {
            if (ReferenceEquals(other, null))
            {
                return 1;
            }

            var commonLength = Math.Min(_arcs.Length, other._arcs.Length);
            for (var i = 0; i < commonLength; i++)
            {
                if (_arcs[i] != other._arcs[i])
                {
                    return _arcs[i] < other._arcs[i] ? -1 : 1;
                }
            }

            return _arcs.Length.CompareTo(other._arcs.Length);
        }

        public static bool operator ==(ObjectIdentifier left, ObjectIdentifier right) =>
            ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);

        public static bool operator !=(ObjectIdentifier left, ObjectIdentifier right) => !(left == right);
    }

    public sealed class OctetString : ISnmpData
    {
        private readonly byte[] _raw;

        public static OctetString Empty { get; } = new OctetString(new byte[0]);

        /// <summary>UTF-8 text; null is taken as the empty string.</summary>
        public OctetString(string text) : this(Encoding.UTF8.GetBytes(text ?? ""))
        {
        }

        internal OctetString(byte[] raw)
        {
            _raw = raw ?? new byte[0];
        }

        public SnmpType TypeCode => SnmpType.OctetString;

        public byte[] GetRaw() => (byte[])_raw.Clone();

        internal byte[] Raw => _raw;

        /// <summary>The text as UTF-8.</summary>
        public override string ToString() => ToString(Encoding.UTF8);

        public string ToString(Encoding encoding) => encoding.GetString(_raw);

        /// <summary>Null unless the value is six bytes long.</summary>
        public PhysicalAddress ToPhysicalAddress() => _raw.Length == 6 ? new PhysicalAddress(GetRaw()) : null;

        public override bool Equals(object obj) => obj is OctetString other && _raw.SequenceEqual(other._raw);

        public override int GetHashCode() => _raw.Aggregate(17, (h, b) => unchecked(h * 31 + b));

        public static bool operator ==(OctetString left, OctetString right) =>
            ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);

        public static bool operator !=(OctetString left, OctetString right) => !(left == right);
    }

    public sealed class Integer32 : ISnmpData
    {
        private readonly int _value;

        public static Integer32 Zero { get; } = new Integer32(0);

        internal Integer32(int value)
        {
            _value = value;
        }

        public SnmpType TypeCode => SnmpType.Integer32;

        public int ToInt32() => _value;

        public ErrorCode ToErrorCode() => (ErrorCode)_value;

        public override string ToString() => _value.ToString(CultureInfo.InvariantCulture);

        public override bool Equals(object obj) => obj is Integer32 other && _value == other._value;

        public override int GetHashCode() => _value;

        public static bool operator ==(Integer32 left, Integer32 right) =>
            ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);

        public static bool operator !=(Integer32 left, Integer32 right) => !(left == right);
    }

    /// <summary>Counter32, Gauge32 and TimeTicks share the unsigned 32-bit form (RFC 2578).</summary>
    public abstract class Unsigned32Data : ISnmpData
    {
        private readonly uint _value;

        internal Unsigned32Data(uint value)
        {
            _value = value;
        }

        public abstract SnmpType TypeCode { get; }

        public uint ToUInt32() => _value;

        public override string ToString() => _value.ToString(CultureInfo.InvariantCulture);

        public override bool Equals(object obj) => obj is Unsigned32Data other && other.TypeCode == TypeCode && other._value == _value;

        public override int GetHashCode() => (int)_value;
    }

    public sealed class Counter32 : Unsigned32Data
    {
        internal Counter32(uint value) : base(value)
        {
        }

        public override SnmpType TypeCode => SnmpType.Counter32;
    }

    public sealed class Gauge32 : Unsigned32Data
    {
        internal Gauge32(uint value) : base(value)
        {
        }

        public override SnmpType TypeCode => SnmpType.Gauge32;
    }

    /// <summary>ToString gives the hundredths of a second as a plain number.</summary>
    public sealed class TimeTicks : Unsigned32Data
    {
        internal TimeTicks(uint value) : base(value)
        {
        }

        public override SnmpType TypeCode => SnmpType.TimeTicks;
    }

    public sealed class Counter64 : ISnmpData
    {
        private readonly ulong _value;

        internal Counter64(ulong value)
        {
            _value = value;
        }

        public SnmpType TypeCode => SnmpType.Counter64;

        public ulong ToUInt64() => _value;

        public override string ToString() => _value.ToString(CultureInfo.InvariantCulture);

        public override bool Equals(object obj) => obj is Counter64 other && other._value == _value;

        public override int GetHashCode() => _value.GetHashCode();
    }

    public sealed class Null : ISnmpData
    {
        public SnmpType TypeCode => SnmpType.Null;

        public override string ToString() => "Null";

        public override bool Equals(object obj) => obj is Null;

        public override int GetHashCode() => 0;
    }

    /// <summary>IpAddress (RFC 2578), printed in dotted form.</summary>
    internal sealed class IP : ISnmpData
    {
        private readonly byte[] _raw;

        internal IP(byte[] raw)
        {
            _raw = raw;
        }

        internal byte[] Raw => _raw;

        public SnmpType TypeCode => SnmpType.IPAddress;

        public override string ToString() => _raw.Length == 4 ? new IPAddress(_raw).ToString() : BitConverter.ToString(_raw);

        public override bool Equals(object obj) => obj is IP other && other._raw.SequenceEqual(_raw);

        public override int GetHashCode() => _raw.Aggregate(17, (h, b) => unchecked(h * 31 + b));
    }

    /// <summary>
    /// Opaque, any unknown type, and the RFC 3416 exception values noSuchObject, noSuchInstance,
    /// endOfMibView. Exception values print their name, the others their bytes in hex.
    /// </summary>
    internal sealed class OtherData : ISnmpData
    {
        internal OtherData(SnmpType type, byte[] raw)
        {
            TypeCode = type;
            Raw = raw;
        }

        public SnmpType TypeCode { get; }

        internal byte[] Raw { get; }

        public override string ToString() =>
            TypeCode == SnmpType.NoSuchObject || TypeCode == SnmpType.NoSuchInstance || TypeCode == SnmpType.EndOfMibView
                ? TypeCode.ToString()
                : BitConverter.ToString(Raw).Replace('-', ' ');

        public override bool Equals(object obj) => obj is OtherData other && other.TypeCode == TypeCode && other.Raw.SequenceEqual(Raw);

        public override int GetHashCode() => (int)TypeCode;
    }

    public sealed class Variable
    {
        /// <summary>A request variable: the data is Null.</summary>
        public Variable(ObjectIdentifier id) : this(id, new Null())
        {
        }

        internal Variable(ObjectIdentifier id, ISnmpData data)
        {
            Id = id;
            Data = data;
        }

        public ObjectIdentifier Id { get; }

        public ISnmpData Data { get; }

        public override string ToString() => $"Variable: Id: {Id}; Data: {Data}";
    }

    /// <summary>BER (X.690) encoding and decoding of the SNMP subset.</summary>
    internal static class Ber
    {
        internal static byte[] Tlv(int tag, byte[] content)
        {
            var length = content.Length;
            byte[] lengthBytes;
            if (length < 0x80)
            {
                lengthBytes = new[] { (byte)length };
            }
            else
            {
                var digits = new List<byte>();
                for (var rest = length; rest > 0; rest >>= 8)
                {
                    digits.Insert(0, (byte)rest);
                }

                digits.Insert(0, (byte)(0x80 | digits.Count));
                lengthBytes = digits.ToArray();
            }

            var result = new byte[1 + lengthBytes.Length + length];
            result[0] = (byte)tag;
            lengthBytes.CopyTo(result, 1);
            content.CopyTo(result, 1 + lengthBytes.Length);
            return result;
        }

        internal static byte[] Seq(int tag, params byte[][] parts) => Tlv(tag, parts.SelectMany(p => p).ToArray());

        internal static byte[] Int(long value)
        {
            var bytes = new List<byte>();
            do
            {
                bytes.Insert(0, (byte)value);
                value >>= 8;
            }
            while (!((value == 0 && (bytes[0] & 0x80) == 0) || (value == -1 && (bytes[0] & 0x80) != 0)));

            return Tlv((int)SnmpType.Integer32, bytes.ToArray());
        }

        internal static byte[] Unsigned(int tag, ulong value)
        {
            var bytes = new List<byte>();
            do
            {
                bytes.Insert(0, (byte)value);
                value >>= 8;
            }
            while (value != 0);

            if ((bytes[0] & 0x80) != 0)
            {
                bytes.Insert(0, 0);
            }

            return Tlv(tag, bytes.ToArray());
        }

        internal static byte[] Octets(byte[] raw) => Tlv((int)SnmpType.OctetString, raw);

        internal static byte[] Encode(ISnmpData data)
        {
            switch (data)
            {
                case Integer32 i:
                    return Int(i.ToInt32());
                case OctetString s:
                    return Octets(s.Raw);
                case Null _:
                    return new byte[] { (byte)SnmpType.Null, 0x00 };
                case ObjectIdentifier oid:
                    return Tlv((int)SnmpType.ObjectIdentifier, EncodeArcs(oid.Arcs));
                case Unsigned32Data u:
                    return Unsigned((int)u.TypeCode, u.ToUInt32());
                case Counter64 c:
                    return Unsigned((int)SnmpType.Counter64, c.ToUInt64());
                case IP ip:
                    return Tlv((int)SnmpType.IPAddress, ip.Raw);
                case OtherData o:
                    return Tlv((int)o.TypeCode, o.Raw);
                default:
                    throw new SnmpException($"Cannot encode {data?.GetType().Name}.");
            }
        }

        private static byte[] EncodeArcs(uint[] arcs)
        {
            var bytes = new List<byte>();
            Base128(bytes, arcs[0] * 40UL + arcs[1]);
            for (var i = 2; i < arcs.Length; i++)
            {
                Base128(bytes, arcs[i]);
            }

            return bytes.ToArray();
        }

        private static void Base128(List<byte> bytes, ulong value)
        {
            var start = bytes.Count;
            bytes.Add((byte)(value & 0x7F));
            for (value >>= 7; value > 0; value >>= 7)
            {
                bytes.Insert(start, (byte)(0x80 | (value & 0x7F)));
            }
        }

        /// <summary>One TLV inside a buffer; Start is the offset of its content.</summary>
        internal readonly struct Node
        {
            internal Node(byte[] buffer, int tag, int start, int length)
            {
                Buffer = buffer;
                Tag = tag;
                Start = start;
                Length = length;
            }

            internal byte[] Buffer { get; }
            internal int Tag { get; }
            internal int Start { get; }
            internal int Length { get; }

            internal byte[] Content() => Buffer.Skip(Start).Take(Length).ToArray();

            internal List<Node> Children()
            {
                var list = new List<Node>();
                var pos = Start;
                while (pos < Start + Length)
                {
                    list.Add(Read(Buffer, ref pos, Start + Length));
                }

                return list;
            }

            internal long ToLong()
            {
                if (Tag != (int)SnmpType.Integer32 || Length < 1 || Length > 8)
                {
                    throw new SnmpException("Invalid INTEGER.");
                }

                long value = (sbyte)Buffer[Start];
                for (var i = 1; i < Length; i++)
                {
                    value = (value << 8) | Buffer[Start + i];
                }

                return value;
            }
        }

        internal static Node Read(byte[] buffer, ref int pos, int end)
        {
            if (pos + 2 > end)
            {
                throw new SnmpException("Truncated BER data.");
            }

            int tag = buffer[pos++];
            int length = buffer[pos++];
            if ((length & 0x80) != 0)
            {
                var count = length & 0x7F;
                if (count == 0 || count > 4 || pos + count > end)
                {
                    throw new SnmpException("Invalid BER length.");
                }

                length = 0;
                for (var i = 0; i < count; i++)
                {
                    length = (length << 8) | buffer[pos++];
                }
            }

            if (length < 0 || pos + length > end)
            {
                throw new SnmpException("Truncated BER data.");
            }

            var node = new Node(buffer, tag, pos, length);
            pos += length;
            return node;
        }

        internal static ISnmpData Decode(Node node)
        {
            var content = node.Content();
            switch (node.Tag)
            {
                case (int)SnmpType.Integer32:
                    return new Integer32((int)node.ToLong());
                case (int)SnmpType.OctetString:
                    return new OctetString(content);
                case (int)SnmpType.Null:
                    return new Null();
                case (int)SnmpType.ObjectIdentifier:
                    return new ObjectIdentifier(DecodeArcs(content));
                case (int)SnmpType.IPAddress:
                    return new IP(content);
                case (int)SnmpType.Counter32:
                    return new Counter32((uint)ToUnsigned(content));
                case (int)SnmpType.Gauge32:
                    return new Gauge32((uint)ToUnsigned(content));
                case (int)SnmpType.TimeTicks:
                    return new TimeTicks((uint)ToUnsigned(content));
                case (int)SnmpType.Counter64:
                    return new Counter64(ToUnsigned(content));
                default:
                    return new OtherData((SnmpType)node.Tag, content);
            }
        }

        private static ulong ToUnsigned(byte[] content) => content.Aggregate(0UL, (v, b) => (v << 8) | b);

        private static uint[] DecodeArcs(byte[] content)
        {
            var values = new List<ulong>();
            ulong current = 0;
            foreach (var b in content)
            {
                current = (current << 7) | (uint)(b & 0x7F);
                if ((b & 0x80) == 0)
                {
                    values.Add(current);
                    current = 0;
                }
            }

            if (values.Count == 0)
            {
                throw new SnmpException("Empty object identifier.");
            }

            var first = values[0] < 40 ? 0UL : values[0] < 80 ? 1UL : 2UL;
            var arcs = new List<uint> { (uint)first, (uint)(values[0] - first * 40) };
            arcs.AddRange(values.Skip(1).Select(v => (uint)v));
            return arcs.ToArray();
        }
    }
}
