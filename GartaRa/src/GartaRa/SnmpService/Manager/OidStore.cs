/*
 * Holds fixed SNMP OIDs for reading device details. For the model name it picks an OID specific to
 * the manufacturer number when one is listed, and a shared default otherwise.
 */
using System.Collections.Generic;
using Lextm.SharpSnmpLib;

namespace GartaRa.SnmpService.Manager
{
    public class OidStore
    {
        /// <summary>
        /// Each key equals the enterprise number inside its OID, right after 1.3.6.1.4.1. The field
        /// is protected, so subclasses can read the table.
        /// </summary>
        protected static readonly Dictionary<int, ObjectIdentifier> ManufacturerModelNameOids = new Dictionary<int, ObjectIdentifier>()
        {
            { 2699, new ObjectIdentifier("1.3.6.1.4.1.2699.1.2.1.2.1.1.3.1") },
            { 1229, new ObjectIdentifier("1.3.6.1.4.1.1229.2.2.2.1.15.1") },
            { 641, new ObjectIdentifier("1.3.6.1.4.1.641.2.1.2.1.2.1") },
            { 236, new ObjectIdentifier("1.3.6.1.4.1.236.11.5.1.1.1.1.0") }
        };

        public static readonly ObjectIdentifier DefaultModelNameOid = new ObjectIdentifier("1.3.6.1.2.1.25.3.2.1.3.1");

        public static readonly ObjectIdentifier SysObjectIdOid = new ObjectIdentifier("1.3.6.1.2.1.1.2.0");
        public static readonly ObjectIdentifier SysDescriptionOid = new ObjectIdentifier("1.3.6.1.2.1.1.1.0");
        public static readonly ObjectIdentifier PrinterNameOid = new ObjectIdentifier("1.3.6.1.2.1.43.5.1.1.16");

        /// <summary>
        /// Example: GetModelNameOid(641) returns the 641 entry, while null or an unlisted number
        /// such as 9999 returns DefaultModelNameOid.
        /// </summary>
        public static ObjectIdentifier GetModelNameOid(int? manufacturerId)
        {
            if (manufacturerId.HasValue && ManufacturerModelNameOids.TryGetValue(manufacturerId.Value, out var oid))
            {
                return oid;
            }

            return DefaultModelNameOid;
        }
    }
}
