/*
 * Prefix tests and string helpers for SNMP object identifiers. Both prefix tests compare numeric
 * arcs, so 1.3.6.1.2 is not a prefix of 1.3.6.1.20. The two tests differ only in whether an OID
 * counts as inside its own subtree.
 */
using System.Linq;
using Lextm.SharpSnmpLib;

namespace GartaRa.SnmpService.Manager.Polling
{
    public static class ObjectIdentifierExtensions
    {
        /// <summary>
        /// The two-arc OID 0.0, which IsEmpty compares against by value.
        /// </summary>
        private static readonly ObjectIdentifier Empty = new ObjectIdentifier(new uint[] { 0, 0 });

        public static bool IsChildOf(this ObjectIdentifier child, ObjectIdentifier parent)
        {
            var oidParts = child.ToNumerical();
            var rootParts = parent.ToNumerical();
            // child needs to be longer than parent, if not its not child by definition
            if (oidParts.Length <= rootParts.Length)
                return false;
            return oidParts.Take(rootParts.Length).SequenceEqual(rootParts);
        }

        public static bool IsEqualOrChildOf(this ObjectIdentifier child, ObjectIdentifier parent)
        {
            var oidParts = child.ToNumerical();
            var rootParts = parent.ToNumerical();
            // Unlike IsChildOf, equal length is allowed, so an OID counts as inside its own
            // subtree.
            if (oidParts.Length < rootParts.Length)
                return false;
            return oidParts.Take(rootParts.Length).SequenceEqual(rootParts);
        }

        /// <summary>
        /// Removes one leading dot, so ".1.3.6" becomes "1.3.6". Text without a leading dot is
        /// returned unchanged.
        /// </summary>
        public static string ToParsableString(this ObjectIdentifier value)
        {
            var text = value.ToString();
            if (text.StartsWith('.'))
                return text.Substring(1);
            return text;
        }

        public static string? ToParsableStringOrNullIfEmpty(this ObjectIdentifier value)
        {
            if (value.IsEmpty())
                return null;
            return value.ToParsableString();
        }

        public static bool IsEmpty(this ObjectIdentifier value)
        {
            return Empty.Equals(value);
        }
    }
}
