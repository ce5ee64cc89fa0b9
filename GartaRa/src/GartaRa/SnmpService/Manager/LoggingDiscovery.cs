using System;
using System.Data.Common;
using System.Reflection;
using GartaRa.Data.CollectedData;
using Microsoft.Data.Sqlite;

namespace GartaRa.SnmpService.Manager
{
    /// <summary>
    /// Represents a discovery session that automatically logs start and end
    /// times to an SQLite database <see cref="IDatabase"/>.
    /// Inherits from <see cref="Discovery"/>.
    /// </summary>
    public class LoggingDiscovery : Discovery
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IDatabase _database;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoggingDiscovery"/> class,
        /// logs the start of the discovery and inserts a record into the database.
        /// </summary>
        /// <param name="database">
        /// The database instance used to persist discovery logs.
        /// </param>
        public LoggingDiscovery(IDatabase database)
        {
            // The field must be set before SaveToDb. Constructing an instance always inserts a
            // Discovery row, even if Complete is never called.
            _database = database;
            Log.Info("Starting discovery");
            // Local time is used, so stored dates carry no time zone.
            StartDate = DateTime.Now;
            SaveToDb();
        }

        /// <summary>
        /// Completes the discovery session by setting the end date,
        /// saving the record to the database, and logging the end of the discovery.
        /// </summary>
        public override void Complete()
        {
            EndDate = DateTime.Now;
            SaveToDb();
            Log.Info("Ended discovery");
        }

        /// <summary>
        /// Persists the current discovery record to the database.  
        /// If the discovery ID is null or zero, a new record is inserted;
        /// otherwise, the existing record is updated.
        /// </summary>
        public void SaveToDb()
        {
            // Locking on the database object serialises discoveries that share this connection, so
            // an insert and its rowid query are not interleaved with another command.
            lock (_database)
            {
                // Id is null or zero only before the first insert; after the constructor runs,
                // every later save is an update.
                if (Id == null || Id == 0)
                {
                    using (SqliteCommand command = _database.Connection.CreateCommand())
                    {
                        // The insert and last_insert_rowid run in one command on the same
                        // connection, so the returned rowid belongs to this insert.
                        // Convert.ToInt32 then narrows SQLite's 64-bit rowid.
                        command.CommandText =
                                "INSERT INTO Discovery (startDate) VALUES (@startDate);SELECT last_insert_rowid();";
                        var param = command.Parameters.Add("startDate", SqliteType.Text);
                        param.Value = StartDate;
                        Id = Convert.ToInt32(command.ExecuteScalar());
                    }
                }
                else
                {
                    using (SqliteCommand command = _database.Connection.CreateCommand())
                    {
                        // Only endDate is updated; the startDate written at insert is kept.
                        command.CommandText =
                                "UPDATE Discovery set endDate =  @endDate where ID = @id;";
                        var param = command.Parameters.Add("endDate", SqliteType.Text);
                        param.Value = EndDate;
                        param = command.Parameters.Add("id", SqliteType.Integer);
                        param.Value = Id;

                        command.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
