/*
 * Reads a printer's marker-supply table over SNMP and turns each table row into a PrinterSupply.
 * ReadSupplies walks the whole subtree under SupplyRoot with one ISnmpQuery, groups the returned
 * variables by row index, and hands each group to ReadSupply, which fills one object column by
 * column. After that, each supply's colorant index is looked up in the colorants list the caller
 * passes in, and the matching colorant value is copied. An error on a single variable is logged
 * and skipped, while an error in the walk itself yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaRa.Data.CollectedData;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;

namespace GartaRa.SnmpService.Manager.Polling
{
    public class MarkerSuppliesQuery
    {
        private readonly EventLog _eventLog;
        private readonly ISnmpQueryFactory _snmpQueryFactory;

        /// <summary>
        /// Every column OID below lies under SupplyRoot and has eleven arcs, so everything after
        /// the eleventh arc of a walked variable is its row index.
        /// </summary>
        protected readonly ObjectIdentifier SupplyRoot =                            new ObjectIdentifier("1.3.6.1.2.1.43.11");
        protected readonly ObjectIdentifier SupplyMarkerIndex =                     new ObjectIdentifier("1.3.6.1.2.1.43.11.1.1.2");
        protected readonly ObjectIdentifier SupplyColorantIndex =                   new ObjectIdentifier("1.3.6.1.2.1.43.11.1.1.3");
        protected readonly ObjectIdentifier SupplyClassIndex =                      new ObjectIdentifier("1.3.6.1.2.1.43.11.1.1.4");
        protected readonly ObjectIdentifier SupplyType =                            new ObjectIdentifier("1.3.6.1.2.1.43.11.1.1.5");
        protected readonly ObjectIdentifier SupplyDescription =                     new ObjectIdentifier("1.3.6.1.2.1.43.11.1.1.6");
        protected readonly ObjectIdentifier SupplyUnits =                           new ObjectIdentifier("1.3.6.1.2.1.43.11.1.1.7");
        protected readonly ObjectIdentifier SupplyMaxCapacity =                     new ObjectIdentifier("1.3.6.1.2.1.43.11.1.1.8");
        protected readonly ObjectIdentifier SupplyLevel =                           new ObjectIdentifier("1.3.6.1.2.1.43.11.1.1.9");

        public MarkerSuppliesQuery(EventLog eventLog, ISnmpQueryFactory snmpQueryFactory)
        {
            _eventLog = eventLog;
            _snmpQueryFactory = snmpQueryFactory;
        }

        /// <summary>
        /// Builds one supply from all variables of a single row. Columns it does not recognise are
        /// ignored, and fields with no variable keep their defaults.
        /// </summary>
        public PrinterSupply ReadSupply(IGrouping<string, Variable> variables)
        {
            var result = new PrinterSupply();
            var variableList = variables.ToList();
            // The index comes from the thirteenth arc, which is the second arc after the column
            // number: for 1.3.6.1.2.1.43.11.1.1.9.1.3 this gives 3. If the OID is shorter,
            // FirstOrDefault yields 0.
            result.Index = (int)variableList.First().Id.ToNumerical().Skip(12).FirstOrDefault();
            foreach (var v in variableList)
            {
                // A failing cast, such as a value that is neither Integer32 nor OctetString, is
                // caught per variable, so the other columns of the row are still read.
                try
                {
                    var oid = v.Id;
                    // IsChildOf compares whole numeric arcs and the column prefixes differ at
                    // their last arc, so each branch matches only its own column and the order of
                    // branches does not matter.
                    if (oid.IsChildOf(SupplyMarkerIndex))
                    {
                        result.MarkerIndex = ((Integer32)v.Data).ToInt32();
                    }
                    else if (oid.IsChildOf(SupplyColorantIndex))
                    {
                        result.ColorantIndex = ((Integer32)v.Data).ToInt32();
                    }
                    else if (oid.IsChildOf(SupplyClassIndex))
                    {
                        result.Class = ((Integer32)v.Data).ToInt32();
                    }
                    else if (oid.IsChildOf(SupplyType))
                    {
                        result.Type = ((Integer32)v.Data).ToInt32();
                    }
                    else if (oid.IsChildOf(SupplyDescription))
                    {
                        result.Description = ((OctetString)v.Data).ToString(System.Text.Encoding.ASCII);
                    }
                    else if (oid.IsChildOf(SupplyUnits))
                    {
                        result.Units = ((Integer32)v.Data).ToInt32();
                    }
                    else if (oid.IsChildOf(SupplyMaxCapacity))
                    {
                        result.MaxCapacity = ((Integer32)v.Data).ToInt32();
                    }
                    else if (oid.IsChildOf(SupplyLevel))
                    {
                        result.Level = ((Integer32)v.Data).ToInt32();
                    }
                }
                catch (Exception e)
                {
                    _eventLog.EventWarning("Supplies", "System", (string)null, "Error reading printer supplies: " + e.Message);
                    Log.Error("Error reading supply ", e);
                }
            }
            return result;
        }

        public List<PrinterSupply> ReadSupplies(PrinterPollResult printer, List<PrinterMarkerColorant> colorants, SnmpCredentials printerCredentials)
        {
            try
            {
                // A single query object serves the entire walk.
                var query = _snmpQueryFactory.Create(printerCredentials);
                var root = SupplyRoot.ToNumerical();
                // Each walk reply carries one variable. Skipping root.Length + 3 = 8 + 3 = 11 arcs
                // drops the root and the three arcs naming the column, so
                // 1.3.6.1.2.1.43.11.1.1.6.1.3 and 1.3.6.1.2.1.43.11.1.1.9.1.3 both get the key
                // "1.3" and land in the same group.
                var groups = query.QueryList(SupplyRoot).Select(o => o.Pdu().Variables[0])
                    .Select(v => new
                    {
                        Group = v.Id.ToNumerical().Skip(root.Length + 3).ToArray(),
                        Var = v,
                    })
                    .GroupBy(k => string.Join(".", k.Group), k => k.Var);
                var supplies = new List<PrinterSupply>();
                supplies.AddRange(groups.Select(ReadSupply));
                foreach (var supply in supplies)
                {
                    Log.Debug($"Supply {supply.Description} + {supply.ColorantIndex}");
                    // ColorantIndex is 1-based into colorants, so 2 reads colorants[1]. A value of
                    // 0, a negative value, or one past the end of the list leaves ColorantValue
                    // unset.
                    if (supply.ColorantIndex > 0 && supply.ColorantIndex <= colorants.Count)
                    {
                        supply.ColorantValue = colorants[supply.ColorantIndex-1].Value;
                    }
                }
                return supplies;
            }
            catch (Exception e)
            {
                // Any exception from the walk or the colorant lookup is logged here. The caller
                // then gets an empty list rather than partial results.
                _eventLog.EventWarning("Supplies", "System", (string)null, "Error querying printer supplies: " + e.Message);
                Log.Error("Error querying supplies", e);
            }
            return new List<PrinterSupply>();
        }

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
