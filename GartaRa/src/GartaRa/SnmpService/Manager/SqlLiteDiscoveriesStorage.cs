/*
 * Persists printers found by SNMP discovery in an SQLite table and reads them back, optionally
 * paired with each printer's most recent poll record. Every public method locks the shared
 * database object before using its connection, so reads, saves and the hide passes run one at a
 * time. Nested calls, such as HidePrintersIfNeeded calling GetAllPrinters and Save, re-enter the
 * same lock on the same thread. Saving goes through SaveDiscoveredPrinter, which inserts when the
 * printer has no Id and updates otherwise. Read turns a result row back into a DiscoveredPrinter,
 * and the hide methods load every printer, decide visibility with a predicate and save each one
 * back.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using GartaRa.Data;
using GartaRa.Data.CollectedData;
using log4net;
using Microsoft.Data.Sqlite;

namespace GartaRa.SnmpService.Manager
{
    public class SqlLiteDiscoveriesStorage : IDiscoveriesStorage
    {
        /// <summary>
        /// The database object also serves as the lock target for every operation here, so any
        /// other code that locks the same instance runs one at a time with these queries.
        /// </summary>
        private readonly IDatabase _database;
        /// <summary>
        /// Logger named after this class; only SaveDiscoveredPrinter writes to it, tracing the
        /// steps of each save.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public SqlLiteDiscoveriesStorage(IDatabase database)
        {
            _database = database;
        }

        /// <summary>
        /// Looks up one printer by address and returns null when no row matches. Matching compares
        /// raw address bytes, so an IPv4 address (4 bytes) does not match the same host stored as
        /// an IPv4-mapped IPv6 address (16 bytes).
        /// </summary>
        public DiscoveredPrinter GetPrinter(IPAddress ip)
        {
            lock (_database)
            using (var command = _database.Connection.CreateCommand())
            {
                command.CommandText = @"SELECT ID, ipAddress, hidden, macAddress, community, discoveryId, discoveryTime, sysObjectId, description, printerKey, snmpVersion, contextName, snmp3Auth, snmp3Priv
                                    FROM DiscoveredPrinter 
                                    WHERE ipAddress = @ipAddress";
                var isIpv6 = ip.AddressFamily == AddressFamily.InterNetworkV6;
                // The address is bound as a blob of 4 or 16 bytes, the same encoding
                // SaveDiscoveredPrinter writes, which is what lets the equality in the WHERE
                // clause match.
                var ipParam = new SqliteParameter("@ipAddress", SqliteType.Blob, isIpv6 ? 16 : 4) { Value = ip.GetAddressBytes() };

                command.Parameters.Add(ipParam);

                using (var reader = command.ExecuteReader())
                {
                    // Only the first row is read; if several rows share the address, which one
                    // comes back depends on SQLite's row order.
                    if (reader.Read())
                    {
                        return Read(reader);
                    }
                }
            }

            // Reached when the reader returned no row; the reader and command are already disposed
            // here.
            return null;
        }

        /// <summary>
        /// Ignores a null printer; otherwise saves it without touching its DiscoveryId.
        /// </summary>
        public void Save(DiscoveredPrinter printer)
        {
            lock (_database)
            {
                if (printer != null)
                {
                    // This takes the same lock again; Monitor locks are re-entrant, so the nested
                    // lock on this thread does not block.
                    Save(printer, null);
                }
            }
        }

        /// <summary>
        /// Stamps the printer with the discovery's Id when one is given, then inserts or updates
        /// it. Unlike the one-argument overload, it has no null check on printer.
        /// </summary>
        public void Save(DiscoveredPrinter printer, IDiscovery discovery)
        {
            lock (_database)
            {
                if (discovery != null)
                {
                    // The printer object is changed in place, so the caller sees the new
                    // DiscoveryId after the call.
                    printer.DiscoveryId = discovery.Id;
                }
                SaveDiscoveredPrinter(printer);
            }
        }

        public int GetAllDiscoveredPrintersCount()
        {
            lock (_database)
            using (var command = _database.Connection.CreateCommand())
            {
                // count(ID) always yields exactly one row, counting rows whose ID is not null, so
                // LIMIT 1 does not change the result.
                command.CommandText = @"SELECT count(ID) FROM DiscoveredPrinter LIMIT 1";

                // SQLite returns the count as a 64-bit integer; Convert.ToInt32 narrows it and
                // throws above int.MaxValue.
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Returns one page of printers, each paired with its latest poll record, or with null when
        /// it has never been polled. Example: skip 20 and take 10 give the 21st to 30th printers in
        /// address order.
        /// </summary>
        public List<DiscoveredPrinterWithPoll> GetDiscoveriesWithPollData(int skip, int take)
        {
            lock (_database)
            using (var command = _database.Connection.CreateCommand())
            {
                command.CommandText = @"SELECT 
                                     a.ID, 
                                     a.ipAddress, 
                                     a.hidden, 
                                     a.macAddress, 
                                     a.community,
                                     a.discoveryId, 
                                     a.discoveryTime, 
                                     a.sysObjectId, 
                                     a.description, 
                                     a.printerKey,
                                     a.snmpVersion,
                                     a.contextName,
                                     a.snmp3Auth,
                                     a.snmp3Priv,
                                     b.ID as 'b.ID',
                                     b.pollID,
                                     b.discoveredPrinterID,
                                     b.ipAddress AS pollIpAddress,
                                     b.community AS pollCommunity,
                                     b.sysObjectId AS pollSysObjectId,
                                     b.printerKey AS pollPrinterKey,
                                     b.printerName,
                                     b.printerManufacturer,
                                     b.printerTechnology,
                                     b.isColor,
                                     b.model,
                                     b.serialNumber,
                                     b.macAddress AS pollMacAddress,
                                     b.macAddresses AS pollMacAddresses,
                                     b.location,
                                     b.printTotal,
                                     b.printColor,
                                     b.printBw,
                                     b.copyTotal,
                                     b.copyColor,
                                     b.copyBw,
                                     b.faxTotal,
                                     b.faxColor,
                                     b.faxBw,
                                     b.scanTotal,
                                     b.scanColor,
                                     b.scanBw,
                                     b.tonerLevelBlack,
                                     b.tonerLevelCyan,
                                     b.tonerLevelMagenta,
                                     b.tonerLevelYellow,
                                     b.lifeCountA4,
                                     b.lifeCountA3,
                                     b.duplexTotal,
                                     b.duplexBw,
                                     b.duplexColor,
                                     b.a3PrintTotal,
                                     b.a3PrintBw,
                                     b.a3PrintColor,
                                     b.a3CopyTotal,
                                     b.a3CopyBw,
                                     b.a3CopyColor,
                                     b.a5Total,
                                     b.a5Bw,
                                     b.a5Color,
                                     b.tonerMaxCapacityBlack,
                                     b.tonerMaxCapacityCyan,
                                     b.tonerMaxCapacityMagenta,
                                     b.tonerMaxCapacityYellow,
                                     b.tonerRemainingPagesBlack,
                                     b.tonerRemainingPagesCyan,
                                     b.tonerRemainingPagesMagenta,
                                     b.tonerRemainingPagesYellow,
                                     b.MeterTime,
                                     b.PageCount,
                                     b.PowerOnCount,
                                     b.DeviceStatus,
                                     b.PrinterStatus,
                                     b.SysUpTime,
                                     b.A3FaxBw,
                                     b.A3FaxColor,
                                     b.A3FaxMonoOr2Color,
                                     b.A3ScanBw,
                                     b.A3ScanColor,
                                     b.A3ScanMonoOr2Color,
                                     b.A3CopyMonoOr2Color,
                                     b.A3PrintMonoOr2Color,
                                     b.ScanFaxBw,
                                     b.ScanFaxColor,
                                     b.ScanFaxMonoOr2Color,
                                     b.PrintMonoOr2Color,
                                     b.CopyMonoOr2Color,
                                     b.FaxMonoOr2Color,
                                     b.ScanMonoOr2Color,
                                     b.Custom1Bw,
                                     b.Custom12Color,
                                     b.Custom1Color,
                                     b.Custom1Total,
                                     b.Custom2Bw,
                                     b.Custom22Color,
                                     b.Custom2Color,
                                     b.Custom2Total
                    FROM DiscoveredPrinter a
                    LEFT OUTER JOIN PolledPrinter b ON b.discoveredPrinterID = a.ID 
                    AND b.pollID = (select MAX(z.pollID) FROM PolledPrinter z  WHERE z.discoveredPrinterID=b.discoveredPrinterID)
                    ORDER BY a.ipAddress ASC
                    LIMIT " + take + " OFFSET " + skip;

                var result = new List<DiscoveredPrinterWithPoll>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Both readers work on the same current row: Read takes the printer
                        // columns and ReadPolledPrinter the poll columns.
                        result.Add(new DiscoveredPrinterWithPoll(Read(reader), ReadPolledPrinter(reader)));
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Returns every printer, hidden ones included, in address-byte order; an empty table gives
        /// an empty list.
        /// </summary>
        public List<DiscoveredPrinter> GetAllPrinters()
        {
            lock (_database)
            using (var command = _database.Connection.CreateCommand())
            {
                command.CommandText = @"SELECT ID, ipAddress, hidden, macAddress, community, discoveryId, discoveryTime, sysObjectId, description, printerKey, snmpVersion, contextName, snmp3Auth, snmp3Priv
                                    FROM DiscoveredPrinter 
                                    ORDER BY ipAddress ASC";

                var result = new List<DiscoveredPrinter>();

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add(Read(reader));
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Same as GetAllPrinters, but filtered to rows whose hidden flag is 0, the value
        /// SaveDiscoveredPrinter writes for a visible printer.
        /// </summary>
        public List<DiscoveredPrinter> GetVisibleDiscoveries()
        {
            lock (_database)
            using (var command = _database.Connection.CreateCommand())
            {
                command.CommandText = @"SELECT ID, ipAddress, hidden, macAddress, community, discoveryId, discoveryTime, sysObjectId, description, printerKey, snmpVersion, contextName, snmp3Auth, snmp3Priv
                                    FROM DiscoveredPrinter 
                                    WHERE hidden = 0
                                    ORDER BY ipAddress ASC";

                var result = new List<DiscoveredPrinter>();

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add(Read(reader));
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Inserts or updates one row inside its own transaction. It takes no lock itself and
        /// relies on its caller, the two-argument Save, holding the database lock. If any step
        /// throws, the transaction is disposed without Commit and the change is rolled back.
        /// </summary>
        private void SaveDiscoveredPrinter(DiscoveredPrinter printer)
        {
            Log.Info($"Saving discovery of {printer.Id} [{printer.IpAddress}], poll is {printer.DiscoveryId}");

            using (var trans = _database.Connection.BeginTransaction())
            {
                Log.Debug($"Discovery Save Begin Transaction");
                using (var command = _database.Connection.CreateCommand())
                {
                    // The command must carry the open transaction for its statement to run inside
                    // it.
                    command.Transaction = trans;

                    // The address is stored as its raw bytes, 4 for IPv4 and 16 for IPv6, and
                    // GetPrinter binds its lookups the same way.
                    var isIpv6 = printer.IpAddress.AddressFamily == AddressFamily.InterNetworkV6;
                    var ipParam = new SqliteParameter("@ipAddress", SqliteType.Blob, isIpv6 ? 16 : 4) { Value = printer.IpAddress.GetAddressBytes() };
                    // MacAddressData is bound as a blob with a declared size of 6 bytes.
                    var macParam = new SqliteParameter("@macAddress", SqliteType.Blob, 6) { Value = printer.MacAddressData };
                    // INSERT
                    
                    if (printer.Id == null)
                    {
                        // A null Id marks a printer that was never stored. The INSERT and SELECT
                        // last_insert_rowid() share one command text, so ExecuteScalar below
                        // returns the new row's ID from the same connection.
                        command.CommandText = @"INSERT INTO DiscoveredPrinter (ipAddress, hidden, macAddress, community, discoveryId, sysObjectId, discoveryTime, description, printerKey, snmpVersion, contextName, snmp3Auth, snmp3Priv) 
                                                VALUES(@ipAddress, @hidden, @macAddress, @community, @discoveryID, @sysObjectId, @discoveryTime, @description, @printerKey, @snmpVersion, @contextName, @snmp3Auth, @snmp3Priv);
                                            SELECT last_insert_rowid() AS Id;";
                    }
                    // UPDATE
                    else
                    {
                        // If no row has this ID, the UPDATE changes nothing and raises no error.
                        command.CommandText = @"UPDATE DiscoveredPrinter SET ipAddress = @ipAddress, hidden = @hidden, macAddress = @macAddress, community = @community, discoveryTime = @discoveryTime,
                                                discoveryId = @discoveryID, sysObjectId = @sysObjectId, description = @description, printerKey = @printerKey, snmpVersion = @snmpVersion,
                             contextName = @contextName, snmp3Auth = @snmp3Auth, snmp3Priv = @snmp3Priv
                                            WHERE ID = @ID";
                        // Only the UPDATE text uses @ID, so this parameter is added in this branch
                        // alone.
                        command.Parameters.Add("@ID", SqliteType.Integer).Value = printer.Id;
                    }

                    command.Parameters.Add(ipParam);
                    command.Parameters.Add(macParam);
                    // DiscoveryTime is bound as text, and Read reads the discoveryTime column back
                    // as a DateTime.
                    command.Parameters.Add("@discoveryTime", SqliteType.Text).Value = printer.DiscoveryTime;
                    command.Parameters.Add("@discoveryID", SqliteType.Integer).Value = printer.DiscoveryId;
                    // hidden is stored as 1 or 0; GetVisibleDiscoveries filters on 0, and Read
                    // treats any value above 0 as hidden.
                    command.Parameters.Add("@hidden", SqliteType.Integer).Value = printer.IsHidden ? 1 : 0;
                    command.Parameters.Add("@sysObjectId", SqliteType.Text, 255).Value = printer.SysObjectId;
                    command.Parameters.Add("@description", SqliteType.Text, 255).Value = printer.Description;
                    command.Parameters.Add("@printerKey", SqliteType.Text, 255).Value = printer.PrinterKey;
                    command.Parameters.Add("@community", SqliteType.Text, 150).Value = printer.Community;
                    command.Parameters.Add("@snmpVersion", SqliteType.Integer).Value = printer.SnmpVersion;
                    // A null ContextName is stored as SQL NULL through DBNull.Value.
                    command.Parameters.Add("@contextName", SqliteType.Text, 255).Value = (object)printer.ContextName ?? DBNull.Value;

                    // The nullable enum values are stored as their integer value or as SQL NULL,
                    // and Read casts them back to the enum types.
                    command.Parameters.Add("@snmp3Auth", SqliteType.Integer).Value = printer.Snmp3Auth == null ? DBNull.Value : (int)printer.Snmp3Auth;
                    command.Parameters.Add("@snmp3Priv", SqliteType.Integer).Value = printer.Snmp3Priv == null ? DBNull.Value : (int)printer.Snmp3Priv;

                    if (printer.Id == null)
                    {
                        Log.Debug($"Discovery Save : printer.Id == null");
                        // The SQLite rowid comes back as a long. Writing it onto the printer makes
                        // a later Save of the same object take the UPDATE branch instead of
                        // inserting a second row.
                        printer.Id = (long)command.ExecuteScalar();
                    }
                    else
                    {
                        Log.Debug($"Discovery Save : cmd.ExecuteNonQuery()");
                        command.ExecuteNonQuery();
                    }
                }
                Log.Debug($"Discovery Save : pre commit");
                // Nothing written above is durable until this commit; an exception before it
                // leaves the table unchanged.
                trans.Commit();
                Log.Debug($"Discovery Save : post commit");
            }
        }

        /// <summary>
        /// Maps the printer columns of the current row to a DiscoveredPrinter by column name. This
        /// lets it serve both the plain printer queries and the joined query in
        /// GetDiscoveriesWithPollData.
        /// </summary>
        private DiscoveredPrinter Read(SqliteDataReader reader)
        {
            var id = reader.Get<long>("ID");
            // The blob length decides the family: 4 bytes give an IPv4 address and 16 bytes an
            // IPv6 one. Any other length makes the IPAddress constructor throw.
            var ipAddress = new IPAddress(reader.Get<byte[]>("ipAddress"));
            var community = reader.Get<string>("community");
            var printer = new DiscoveredPrinter(id, ipAddress, community)
            {
                MacAddressData = reader.Get<byte[]>("macAddress"),
                IsHidden = reader.Get<byte>("hidden") > 0,
                DiscoveryTime = reader.Get<DateTime>("discoveryTime"),
                DiscoveryId = reader.Get<long?>("discoveryId"),
                SysObjectId = reader.Get<string>("sysObjectId"),
                Description = reader.Get<string>("description"),
                PrinterKey = reader.Get<string>("printerKey"),
                SnmpVersion = reader.Get<int>("snmpVersion"),
                ContextName = reader.Get<string>("contextName"),
            };
            var snmp3Auth = reader.Get<int?>("snmp3Auth");
            // The stored integer is cast back to the enum, and NULL stays null, so a printer saved
            // without SNMPv3 settings reads back with both fields null.
            printer.Snmp3Auth = snmp3Auth == null ? null : (Snmp3AuthProtocol?)snmp3Auth.GetValueOrDefault();
            var snmp3Priv = reader.Get<int?>("snmp3Priv");
            printer.Snmp3Priv = snmp3Priv == null ? null : (Snmp3PrivProtocol?)snmp3Priv.GetValueOrDefault();

            return printer;
        }

        /// <summary>
        /// Builds the poll record from the poll columns of the joined row. It returns null when the
        /// outer join found no poll, which shows as a NULL pollID. Only some of the selected poll
        /// columns are mapped.
        /// </summary>
        private PrinterPollResult ReadPolledPrinter(SqliteDataReader rdr)
        {

            if (!rdr.IsDBNull(rdr.GetOrdinal("pollID")))
            {
                var ipAddress = new IPAddress(rdr.Get<byte[]>("pollIpAddress"));
                var community = rdr.Get<string>("pollCommunity");
                var pollId = rdr.Get<long>("pollID");
                // "ID" here is the printer's ID from the DiscoveredPrinter side; the poll row's
                // own ID is read through the 'b.ID' alias.
                var printerId = rdr.Get<long>("ID");
                // pollMacAddresses is split on single spaces, so "A B" gives two entries and two
                // spaces in a row give an empty entry.
                return new PrinterPollResult(pollId, printerId, ipAddress, community)
                {
                    Id = rdr.Get<long>("b.ID"),
                    SysObjectId = rdr.Get<string>("pollSysObjectId"),
                    PrinterKey = rdr.Get<string>("pollPrinterKey"),
                    SerialNumber = rdr.Get<string>("serialNumber"),
                    MacAddress = new PhysicalAddress(rdr.Get<byte[]>("pollMacAddress")),
                    MacAddresses = rdr.Get<string>("pollMacAddresses").Split(' '),
                    Name = rdr.Get<string>("printerName"),
                    Manufacturer = rdr.Get<string>("printerManufacturer"),
                    Model = rdr.Get<string>("model"),
                    PrintColor = rdr.Get<long?>("printColor"),
                    PrintBw = rdr.Get<long?>("printBw"),
                    CopyColor = rdr.Get<long?>("copyColor"),
                    CopyBw = rdr.Get<long?>("copyBw"),
                };
            }

            return null;
        }

        /// <summary>
        /// Returns the printer with the given ID, or null when no row has it.
        /// </summary>
        public DiscoveredPrinter GetPrinterById(long printerId)
        {
            lock (_database)
            using (var command = _database.Connection.CreateCommand())
            {
                command.CommandText = @"SELECT ID, ipAddress, hidden, macAddress, community, discoveryId, discoveryTime, sysObjectId, description, printerKey, snmpVersion, contextName, snmp3Auth, snmp3Priv
                                    FROM DiscoveredPrinter 
                                    WHERE ID = @id";
                command.Parameters.Add("@id", SqliteType.Integer).Value = printerId;

                using (var reader = command.ExecuteReader())
                {
                    return reader.Read() ? Read(reader) : null;
                }
            }
        }

        /// <summary>
        /// Loads every printer and applies the condition to each. With shouldAlwaysUpdate false,
        /// the flag is only ever set to true, so hidden printers stay hidden. With true, it is set
        /// to the condition's result, which can also unhide a printer. Every printer is saved
        /// whether or not it changed, each in its own transaction.
        /// </summary>
        public void HidePrintersIfNeeded(Func<DiscoveredPrinter, bool> shouldBeHiddenCondition, bool shouldAlwaysUpdate)
        {
            lock (_database)
            {
                var printers = GetAllPrinters();

                foreach (var printer in printers)
                {
                    var shouldBeHidden = shouldBeHiddenCondition(printer);

                    // Example: a hidden printer for which the condition returns false keeps
                    // IsHidden true when shouldAlwaysUpdate is false, but becomes visible when it
                    // is true.
                    if (shouldBeHidden || shouldAlwaysUpdate)
                    {
                        printer.IsHidden = shouldBeHidden;
                    }

                    // Save re-enters the lock already held here, which does not block on the same
                    // thread.
                    Save(printer);
                }
            }
        }
        
        /// <summary>
        /// Hides printers last discovered more than 30 days before local now. For example, a
        /// printer found 31 days ago becomes hidden; one found 29 days ago keeps its visibility,
        /// so hiding done by HideOutOfRangePrinters stays.
        /// </summary>
        public void HideOldDiscoveries()
        {
            // The threshold uses local time and is compared directly with each stored
            // DiscoveryTime.
            var threshold = DateTime.Now.Add(TimeSpan.FromDays(-30));
            HidePrintersIfNeeded(printer => printer.DiscoveryTime < threshold, false);
        }

        /// <summary>
        /// Passes true for shouldAlwaysUpdate, so every printer whose address the pool does not
        /// contain is hidden. A printer whose address it contains is made visible again, even one
        /// HideOldDiscoveries had hidden.
        /// </summary>
        public void HideOutOfRangePrinters(DiscoveryIpPool addresses)
        {
            // HidePrintersIfNeeded takes this same lock again, and re-entering it on this thread
            // does not block.
            lock (_database)
            {
                HidePrintersIfNeeded(printer => !addresses.Contain(printer.IpAddress), true);
            }
        }
    }
}
