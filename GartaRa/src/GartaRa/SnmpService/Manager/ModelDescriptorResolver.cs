/*
 * Builds a ModelDescriptor for one device by querying it over SNMP. Resolve opens one channel from
 * the injected factory and reads, in order, the sysObjectID, the system description, a
 * manufacturer number derived from the sysObjectID, and a model name whose OID depends on that
 * number, then disposes the channel. The printer key comes afterwards from a separate table walk
 * sent straight through Messenger to port 161 with the same credentials. When that walk yields
 * nothing, the key falls back to the sysObjectID and description.
 */
using System;
using System.Linq;
using System.Net;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using log4net;
using static System.Reflection.MethodBase;
using ObjectIdentifier = Lextm.SharpSnmpLib.ObjectIdentifier;

namespace GartaRa.SnmpService.Manager
{
    public class ModelDescriptorResolver : IModelDescriptorResolver
    {
        private static readonly ILog Log = LogManager.GetLogger(GetCurrentMethod().DeclaringType);

        private readonly ISnmpChannelFactory _snmpChannelFactory;
        /// <summary>
        /// Compared by equality in ResolveSysObjectId; an agent answering with exactly this short
        /// OID gets it replaced by a longer one.
        /// </summary>
        private readonly ObjectIdentifier _xeroxColorQubeOid = new ObjectIdentifier("1.3.6.1");
        /// <summary>
        /// The standard SNMP private-enterprises arc; ResolveManufacturerId takes the arc right
        /// after it as the manufacturer number.
        /// </summary>
        private readonly ObjectIdentifier _privateEnterprisesOid = new ObjectIdentifier("1.3.6.1.4.1");
        /// <summary>
        /// Used as a string prefix with a trailing dot, so only OIDs strictly below it match, not
        /// this OID itself.
        /// </summary>
        private readonly ObjectIdentifier _netSnmpRootOid = new ObjectIdentifier("1.3.6.1.4.1.8072");
        /// <summary>
        /// Probed only for sysObjectIDs under _netSnmpRootOid; any answer at all, whatever its
        /// value, switches the sysObjectID.
        /// </summary>
        private readonly ObjectIdentifier _risoPrinterOid = new ObjectIdentifier("1.3.6.1.4.1.24807.1.2.1.1.1.0");

        public ModelDescriptorResolver(ISnmpChannelFactory snmpChannelFactory)
        {
            _snmpChannelFactory = snmpChannelFactory;
        }

        /// <summary>
        /// The order of steps matters: the manufacturer number is computed from the sysObjectID,
        /// and the model name OID is chosen from that number, so each step needs the result of the
        /// one before.
        /// </summary>
        public ModelDescriptor Resolve(SnmpCredentials printerCredentials)
        {
            Log.Debug( $"Resolving {printerCredentials.IpAddress}");
            ObjectIdentifier sysObjectId;
            string sysDescription;
            int? manufacturerId;
            string modelName;
            // The channel is disposed before the printer key is resolved; ResolvePrinterKey does
            // not use it and talks to the device on its own.
            using (var snmpChannel = _snmpChannelFactory.Create(printerCredentials))
            {
                sysObjectId = ResolveSysObjectId(snmpChannel, printerCredentials.IpAddress);
                Log.Debug( $"Resolving finished {printerCredentials.IpAddress}. SysObjectId: {sysObjectId}");

                sysDescription = ResolveSysDescription(snmpChannel, printerCredentials.IpAddress);
                Log.Debug( $"Resolving finished {printerCredentials.IpAddress}. SysDescription: {sysDescription}");

                manufacturerId = ResolveManufacturerId(sysObjectId, printerCredentials.IpAddress);
                Log.Debug( $"Resolving finished {printerCredentials.IpAddress}. ManufacturerId: {manufacturerId}");

                modelName = ResolveModelName(snmpChannel, manufacturerId, printerCredentials.IpAddress);
                Log.Debug( $"Resolving finished {printerCredentials.IpAddress}. ModelName: {modelName}");

                // Alternative manufacturer resolution
                if ((sysObjectId == null || manufacturerId == null) && (modelName ?? "").StartsWith("HP "))
                {
                    // Reached when the sysObjectID or the manufacturer number is missing but the
                    // model name has the prefix tested above; a fixed enterprise OID is
                    // substituted and the manufacturer number is recomputed from it, so both
                    // change together.
                    sysObjectId = new ObjectIdentifier("1.3.6.1.4.1.11");
                    manufacturerId = ResolveManufacturerId(sysObjectId, printerCredentials.IpAddress);
                }
            }

            // Runs after the branch above, so the fallback key uses the substituted sysObjectID
            // when one was set.
            var printerKey = ResolvePrinterKey(printerCredentials, sysObjectId, sysDescription);
            Log.Debug($"Resolving finished {printerCredentials.IpAddress}. Printer key {printerKey} extracted.");

            return new ModelDescriptor(manufacturerId, printerKey, sysObjectId, sysDescription, modelName);
        }

        /// <summary>
        /// Returns null when the device gives no value or a value that is not an OID; otherwise
        /// returns the reported OID, possibly replaced by one of the two substitutions below, the
        /// second of which needs an extra Get on the same channel.
        /// </summary>
        private ObjectIdentifier ResolveSysObjectId(ISnmpChannel snmpChannel, IPAddress ipAddress)
        {
            return snmpChannel.Get(OidStore.SysObjectIdOid).MatchWith(x =>
            {
                Log.Debug( $"ResolveSysObjectId for {ipAddress} get SysObjectIdOid {OidStore.SysObjectIdOid} ; got {x}");
                var sysObjectId = x.Data as ObjectIdentifier;
                if(sysObjectId == null)
                {
                    Log.Debug( $"ResolveSysObjectId for {ipAddress} got NULL invalid");
                    return null;
                }

                // Xerox ColorQube reports a truncated OID
                if (sysObjectId == _xeroxColorQubeOid)
                {
                    // This replacement happens before the prefix check below, so the substituted
                    // OID is also tested against _netSnmpRootOid, which it does not fall under.
                    sysObjectId = new ObjectIdentifier("1.3.6.1.4.1.253");
                    Log.Debug( $"ResolveSysObjectId for {ipAddress} got _xeroxColorQubeOid so using {sysObjectId} as sysObjectId");
                }

                // To deal with printfleet agent, first thing to check is whether we are under 1.3.6.1.4.1.8072 top of net-snpm MIB-2 resides
                if (sysObjectId.ToString().StartsWith(_netSnmpRootOid + "."))
                {
                    // Then test whether we have any of the R2000, R1500 data, that will be present only on Riso printers (SNMP Agent was ported by printfleet to net-snmp)
                    if (snmpChannel.Get(_risoPrinterOid).MatchWith(y => y,() => null) != null)
                        sysObjectId = new ObjectIdentifier("1.3.6.1.4.1.24807");
                
                    // if not it will really be either an actual identification set by their agent or brother which for example do not populate sysObjectID, in which case the sysObjectID is our last resort id. 
                }

                // An OID under _netSnmpRootOid with no answer to the probe is returned unchanged.
                return sysObjectId;

            } ,() =>
            {
                Log.Debug( $"ResolveSysObjectId for {ipAddress} got NULL");
                return null;
            });
        }

        /// <summary>
        /// Expects the value to be an OctetString and casts it directly; a missing value yields
        /// null.
        /// </summary>
        private static string ResolveSysDescription(ISnmpChannel snmpChannel, IPAddress ipAddress)
        {
            return snmpChannel.Get(OidStore.SysDescriptionOid).MatchWith(x =>
                {
                    Log.Debug( $"ResolveSysObjectId for {ipAddress} get SysDescriptionOid {OidStore.SysDescriptionOid} ; got {x}");
                    return ((OctetString) x.Data).ToNormalizedString();
                },
                () =>
                {
                    Log.Debug( $"ResolveModelName for {ipAddress} get SysDescriptionOid {OidStore.SysDescriptionOid} ; got NULL");
                    return null;
                });
        }

        /// <summary>
        /// Example: 1.3.6.1.4.1.9999.1 has first six arcs 1.3.6.1.4.1, matching
        /// _privateEnterprisesOid, and length 8, so the result is 9999. An OID outside that arc, or
        /// one ending at it such as 1.3.6.1.4.1, yields null.
        /// </summary>
        private int? ResolveManufacturerId(ObjectIdentifier sysObjectId, IPAddress ip)
        {
            if (sysObjectId == null)
                return null;

            var numericalId = sysObjectId.ToNumerical();
            Log.Debug( $"ResolveManufacturerId for {ip} got {string.Join(",", numericalId)} ToNumerical()");

            ObjectIdentifier privateEnterpriseOid;
            try
            {
                // Take(6) copies fewer arcs when the OID is shorter; if the constructor rejects
                // the arcs with ArgumentException, the error is logged and the result is null.
                privateEnterpriseOid = new ObjectIdentifier(numericalId.Take(6).ToArray());
            }
            catch (ArgumentException e)
            {
                Log.Error($"Failed to init ObjectIdentifier for {ip} sysObjectId:{sysObjectId} numeric:{string.Join(",", numericalId)}", e);
                return null;
            }

            if (numericalId.Length >= 7 && _privateEnterprisesOid.Equals(privateEnterpriseOid))
                return (int) numericalId[6];
            
            return null;
        }

        /// <summary>
        /// Tries the manufacturer-specific model OID from OidStore first, passing manufacturerId
        /// even when it is null. If that OID has no value, it falls back to the printer name OID
        /// and keeps the text before the first ';'. Example: "Model X;serial" yields "Model X", and
        /// a blank first part yields null.
        /// </summary>
        private static string ResolveModelName(ISnmpChannel snmpChannel, int? manufacturerId, IPAddress ipAddress)
        {
            var modelNameOid = OidStore.GetModelNameOid(manufacturerId);
            
            return snmpChannel.Get(modelNameOid).MatchWith(x =>
                {
                    Log.Debug( $"ResolveModelName for {ipAddress} get modelNameOid {modelNameOid} ; got {x}");
                    return ((OctetString) x.Data).ToNormalizedString();
                },
                () => snmpChannel.Get(OidStore.PrinterNameOid).MatchWith(x =>
                    {
                        Log.Debug( $"ResolveModelName for {ipAddress} get PrinterNameOid {modelNameOid} ; got {x}");
                        var printerNameParts = ((OctetString) x.Data).ToNormalizedString().Split(';');
                        return (printerNameParts.Length != 0 && !String.IsNullOrWhiteSpace(printerNameParts[0])) ? printerNameParts[0] : null;
                    }, 
                    () =>
                    {
                        Log.Debug( $"ResolveModelName for {ipAddress} get PrinterNameOid {modelNameOid} ; got NULL");
                        return null;
                    })
            );
        }

        /// <summary>
        /// Tuple.ToString prints "(, )" when both items are null or print as empty, so that text
        /// marks a walk that failed or found neither value; the key is then built from the
        /// sysObjectID and description. If only one item is missing, the tuple text is kept with an
        /// empty slot.
        /// </summary>
        private string ResolvePrinterKey(SnmpCredentials printerCredentials, ObjectIdentifier sysObjectId, string sysDescription)
        {
            var key = GetDeviceIdAndDesc(printerCredentials).ToString();

            if (key == "(, )")
                key =  $"({sysObjectId.ToStringWithoutLeadingDot()},{sysDescription})";

            return key;
        }

        /// <summary>
        /// Walks the table under 1.3.6.1.2.1.25.3.2 and picks one row's id and description, using a
        /// v3 bulk walk with the credentials' user, context and privacy, or a plain walk with the
        /// community string otherwise. At most two attempts are made: a timeout of either kind
        /// moves on to the next attempt, success breaks out, and any other exception returns two
        /// nulls at once.
        /// </summary>
        private Tuple<ObjectIdentifier, string> GetDeviceIdAndDesc(SnmpCredentials printerCredentials, int timeoutInMilliseconds = 15000)
        {
            var peer = new IPEndPoint(printerCredentials.IpAddress, 161);
            var oid = new ObjectIdentifier("1.3.6.1.2.1.25.3.2");
            // The list is not cleared between the two attempts.
            var variables = new System.Collections.Generic.List<Variable>();

            for (var i = 0; i < 2; i++)
            { 
                try
                {
                    if(printerCredentials.SnmpVersion == VersionCode.V3)
                    {
                        Messenger.BulkWalk(printerCredentials.SnmpVersion, peer, new OctetString(printerCredentials.Username.ToString()), new OctetString(printerCredentials.ContextName), oid, variables, timeoutInMilliseconds, 4, WalkMode.WithinSubtree, printerCredentials.Privacy, printerCredentials.LastResponseMessage);
                    }
                    else
                    {
                        Messenger.Walk(printerCredentials.SnmpVersion, peer, new OctetString(printerCredentials.Community), oid, variables, timeoutInMilliseconds, WalkMode.WithinSubtree);
                    }
                }
                catch (System.TimeoutException e)
                {
                    Log.Error($"ResolvePrinterKey timeout number {i} of 2 {printerCredentials.IpAddress} GetDeviceIdAndDesc", e);
                    continue;
                }
                catch(Lextm.SharpSnmpLib.Messaging.TimeoutException e)
                {
                    Log.Error($"ResolvePrinterKey timeout number {i} of 2 {printerCredentials.IpAddress} GetDeviceIdAndDesc", e);
                    continue;
                }
                catch (Exception e)
                {
                    Log.Error( $"ResolvePrinterKey {printerCredentials.IpAddress} GetDeviceIdAndDesc", e);
                    return Tuple.Create((ObjectIdentifier)null, (string)null);
                }
                break;
            }

            
            // The [10] tests read the arc after the table OID and its entry arc, which is the
            // column number: 2 for rows whose value OID must end in 5, 4 for ids, 3 for
            // descriptions; the last arc is the row index. The index stays uint.MaxValue when no
            // row qualifies or nothing was walked: First throws, the error is logged, and the
            // lookups below match no index and use their fallbacks.
            var mainHrDeviceIndex = uint.MaxValue;
            try
            {
                // 1.3.6.1.2.1.25.3.2
                // .10.2.1.5 .POS-N-INTEGER == 6
                mainHrDeviceIndex = variables.First(variable => 
                    variable.Id.ToNumerical()[10] == 2 && 
                    variable.Data.TypeCode == SnmpType.ObjectIdentifier &&
                    ((ObjectIdentifier) variable.Data).ToNumerical().Last() == 5
                ).Id.ToNumerical().Last();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            
            // 1.3.6.1.2.1.25.3.2
            // .10 .4 .POS-N-STRING
            var deviceIds = variables.Where(variable => variable.Id.ToNumerical()[10] == 4).ToArray();
            // Preference order is the row whose index equals mainHrDeviceIndex, then index 1, then
            // the first id row. Example: id rows at indexes 1 and 3 with mainHrDeviceIndex 3 give
            // row 3; with uint.MaxValue they give row 1.
            var deviceId = deviceIds.FirstOrDefault(variable => variable.Id.ToNumerical().Last() == mainHrDeviceIndex)
                           ?? deviceIds.FirstOrDefault(variable => variable.Id.ToNumerical().Last() == 1)
                           ?? deviceIds.FirstOrDefault();
            
            // 1.3.6.1.2.1.25.3.2
            // .10 .3 .POS-N-STRING
            var deviceDescriptions = variables.Where(variable => variable.Id.ToNumerical()[10] == 3).ToArray();
            // Same preference order as for the id, written with an explicit null check.
            var deviceDesc = deviceDescriptions.FirstOrDefault(variable => variable.Id.ToNumerical().Last() == mainHrDeviceIndex);
            // If there was no record associated with the correct hrdevice index, see if the index 1 exists (always exists)
            if (deviceDesc == null)
                deviceDesc = deviceDescriptions.FirstOrDefault(variable => variable.Id.ToNumerical().Last() == 1)
                             ?? deviceDescriptions.FirstOrDefault();         
            
            // The id is kept only if its value is an OID, otherwise it is null; the description is
            // the value's text.
            return Tuple.Create(deviceId?.Data as ObjectIdentifier, deviceDesc?.Data?.ToString());
        }
    }
}
