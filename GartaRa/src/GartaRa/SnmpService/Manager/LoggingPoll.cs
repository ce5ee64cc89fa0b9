/*
 * Records one polling run in SQLite and prunes old results when the run ends. The constructor
 * stamps the start time and inserts a Poll row, keeping its generated ID. Complete writes the end
 * time into that row, deletes older poll data and compacts the file. SavePollingLog inserts one
 * PollingLog row per event and stores each new row id back on the event. All database work locks
 * on the shared IDatabase instance, so calls from different threads that use the same database run
 * one after another.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Reflection;
using log4net;
using Microsoft.Data.Sqlite;

namespace GartaRa.SnmpService.Manager
{
    public class LoggingPoll : GartaRa.Data.CollectedData.Poll
    {
        /// <summary>
        /// Holds the connection, and every method here also locks on this object.
        /// </summary>
        private readonly IDatabase _database;
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public LoggingPoll(IDatabase database)
        {
            _database = database;
            Log.Info("Starting poll");
            // StartDate must be set before SaveToDb, because the insert path writes StartDate.
            StartDate = DateTime.Now;
            // SaveToDb inserts a new row only while Id is null or 0; otherwise it updates endDate.
            SaveToDb();
        }

        public override void Complete()
        {
            EndDate = DateTime.Now;
            // EndDate is saved before VacuumDb because that step only considers polls with a
            // non-null endDate, which makes this poll the current one.
            SaveToDb();
            VacuumDb();
            Log.Info("Ended poll");
        }

        public override void Cancel()
        {
            // Only in-memory state changes; the Poll row inserted by the constructor keeps a null
            // endDate, so VacuumDb never picks it as current or previous.
            Id = -1;
            StartDate = DateTime.MinValue;
            Log.Info("Cancelled poll");
        }

        /// <summary>
        /// Each entry is inserted with its own command, with no transaction in this method, so an
        /// exception part way leaves the earlier rows in place. A null printerPollId is stored as
        /// NULL.
        /// </summary>
        public void SavePollingLog(long? printerPollId, IEnumerable<GartaRa.Data.Remote.MeterEvent> logEntries)
        {
            lock (_database)
            {
                foreach (GartaRa.Data.Remote.MeterEvent logEntry in logEntries)
                {
                    using (SqliteCommand command = _database.Connection.CreateCommand())
                    {
                        command.CommandText = @"INSERT INTO PollingLog (polledPrinterID, status, type, name, oid, details)
		                                          VALUES (@polledPrinterID, @status, @type, @name, @oid, @details);SELECT last_insert_rowid();";
                        // The cast to object lets ?? choose between the boxed value and
                        // DBNull.Value, which have no common type otherwise.
                        command.Parameters.Add("@polledPrinterID", SqliteType.Integer).Value = (object)printerPollId ?? DBNull.Value;
                        command.Parameters.Add("@status", SqliteType.Integer).Value = logEntry.Status;
                        command.Parameters.Add("@type", SqliteType.Text, 255).Value = (object)logEntry.Type ?? DBNull.Value;
                        command.Parameters.Add("@name", SqliteType.Text, 255).Value = (object)logEntry.Name ?? DBNull.Value;
                        command.Parameters.Add("@oid", SqliteType.Text, 255).Value = (object)logEntry.Oid ?? DBNull.Value;
                        command.Parameters.Add("@details", SqliteType.Text, 255).Value = (object)logEntry.Details ?? DBNull.Value;
                        // ExecuteScalar returns the result of the trailing SELECT
                        // last_insert_rowid(), which is the id of the row just inserted.
                        logEntry.Id = Convert.ToInt64(command.ExecuteScalar());
                    }
                }
            }
        }

        private void SaveToDb()
        {
            lock (_database)
            {
                // Add new Row
                if (Id == null || Id == 0)
                {
                    // The INSERT and the SELECT run as one command text, so the id read back
                    // belongs to this insert while the lock is held.
                    using (SqliteCommand command = _database.Connection.CreateCommand())
                    {
                        command.CommandText = @"INSERT INTO Poll (startDate) VALUES (@startDate);SELECT last_insert_rowid();";
                        command.Parameters.Add("startDate", SqliteType.Text).Value = StartDate;
                        Id = Convert.ToInt32(command.ExecuteScalar());
                    }

                    // Returning here means the first save never also runs the update below.
                    return;
                }

                // else update row
                using (SqliteCommand command = _database.Connection.CreateCommand())
                {
                    // Only endDate changes; startDate keeps the value from the insert.
                    command.CommandText = "UPDATE Poll set endDate =  @endDate where ID = @id;";
                    command.Parameters.Add("endDate", SqliteType.Text).Value = EndDate;
                    command.Parameters.Add("id", SqliteType.Text).Value = Id;
                    command.ExecuteNonQuery();
                }
            }
        }

        private void VacuumDb()
        {
            lock (_database)
            {
                long currentPollId;
                long previousPollId;

                using (SqliteCommand command = _database.Connection.CreateCommand())
                {
                    // Finished polls come newest first by endDate, with startDate breaking ties,
                    // so the first two rows are the current and previous polls.
                    command.CommandText = @"select ID
                                        from Poll
                                        where endDate is not null 
                                        order by endDate desc, startDate desc;";

                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        // With fewer than two finished polls nothing is deleted and no VACUUM
                        // runs.
                        if (!reader.Read())
                        {
                            return;
                        }

                        // SQLite returns integer columns as Int64, which is why the value is cast
                        // to long.
                        currentPollId = (long)reader["ID"];

                        if (!reader.Read())
                        {
                            return;
                        }

                        previousPollId = (long)reader["ID"];
                    }
                }

                using (SqliteCommand command = _database.Connection.CreateCommand())
                {
                    // The rows of the current and previous polls are kept, and for each
                    // discoveredPrinterID the two rows with the latest MeterTime.
                    command.CommandText = @"DELETE FROM PolledPrinter WHERE pollID != @currentPollId AND pollID != @previousPollId AND ID NOT IN (
                        SELECT a.ID FROM PolledPrinter a WHERE a.ID IN (
                                SELECT b.ID FROM PolledPrinter b WHERE b.discoveredPrinterID = a.discoveredPrinterID ORDER BY b.MeterTime DESC LIMIT 2
                            )
                            ORDER BY a.discoveredPrinterID ASC, a.MeterTime DESC)";

                    command.Parameters.Add("currentPollId", SqliteType.Integer).Value = currentPollId;
                    command.Parameters.Add("previousPollId", SqliteType.Integer).Value = previousPollId;
                    // Example: printer P has rows in polls 3, 5 and 8, with MeterTime rising in
                    // that order, and the current and previous polls are 8 and 7. The row in poll
                    // 8 is kept as current. The rows in polls 8 and 5 are P's two latest by
                    // MeterTime, so only the row in poll 3 is deleted.
                    command.ExecuteNonQuery();
                }

                using (SqliteCommand command = _database.Connection.CreateCommand())
                {
                    // This runs after the PolledPrinter delete, so polls left with no rows by that
                    // step are removed in the same pass.
                    command.CommandText = "DELETE FROM Poll WHERE ID != @currentPollId AND ID != @previousPollId AND ID NOT IN (SELECT DISTINCT pollID FROM PolledPrinter)";
                    command.Parameters.Add("currentPollId", SqliteType.Integer).Value = currentPollId;
                    command.Parameters.Add("previousPollId", SqliteType.Integer).Value = previousPollId;
                    command.ExecuteNonQuery();
                }

                using (SqliteCommand command = _database.Connection.CreateCommand())
                {
                    // VACUUM rebuilds the database file to give back the space freed by the
                    // deletes; it runs inside the lock like the statements before it.
                    command.CommandText = "VACUUM";
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
