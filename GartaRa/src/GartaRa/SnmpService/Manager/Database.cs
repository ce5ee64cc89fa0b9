/*
 * Keeps one SQLite connection to poll.db in a given data directory, and rebuilds the whole schema
 * when the file was missing or its Versions table lacks the expected schema version. Open is the
 * entry point. GetConnectionString records whether the file existed, then the connection opens
 * with foreign keys enforced, and RecreateDbIfNeeded compares versions. When a rebuild is needed,
 * it reads the previous agent version, drops every table, recreates them and writes a fresh
 * Versions row. Cleanup runs that same rebuild without any check. Every query method uses
 * Connection, so Open must run first, and Close or the finalizer releases it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;
using log4net;

namespace GartaRa.SnmpService.Manager {
      public class Database : IDatabase {
      /// <summary>
      /// Compared as text with the top dbVersion row in Versions, and written on every rebuild and
      /// by StoreAgentVersion. Changing this value makes the next Open drop and recreate every
      /// table, which discards all stored discovery and poll data.
      /// </summary>
      const string DbVersion = "4.0.9";
      /// <summary>
      /// Full path of poll.db inside the data directory given to the constructor.
      /// </summary>
      readonly string _dbFile;

        private SqliteConnection _connection;

        /// <summary>
        /// Null before Open and after Close. The query methods use it without a null check, so they
        /// depend on Open having succeeded first.
        /// </summary>
        public SqliteConnection Connection {
            get {
                return _connection;
            } 
            private set {
                _connection = value;
            } 
        }
        /// <summary>
        /// Starts true, is cleared by GetConnectionString when the file is absent, and is set back
        /// to true once RecreateDbIfNeeded has rebuilt the tables.
        /// </summary>
        private bool _validDbStructure = true;

        private static readonly ILog Log = LogManager.GetLogger (MethodBase.GetCurrentMethod().DeclaringType);

      /// <summary>
      /// Only builds the file path. Nothing touches the disk until Open.
      /// </summary>
      public Database( string dataDir) {
          _dbFile = Path.Combine(dataDir, "poll.db");
      }

      /// <summary>
      /// The existence check must run before the connection opens, because Mode=ReadWriteCreate
      /// makes SQLite create an empty file when none exists. Checked afterwards, the file would
      /// always appear present, and a missing database would never clear _validDbStructure.
      /// </summary>
      protected string GetConnectionString()
        {
            if(!File.Exists(_dbFile))
            {
                Log.Info("DB file not found");
                _validDbStructure = false;
            }
            return "Data Source=" + _dbFile + "; Mode=ReadWriteCreate";
        }



        protected bool IsOpen()
        {
            return _connection != null && _connection.State == System.Data.ConnectionState.Open;
        }


        /// <summary>
        /// Throws if a connection is already open, so a second Open needs a Close in between. The
        /// steps run in a fixed order: build the connection string (existence check), open, enable
        /// foreign keys, then check and rebuild the schema.
        /// </summary>
        public void Open()
        {
            Log.Info("Opening DB");
            if (IsOpen())
            {
                Log.Error("DB already opened");
                throw new Exception("Connection already open!");
            }

            Connection = new SqliteConnection { ConnectionString = GetConnectionString() };
            try
            {
                Connection.Open();

                using (var cmd = new SqliteCommand("PRAGMA foreign_keys = ON;", Connection))
                {
                    cmd.ExecuteNonQuery();
                }

                RecreateDbIfNeeded();
            }
            catch (SqliteException e)
            {
                // Only SqliteException is logged here; the bare throw rethrows it with its
                // original stack. Other exception types pass through without this log entry.
                Log.Fatal("Error opening " + _dbFile, e);
                throw;
            }
            // This check only logs. Open returns normally even if the state is not Open.
            if (Connection.State != System.Data.ConnectionState.Open)
            {
                Log.Fatal(
                    "Error while trying to open local storage database! This usually means the database file content doesn't appear to be a valid SQLite database.");
            }
        }

        /// <summary>
        /// Releases the connection when the object is collected without an explicit Close.
        /// </summary>
        ~Database()
        {
            Close();
        }

        /// <summary>
        /// The null check and reset make repeated calls harmless: a second Close finds null and
        /// does nothing.
        /// </summary>
        public void Close()
        {
            if (Connection != null)
            {
                Connection.Close();
                Connection = null;
            }
        }

        /// <summary>
        /// First looks in sqlite_master, because selecting from a missing Versions table would
        /// throw instead of returning false. After that, only the first row ordered by dbVersion
        /// descending counts, and it must equal DbVersion exactly as a string. An empty table
        /// returns false, which triggers a rebuild. Normally there is one row, since each rebuild
        /// recreates the table and StoreAgentVersion deletes all rows before inserting.
        /// </summary>
        protected bool IsCurrentVersion()
        {

            using (SqliteCommand cmd = new SqliteCommand("SELECT name FROM sqlite_master WHERE type='table' and name = 'Versions'", Connection))
            {
                using (var rdr = cmd.ExecuteReader())
                {
                    if (rdr.Read())
                    {
                        Log.Info("Found version table");
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            using (SqliteCommand cmd = new SqliteCommand("SELECT dbVersion FROM Versions order by dbVersion DESC", Connection))
            {
                using (var rdr = cmd.ExecuteReader())
                {
                    if (rdr.Read())
                    {
                        return rdr["dbVersion"].ToString() == DbVersion;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// A rebuild happens when either condition fails. The flag is false when the file did not
        /// exist before Open, and the version check fails when Versions is missing, empty or holds
        /// another dbVersion.
        /// </summary>
        protected void RecreateDbIfNeeded()
        {
            bool isCurrentVersion = IsCurrentVersion();
            Log.Info($"Db has current version? {isCurrentVersion}");
            
            if(_validDbStructure && isCurrentVersion)
            {
                Log.Info("No need to recreate db");
                return;
            }

            // Read before the drop, because DropCreateDatabase removes the Versions table that
            // holds this value. Reading it afterwards would always fall back to the assembly
            // version.
            Version agentVersion = GetAgentVersion();
            DropCreateDatabase(Connection);
            SaveDbVersion(Connection, agentVersion);
            // Marks the structure valid again for this instance; the next Open re-derives it
            // through GetConnectionString.
            _validDbStructure = true;
        }

        /// <summary>
        /// Returns the highest stored agentVersion (text ordering) parsed as a Version. It falls
        /// back to the executing assembly's version when the table is empty or the value does not
        /// parse. For example, a stored "abc" fails TryParse and yields the assembly version.
        /// </summary>
        private Version GetAgentVersion()
        {
            using (SqliteCommand cmd = new SqliteCommand("SELECT agentVersion FROM Versions order by agentVersion DESC", Connection))
            {
                try
                {
                    using (var rdr = cmd.ExecuteReader())
                    {
                        if (rdr.Read() && Version.TryParse(rdr["agentVersion"].ToString(), out Version version))
                        {
                            return version;
                        }
                        Log.Warn("Cannot retrieve agent version from poll.db. Returning version from assembly");
                        return Assembly.GetExecutingAssembly().GetName().Version;
                    }
                }
                catch (Exception)
                {
                    // Any failure, such as the Versions table not existing in a freshly created
                    // file, also falls back to the assembly version instead of propagating.
                    Log.Warn("No Versions table");
                    return Assembly.GetExecutingAssembly().GetName().Version;
                }
            }
        }
        /// <summary>
        /// Drops every user table found in sqlite_master, then recreates the full schema from one
        /// script.
        /// </summary>
        private static void DropCreateDatabase(SqliteConnection connection)
        {
            using (var cmd = new SqliteCommand("SELECT name FROM sqlite_master WHERE type='table' ORDER BY name", connection))
            {
                Log.Info("Recreating db structure");
                // Names are collected first so the reader is disposed before the same command is
                // reused for the DROP statements. sqlite_sequence is skipped because SQLite
                // maintains it itself for AUTOINCREMENT columns.
                var tables = new List<string>();
                using (var rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        var table = rdr["name"].ToString();
                        if (table != "sqlite_sequence"){
                            tables.Add(table);
                            Log.Info("Found table " + table);
                        }

                    }
                }
                // Foreign keys are turned off so tables can be dropped in alphabetical order,
                // whatever references exist between them. With enforcement on, dropping a
                // referenced table could hit the RESTRICT rule or cascade into other tables.
                cmd.CommandText = "PRAGMA foreign_keys = OFF;";
                cmd.ExecuteNonQuery();
                foreach (var table in tables)
                {
                    // The name is wrapped in double quotes with embedded quotes doubled, so any
                    // table name forms a valid identifier; for example, a"b becomes "a""b".
                    cmd.CommandText = "DROP TABLE \"" + table.Replace("\"", "\"\"") + "\"";
                    cmd.ExecuteNonQuery();
                }
                cmd.CommandText = @"PRAGMA foreign_keys = OFF;

BEGIN;

CREATE TABLE [Discovery] (
    [ID] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [startDate] DATETIME NOT NULL,
    [endDate] DATETIME NULL
);

CREATE TABLE [Poll] (
    [ID] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [startDate] DATETIME NOT NULL,
    [endDate] DATETIME NULL,
    [reportDate] DATETIME NULL
);

CREATE INDEX [Poll.startDate] ON [Poll] ([startDate]);
CREATE INDEX [Poll.endDate] ON [Poll] ([endDate]);

CREATE TABLE [DiscoveredPrinter](
    [ID] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [hidden] INTEGER NOT NULL,
    [ipAddress] BINARY(16) NOT NULL,-- 16 bytes = 128 bits (IPv6)
    [macAddress] BINARY(6) NOT NULL,
    [community] VARCHAR(150) NOT NULL,
    [discoveryId] INTEGER DEFAULT NULL,
    [discoveryTime] DATETIME NOT NULL,
    [sysObjectId] VARCHAR(256) NOT NULL,
    [description] VARCHAR(256) NOT NULL,
    [printerKey] VARCHAR(256) NOT NULL,
    [snmpVersion] INTEGER NOT NULL,
    [contextName] VARCHAR(256) NULL,
    [snmp3Auth] INTEGER NULL,
    [snmp3Priv] INTEGER NULL,
    CONSTRAINT [lastScan]
        FOREIGN KEY([discoveryId])
        REFERENCES [Discovery]([ID])
        ON DELETE RESTRICT
        ON UPDATE CASCADE
);

CREATE INDEX [DiscoveredPrinter.IX_discoveryId] ON [DiscoveredPrinter] ([discoveryId]);

CREATE TABLE [PolledPrinter](
    [ID] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, 
    [pollID] INTEGER NOT NULL,
    [discoveredPrinterID] INTEGER NOT NULL,
	[ipAddress] BINARY(16) NOT NULL,-- 16 bytes = 128 bits (IPv6)
    [community] VARCHAR(150) NOT NULL,  
	[sysObjectId] VARCHAR(256) NOT NULL, 
	[printerKey] VARCHAR(256) NOT NULL,
    [printerName] VARCHAR(128) NOT NULL,
    [printerManufacturer] VARCHAR(64) NULL,
    [printerTechnology] INTEGER NOT NULL,

    [isColor] INTEGER NULL,  
    [model] VARCHAR(256) NULL,
    [serialNumber] VARCHAR(256) NULL,
	[macAddress] BINARY(6) NOT NULL,
    [macAddresses] VARCHAR(2048) NOT NULL,
    [firmware] VARCHAR(256) NULL,
    [location] VARCHAR(256) NULL,
    [printTotal] INTEGER NULL,  
    [bwTotal] INTEGER NULL,  
    [colorTotal] INTEGER NULL,  
    [printColor] INTEGER NULL,  
    [printBwImpressions] INTEGER NULL,
    [printColorLevel1] INTEGER NULL,
    [printColorLevel2] INTEGER NULL,
    [printColorLevel3] INTEGER NULL,
    [printImpressionsTotal] INTEGER NULL,
    [printBw] INTEGER NULL,  
    [copyTotal] INTEGER NULL,  
    [copyColor] INTEGER NULL,  
    [copyBw] INTEGER NULL,  
    [faxTotal] INTEGER NULL,  
    [faxColor] INTEGER NULL,
    [faxColorIncludeInTotals] BOOL DEFAULT 0,
    [faxBw] INTEGER NULL,  
    [faxBwIncludeInTotals] BOOL DEFAULT 0,
    [scanTotal] INTEGER NULL,  
    [scanColor] INTEGER NULL,  
    [scanColorIncludeInTotals] BOOL DEFAULT 0,
    [scanBw] INTEGER NULL,  
    [scanBwIncludeInTotals] BOOL DEFAULT 0,
    [ScanFaxBw] INTEGER NULL,
    [ScanFaxColor] INTEGER NULL,
    [ScanFaxMonoOr2Color] INTEGER NULL,
    [tonerLevelBlack] INTEGER NULL,  
    [tonerLevelCyan] INTEGER NULL,  
    [tonerLevelMagenta] INTEGER NULL,  
    [tonerLevelYellow] INTEGER NULL,  
    [tonerMaxCapacityBlack] INTEGER NULL,  
    [tonerMaxCapacityCyan] INTEGER NULL,  
    [tonerMaxCapacityMagenta] INTEGER NULL,  
    [tonerMaxCapacityYellow] INTEGER NULL,     
    [tonerRemainingPagesBlack] INTEGER NULL,  
    [tonerRemainingPagesCyan] INTEGER NULL,  
    [tonerRemainingPagesMagenta] INTEGER NULL,  
    [tonerRemainingPagesYellow] INTEGER NULL,

	[tonerLevelBlackOid] VARCHAR(256) NULL,  
    [tonerLevelCyanOid] VARCHAR(256) NULL,  
    [tonerLevelMagentaOid] VARCHAR(256) NULL,  
    [tonerLevelYellowOid] VARCHAR(256) NULL,  
    [tonerMaxCapacityBlackOid] VARCHAR(256) NULL,  
    [tonerMaxCapacityCyanOid] VARCHAR(256) NULL,  
    [tonerMaxCapacityMagentaOid] VARCHAR(256) NULL,  
    [tonerMaxCapacityYellowOid] VARCHAR(256) NULL,     
    [tonerRemainingPagesBlackOid] VARCHAR(256) NULL,  
    [tonerRemainingPagesCyanOid] VARCHAR(256) NULL,  
    [tonerRemainingPagesMagentaOid] VARCHAR(256) NULL,  
    [tonerRemainingPagesYellowOid] VARCHAR(256) NULL,

	[lifeCountA4] INTEGER NULL,  
    [lifeCountA3] INTEGER NULL, 
    [duplexTotal] INTEGER NULL,  
    [duplexBw] INTEGER NULL,  
    [duplexColor] INTEGER NULL,  
    [a3PrintTotal] INTEGER NULL,  
    [a3PrintBw] INTEGER NULL,  
    [a3PrintBwIncludeInTotals] BOOL DEFAULT 0,  
    [a3PrintColor] INTEGER NULL,
    [a3PrintColorIncludeInTotals] BOOL DEFAULT 0,  
    [a3CopyTotal] INTEGER NULL,  
    [a3CopyBw] INTEGER NULL,  
    [a3CopyBwIncludeInTotals] BOOL DEFAULT 0,  
    [a3CopyColor] INTEGER NULL,
    [a3CopyColorIncludeInTotals] BOOL DEFAULT 0,  
    [A3FaxBw] INTEGER NULL,
    [A3FaxColor] INTEGER NULL,
    [A3FaxMonoOr2Color] INTEGER NULL,
    [A3ScanBw] INTEGER NULL,
    [A3ScanColor] INTEGER NULL,
    [A3ScanMonoOr2Color] INTEGER NULL,
    [A3CopyMonoOr2Color] INTEGER NULL,
    [A3PrintMonoOr2Color] INTEGER NULL,
    [a5Total] INTEGER NULL,  
    [a5Bw] INTEGER NULL,  
    [a5Color] INTEGER NULL,  
    [MeterTime] DATETIME NULL,
    [PageCount] INTEGER NULL,
    [PowerOnCount] INTEGER NULL,
    [DeviceStatus] INTEGER NULL,
    [PrinterStatus] INTEGER NULL,
    [SysUpTime] INTEGER NULL,
    [PrintMonoOr2Color] INTEGER NULL,
    [CopyMonoOr2Color] INTEGER NULL,
    [FaxMonoOr2Color] INTEGER NULL,
    [ScanMonoOr2Color] INTEGER NULL,
    [Custom1Bw] INTEGER NULL,
    [Custom12Color] INTEGER NULL,
    [Custom1Color] INTEGER NULL,
    [Custom1Total] INTEGER NULL,
    [Custom2Bw] INTEGER NULL,
    [Custom22Color] INTEGER NULL,
    [Custom2Color] INTEGER NULL,
    [Custom2Total] INTEGER NULL,  
    [A3DuplexBw] INTEGER NULL,  
    [A3DuplexColor] INTEGER NULL,  
    [FaxSent] INTEGER NULL,  
    [PrintedAreaM2] INTEGER NULL,  
    [PrintedAreaIn2] INTEGER NULL,  
    [A3SimplexBw] INTEGER NULL,  
    [A3SimplexColor] INTEGER NULL,  
    [A4SimplexBw] INTEGER NULL,  
    [A4SimplexColor] INTEGER NULL,  
    [A4DuplexBw] INTEGER NULL,  
    [A4DuplexColor] INTEGER NULL,
    [EngineLifecount] INTEGER NULL,  
    [EngineBw] INTEGER NULL,  
    [EngineColor] INTEGER NULL,    
    CONSTRAINT [poll]
        FOREIGN KEY([pollID])
        REFERENCES [Poll]([ID])
        ON DELETE CASCADE
        ON UPDATE CASCADE,
    CONSTRAINT [printer]
        FOREIGN KEY([discoveredPrinterID])
        REFERENCES [DiscoveredPrinter]([ID])
);

CREATE INDEX ""PolledPrinter.poll"" ON ""PolledPrinter""(""pollID"");
CREATE INDEX ""PolledPrinter.printer"" ON ""PolledPrinter""(""discoveredPrinterID"");

                CREATE TABLE[PrinterSupply](
               
                   [ID] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
               
                   [polledPrinterID] INTEGER NOT NULL,
    [supplyIndex] INTEGER NOT NULL,
    [markerIndex] INTEGER NOT NULL,
    [colorantIndex] INTEGER NOT NULL,
    [colorantValue] VARCHAR(256) NULL,
    [class] INTEGER NOT NULL,
    [type] INTEGER NOT NULL,
    [description] VARCHAR(256) NULL,
    [units] INTEGER NOT NULL,
    [maxCapacity] INTEGER NOT NULL,
    [level] INTEGER NOT NULL,
    CONSTRAINT[polledPrinter]
        FOREIGN KEY([polledPrinterID])
        REFERENCES[PolledPrinter] ([ID])
        ON DELETE CASCADE
        ON UPDATE CASCADE
);

CREATE TABLE[PrinterAlerts](

   [ID] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,

   [polledPrinterID] INTEGER NOT NULL,
    [alertIndex] INTEGER NOT NULL,
    [alertSeverityLevel]
        INTEGER NULL,
    [alertTrainingLevel] INTEGER NULL,
    [alertGroup] INTEGER NULL,
    [alertGroupIndex] INTEGER NULL,
    [alertLocation] INTEGER NULL,
    [alertCode] INTEGER NULL,
    [alertDescription] VARCHAR(256) NULL,
    [alertTime]
        INTEGER NULL,
    CONSTRAINT[polledPrinter]
        FOREIGN KEY([polledPrinterID])
        REFERENCES[PolledPrinter] ([ID])
        ON DELETE CASCADE
        ON UPDATE CASCADE
);

CREATE TABLE[PrinterInputTray](

   [ID] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,

   [polledPrinterID] INTEGER NOT NULL,
    [status] INTEGER NOT NULL,
    [units] INTEGER NOT NULL,
    [currentCapacity] INTEGER NOT NULL,
    [maxCapacity] INTEGER NOT NULL,
    [mediaName] VARCHAR(256) NOT NULL,
    [description] VARCHAR(256) NULL,
    CONSTRAINT[polledPrinter]
        FOREIGN KEY([polledPrinterID])
        REFERENCES[PolledPrinter] ([ID])
        ON DELETE CASCADE
        ON UPDATE CASCADE
);


CREATE TABLE[PrinterOutputTray](

   [ID] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,

   [polledPrinterID] INTEGER NOT NULL,
    [status] INTEGER NOT NULL,
    [units] INTEGER NOT NULL,
    [remainingCapacity] INTEGER NOT NULL,
    [maxCapacity] INTEGER NOT NULL,
    [description] VARCHAR(256) NULL,
    CONSTRAINT[polledPrinter]
        FOREIGN KEY([polledPrinterID])
        REFERENCES[PolledPrinter] ([ID])
        ON DELETE CASCADE
        ON UPDATE CASCADE
);


CREATE TABLE[PrinterCover](

   [ID] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,

   [polledPrinterID] INTEGER NOT NULL,
    [status] INTEGER NOT NULL,
    [description] VARCHAR(256) NULL,
    CONSTRAINT[polledPrinter]
        FOREIGN KEY([polledPrinterID])
        REFERENCES[PolledPrinter] ([ID])
        ON DELETE CASCADE
        ON UPDATE CASCADE
);


CREATE TABLE[PollingLog](

   [ID] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,

   [polledPrinterID] INTEGER NOT NULL,
    [status] INTEGER NOT NULL,
    [type] VARCHAR(256) NOT NULL,
    [name] VARCHAR(256) NULL,
    [oid] VARCHAR(256) NULL,
    [details] VARCHAR(256) NULL,
    CONSTRAINT[polledPrinter]
        FOREIGN KEY([polledPrinterID])
        REFERENCES[PolledPrinter] ([ID])
        ON DELETE CASCADE
        ON UPDATE CASCADE
);


CREATE TABLE[Versions] (

   [dbVersion] VARCHAR(256) NOT NULL,

   [agentVersion] VARCHAR(256) NOT NULL
);

        CREATE TABLE[MibwalkResults](
       
           [ID] UNIQUEIDENTIFIER PRIMARY KEY NOT NULL, 
    [pollID] INTEGER NOT NULL,
    [data] TEXT NOT NULL,
    CONSTRAINT[poll]
        FOREIGN KEY([pollID])
        REFERENCES[Poll] ([ID])
        ON DELETE CASCADE
        ON UPDATE CASCADE
);

CREATE INDEX ""MibwalkResults.pollID"" ON ""MibwalkResults""(""pollID"");

COMMIT;
PRAGMA foreign_keys = ON;";
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs right after DropCreateDatabase, so the inserted row becomes the only one in the new
        /// Versions table. Both values are bound as text parameters.
        /// </summary>
        private static void SaveDbVersion(SqliteConnection connection, Version agentVersion)
        {
            using (var cmd = connection.CreateCommand())
            {
                Log.Info($"Saving versions: db - {DbVersion} , agent - {agentVersion}");
                cmd.CommandText =
                    "Insert INTO Versions(dbVersion, agentVersion) values(@dbVersion, @agentVersion)";
                var paramDbVersion = cmd.Parameters.Add("@dbVersion", SqliteType.Text);
                paramDbVersion.Value = DbVersion;
                var paramAgentVersion = cmd.Parameters.Add("@agentVersion", SqliteType.Text);
                paramAgentVersion.Value = agentVersion.ToString();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the raw top agentVersion string, or null when the table is empty. It has no
        /// fallback, so a missing Versions table lets the exception propagate to the caller.
        /// </summary>
        public string GetAgentVersionFromDb()
        {
            using (SqliteCommand cmd = new SqliteCommand("SELECT agentVersion FROM Versions order by agentVersion DESC", Connection))
            {
                using (var rdr = cmd.ExecuteReader())
                {
                    return rdr.Read() ? rdr["agentVersion"].ToString() : null;
                }
            }

        }

        /// <summary>
        /// Deletes all rows before inserting, so Versions keeps a single row. The dbVersion written
        /// alongside is always the current DbVersion, which keeps IsCurrentVersion true on the next
        /// Open.
        /// </summary>
        public void StoreAgentVersion(string version)
        {
            using (var cmd = Connection.CreateCommand())
            {
                Log.Info("Saving agent version " + version);
                cmd.CommandText = "DELETE FROM Versions";
                cmd.ExecuteNonQuery();
                cmd.CommandText =
                    "Insert INTO Versions(dbVersion, agentVersion) values(@dbVersion, @agentVersion)";
                var paramDbVersion = cmd.Parameters.Add("@dbVersion", SqliteType.Text);
                paramDbVersion.Value = DbVersion;
                var paramAgentVersion = cmd.Parameters.Add("@agentVersion", SqliteType.Text);
                paramAgentVersion.Value = version;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Like RecreateDbIfNeeded, this reads the agent version before the drop, so the stored
        /// value is saved again.
        /// </summary>
        public void Cleanup()
        {
            Version agentVersion = GetAgentVersion();
            // Unlike RecreateDbIfNeeded, this drops and recreates without checking versions, so
            // all discovery and poll data is lost on every call. It also leaves _validDbStructure
            // unchanged.
            DropCreateDatabase(Connection);
            SaveDbVersion(Connection, agentVersion);
        }
    }
}
