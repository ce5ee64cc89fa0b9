using Lextm.SharpSnmpLib;

namespace GartaRa.Data.CollectedData
{
    /// <summary>
    /// One meter value together with the OID it was read from. The OID 0.0 means "no OID" and a
    /// null Value means "no reading".
    /// </summary>
    public class MeterReading<T> where T : struct
    {
        private const string EmptyOid = "0.0";

        public MeterReading(ObjectIdentifier id, T? value)
        {
            Id = id;
            Value = value;
        }

        /// <summary>
        /// Rebuilds a reading from its stored value and OID text. A null or empty OID becomes 0.0.
        /// </summary>
        public MeterReading(string oid, T? value)
            : this(new ObjectIdentifier(string.IsNullOrEmpty(oid) ? EmptyOid : oid), value)
        {
        }

        public ObjectIdentifier Id { get; }

        public T? Value { get; }
    }
}
