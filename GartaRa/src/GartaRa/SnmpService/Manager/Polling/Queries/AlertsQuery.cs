/*
 * Collects a printer's alert table over SNMP and stores it, with the agent's uptime, on a
 * PrinterPollResult. Update walks the subtree under AlertsRoot, groups the variables by the arcs
 * after the column number, and lets ReadAlert fill one PrinterAlert per group. It then reads the
 * uptime with a separate get. Failures on a single variable, on the uptime read and on the whole
 * walk are each logged without stopping the poll, and Update returns true in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaRa.Data.CollectedData;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;

namespace GartaRa.SnmpService.Manager.Polling.Queries
{
    public class AlertsQuery : IPollQuery
    {
        private readonly ISnmpQueryFactory _snmpQueryFactory;
        private readonly EventLog _eventLog;

        /// <summary>
        /// The column OIDs below have eleven arcs, so the row index of a walked variable starts at
        /// its twelfth arc.
        /// </summary>
        protected readonly ObjectIdentifier AlertsRoot =                            new ObjectIdentifier("1.3.6.1.2.1.43.18");
        private ObjectIdentifier AlertSeverityLevel =                               new ObjectIdentifier("1.3.6.1.2.1.43.18.1.1.2");
        private ObjectIdentifier AlertTrainingLevel =                               new ObjectIdentifier("1.3.6.1.2.1.43.18.1.1.3");
        private ObjectIdentifier AlertGroup =                                       new ObjectIdentifier("1.3.6.1.2.1.43.18.1.1.4");
        private ObjectIdentifier AlertGroupIndex =                                  new ObjectIdentifier("1.3.6.1.2.1.43.18.1.1.5");
        private ObjectIdentifier AlertLocation =                                    new ObjectIdentifier("1.3.6.1.2.1.43.18.1.1.6");
        private ObjectIdentifier AlertCode =                                        new ObjectIdentifier("1.3.6.1.2.1.43.18.1.1.7");
        private ObjectIdentifier AlertDescription =                                 new ObjectIdentifier("1.3.6.1.2.1.43.18.1.1.8");
        private ObjectIdentifier AlertTime =                                        new ObjectIdentifier("1.3.6.1.2.1.43.18.1.1.9");
        /// <summary>
        /// Read with a plain get rather than during the walk, because it lies outside AlertsRoot.
        /// </summary>
        private ObjectIdentifier SysUpTimeCount =                                   new ObjectIdentifier("1.3.6.1.2.1.1.3.0");

        public AlertsQuery(ISnmpQueryFactory snmpQueryFactory, EventLog eventLog)
        {
            _snmpQueryFactory = snmpQueryFactory;
            _eventLog = eventLog;
        }

        /// <summary>
        /// Fills one alert from the variables of one row. Columns not listed above are ignored.
        /// </summary>
        private PrinterAlert ReadAlert(IGrouping<string, Variable> variables)
        {
            var result = new PrinterAlert();
            var variableList = variables.ToList();
            foreach (var v in variableList)
            {
                try
                {
                    var oid = v.Id;
                    // The alert index is the OID's last arc and is set again for every variable of
                    // the row: for 1.3.6.1.2.1.43.18.1.1.8.1.5 it is 5. It is assigned before the
                    // column checks, so it is set even when the cast below fails.
                    result.AlertIndex = (int) oid.ToNumerical().Last();
                    if (oid.IsChildOf(AlertSeverityLevel))
                    {
                        result.SeverityLevel = ((Integer32) v.Data).ToInt32();
                    }
                    else if (oid.IsChildOf(AlertTrainingLevel))
                    {
                        result.TrainingLevel = ((Integer32) v.Data).ToInt32();
                    }
                    else if (oid.IsChildOf(AlertGroup))
                    {
                        result.AlertGroup = ((Integer32) v.Data).ToInt32();
                    }
                    else if (oid.IsChildOf(AlertGroupIndex))
                    {
                        result.AlertGroupIndex = ((Integer32) v.Data).ToInt32();
                    }
                    else if (oid.IsChildOf(AlertLocation))
                    {
                        result.AlertLocation = ((Integer32) v.Data).ToInt32();
                    }
                    else if (oid.IsChildOf(AlertCode))
                    {
                        result.AlertCode = ((Integer32) v.Data).ToInt32();
                    }
                    else if (oid.IsChildOf(AlertDescription))
                    {
                        result.Description = ((OctetString) v.Data).ToString(System.Text.Encoding.ASCII);
                    }
                    else if (oid.IsChildOf(AlertTime))
                    {
                        // The time is accepted as either Integer32 or TimeTicks. A failed
                        // Integer32 cast falls through to the TimeTicks cast, and the outer
                        // handler logs the variable only if that cast also fails.
                        try
                        {
                            result.AlertTime = ((Integer32) v.Data).ToInt32();
                        }
                        catch (Exception)
                        {
                            result.AlertTime = ((TimeTicks) v.Data).ToUInt32();
                        }
                        
                    }
                }
                catch (Exception e)
                {
                    // A bad value in one column is logged, and the rest of the row is still read.
                    _eventLog.EventWarning("Supplies", "System", (string)null, "Error reading printer supplies: " + e.Message);
                    Log.Error("Error reading supply ", e);
                }
            }
            return result;
        }

        public bool Update(PrinterPollResult printer, SnmpCredentials printerCredentials)
        {
            try
            {
                var query = _snmpQueryFactory.Create(printerCredentials);
                var root = AlertsRoot.ToNumerical();
                // This grouping matches the supplies walk: skipping root.Length + 3 = 11 arcs
                // leaves the row index, so every column of row 1.5 shares the key "1.5".
                var groups = query.QueryList(AlertsRoot).Select(o => o.Pdu().Variables[0])
                    .Select(v => new
                    {
                        Group = v.Id.ToNumerical().Skip(root.Length + 3).ToArray(),
                        Var = v,
                    })
                    .GroupBy(k => string.Join(".", k.Group), k => k.Var);
                var alerts = new List<PrinterAlert>();
                alerts.AddRange(groups.Select(ReadAlert));
                // The uptime is read only after the walk succeeded. If that read fails, SysUptime
                // becomes null and the alerts are still stored.
                printer.SysUptime = GetSysUpTimeCount(query);
                printer.Alerts = alerts;
            }
            catch (Exception e)
            {
                // If the walk throws, neither SysUptime nor Alerts is assigned, and the printer
                // keeps whatever values it already had.
                _eventLog.EventWarning("Alerts", "System", (string)null, "Error querying alerts: " + e.Message);
                Log.Error("Error querying alerts", e);
            }
            return true;
        }

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns the agent uptime as an unsigned 32-bit TimeTicks count widened to long, and logs
        /// a success event. Any failure, including a reply whose value is not TimeTicks, is logged
        /// as a warning and returns null.
        /// </summary>
        private long? GetSysUpTimeCount(ISnmpQuery query)
        {
            try
            {
                var sysUpTimeResponse = query.Query(SysUpTimeCount);
                var sysUpTimeCount = ((TimeTicks)sysUpTimeResponse.Pdu().Variables[0].Data).ToUInt32();
                _eventLog.EventSuccess("SysUpTimeCount", "System", SysUpTimeCount, $"Value is {sysUpTimeCount}");
                return sysUpTimeCount;
            } catch (Exception e)
            {
                _eventLog.EventWarning("SysUpTimeCount", "System", SysUpTimeCount, "Error querying SysUpTimeCount: " + e.Message);
                return null;
            }
        }

    }
}
