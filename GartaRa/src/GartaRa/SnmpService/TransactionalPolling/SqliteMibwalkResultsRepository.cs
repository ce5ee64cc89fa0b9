/*
 * Stores and reads MIB walk reports in the SQLite table MibwalkResults, one row per report. The
 * report's id and poll id go in their own columns and the whole report goes in as JSON text. Each
 * method locks the shared database object for the whole command, so threads sharing one IDatabase
 * never use its connection at the same time.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using GartaRa.SnmpService.Manager;

namespace GartaRa.SnmpService.TransactionalPolling
{
    public class SqliteMibwalkResultsRepository
    {
        private readonly IDatabase _database;

        public SqliteMibwalkResultsRepository(IDatabase database)
        {
            _database = database;
        }

        public _valrevel.SnmpReportDto.MibReportDto Get(Guid id)
        {
            lock (_database)
            using (var cmd = _database.Connection.CreateCommand())
            {
                cmd.CommandText =
                    @"select ID, pollID, data
                        from MibwalkResults
                        where ID = @id";
                // The Guid is written as a blob and read back with new Guid(byte[]). A lookup
                // finds only rows whose ID was written the same way, as Save does.
                cmd.Parameters.Add("@id", SqliteType.Blob).Value = id;
                using (var rdr = cmd.ExecuteReader())
                {
                    if (rdr.Read())
                    {
                        return MaterializeMibwalkResult(rdr);
                    }
                    // Returns null when no row has this id.
                    return null;
                }
            }
        }

        public List<_valrevel.SnmpReportDto.MibReportDto> GetPolledPrinters(long pollId)
        {
            lock (_database)
            using (var cmd = _database.Connection.CreateCommand())
            {
                cmd.CommandText = "SELECT * FROM MibwalkResults WHERE pollID = @pollID";
                cmd.Parameters.Add("@pollID", SqliteType.Integer).Value = pollId;
                // The list stays empty when the poll has no rows.
                var reports = new List<_valrevel.SnmpReportDto.MibReportDto>();
                using (var rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        var report = MaterializeMibwalkResult(rdr);
                        reports.Add(report);
                    }
                }

                return reports;
            }
        }

        private _valrevel.SnmpReportDto.MibReportDto MaterializeMibwalkResult(SqliteDataReader rdr)
        {
            var id = new Guid(rdr.Get<byte[]>("ID"));
            var pollID = rdr.Get<long>("pollID");
            var data = rdr.Get<string>("data");

            // The returned report is built only from the JSON in the data column.
            return JsonConvert.DeserializeObject<_valrevel.SnmpReportDto.MibReportDto>(data);
        }

        public void Save(Data.CollectedData.IPoll poll, _valrevel.SnmpReportDto.MibReportDto mibReport)
        {
            lock (_database)
            using (var cmd = _database.Connection.CreateCommand())
            {
                cmd.CommandText = @"INSERT INTO MibwalkResults 
                        (id, pollID, data)
		            VALUES (@id, @pollID, @data);";

                // The id and pollID columns repeat values that are also inside the serialized
                // JSON.
                cmd.Parameters.Add("@id", SqliteType.Blob).Value = mibReport.Id;
                cmd.Parameters.Add("@pollID", SqliteType.Integer).Value = mibReport.PollId;
                cmd.Parameters.Add("@data", SqliteType.Text).Value =
                    JsonConvert.SerializeObject(mibReport);

                cmd.ExecuteNonQuery();
            }
        }
    }
}
