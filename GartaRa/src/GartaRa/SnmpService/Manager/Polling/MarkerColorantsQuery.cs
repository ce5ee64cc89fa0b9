/*
 * Reads a printer's colorant table over SNMP and turns each table row into a
 * PrinterMarkerColorant. ReadColorants fetches everything under ColorantRoot with one list query
 * and groups the returned cells by the row suffix after the column number. It hands each group to
 * ReadColorant, which fills the marker index and value from the two matching columns. Failures go
 * both to the shared EventLog as a warning and to the log. A failure anywhere in ReadColorants
 * returns an empty list, because the groups are only added after they have all been built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaRa.Data.CollectedData;
using log4net;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using MethodBase = System.Reflection.MethodBase;

namespace GartaRa.SnmpService.Manager.Polling
{
    public class MarkerColorantsQuery
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly EventLog _eventLog;
        private readonly ISnmpQueryFactory _snmpQueryFactory;

        protected readonly ObjectIdentifier MarkerProcessColorants = new ObjectIdentifier("1.3.6.1.2.1.43.10.2.1.6.1");
        protected readonly ObjectIdentifier ColorantMarkerIndex = new ObjectIdentifier("1.3.6.1.2.1.43.12.1.1.2");
        protected readonly ObjectIdentifier ColorantValue = new ObjectIdentifier("1.3.6.1.2.1.43.12.1.1.4");
        protected readonly ObjectIdentifier ColorantRoot = new ObjectIdentifier("1.3.6.1.2.1.43.12");

        public MarkerColorantsQuery(EventLog eventLog, ISnmpQueryFactory snmpQueryFactory)
        {
            _eventLog = eventLog;
            _snmpQueryFactory = snmpQueryFactory;
        }

        public List<PrinterMarkerColorant> ReadColorants(PrinterPollResult printer, SnmpCredentials printerCredentials)
        {
            List<PrinterMarkerColorant> colorants = new List<PrinterMarkerColorant>();

            try
            {
                var query = _snmpQueryFactory.Create(printerCredentials, 2500);
                var root = ColorantRoot.ToNumerical();

                // Only the first variable of each returned message is read, as one table cell.
                IList<ISnmpMessage> colorantList = query.QueryList(ColorantRoot);
                foreach (var message in colorantList)
                {
                    Log.Debug($"Colorant oid {message.Pdu().Variables[0].Id} value {message.Pdu().Variables[0].Data}");
                }

                // Get dynamic groups
                var colorantGroups =
                    colorantList
                        .Select(o => o.Pdu().Variables[0])
                        .Select(v => new { Group = v.Id.ToNumerical().Skip(root.Length + 3).ToArray(), Var = v })
                        .GroupBy(k => string.Join(".", k.Group), k => k.Var);

                // With root 1.3.6.1.2.1.43.12 (8 parts), skipping root.Length + 3 = 11 parts also
                // drops the three parts ending in the column number. Cells
                // 1.3.6.1.2.1.43.12.1.1.2.1.3 and 1.3.6.1.2.1.43.12.1.1.4.1.3 both get key "1.3"
                // and so build one colorant.
                colorants.AddRange(colorantGroups.Select(ReadColorant).ToList());
            }
            catch (Exception e)
            {
                _eventLog.EventWarning("Colorants", "System", (string)null, "Error querying printer colorants: " + e.Message);
                Log.Error("Error querying colorants", e);

            }

            return colorants;
        }

        protected PrinterMarkerColorant ReadColorant(IGrouping<string, Variable> variables)
        {
            PrinterMarkerColorant colorant = new PrinterMarkerColorant();

            foreach (Variable v in variables.ToList())
            {
                try
                {
                    ObjectIdentifier oid = v.Id;
                    // The column identifiers have no row suffix, so IsChildOf matches any row of
                    // that column. Cells in other columns are skipped and leave the fields at
                    // their defaults.
                    if (oid.IsChildOf(ColorantMarkerIndex))
                    {
                        // The cast throws if the agent returns another data type. The catch below
                        // keeps that to this one cell, so the other field in the group is still
                        // read.
                        colorant.MarkerIndex = ((Integer32)v.Data).ToInt32();
                    }
                    else if (oid.IsChildOf(ColorantValue))
                    {
                        // The octet string is decoded as ASCII.
                        colorant.Value = ((OctetString)v.Data).ToString(System.Text.Encoding.ASCII);
                    }
                }
                catch (Exception e)
                {
                    _eventLog.EventWarning("Colorants", "System", (string)null, "Error reading printer colorants: " + e.Message);
                    Log.Error("Error reading colorants ", e);

                }
            }

            // The colorant is returned even when every cell failed, with its fields left at their
            // defaults.
            return colorant;
        }
    


    }
}
