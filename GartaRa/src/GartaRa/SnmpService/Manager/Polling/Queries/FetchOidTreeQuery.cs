/*
 * Runs one configured SNMP fetch against a printer. The constructor turns a poll task definition
 * into a target OID and a flag for subtree scanning. Update applies an optional model filter, then
 * reads that OID over a channel built from the printer's credentials. Each outcome is written both
 * to the log4net logger and to the shared event log, tagged with the task name, type and OID.
 * Fetch failures are logged and then rethrown to the caller.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using GartaRa.AutoUpdater;
using GartaRa.Data.CollectedData;
using log4net;
using Lextm.SharpSnmpLib;
using Server.Data.PollTasks;
using Server.Data.PollTasks.Config;

namespace GartaRa.SnmpService.Manager.Polling.Queries
{

    /// <summary>
    /// Poll query that fetches a single OID, or the whole subtree when the configured OID ends with ".*".
    /// </summary>
    public class FetchOidTreeQuery : IPollQuery
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ISnmpChannelFactory _snmpChannelFactory;
        private readonly EventLog _eventLog;
        protected readonly ObjectIdentifier Oid;
        protected readonly string Name;
        protected readonly string Type;
        protected readonly string ModelMatcher;

        protected bool ScanTree;

        public FetchOidTreeQuery(ISnmpChannelFactory snmpChannelFactory, EventLog eventLog, PollTaskDefinition task)
        {
            _snmpChannelFactory = snmpChannelFactory;
            _eventLog = eventLog;

            // Any other task type is rejected before its config is read.
            if (task.Type != PollTaskType.FetchOidTree)
            {
                throw new ArgumentException();
            }

            var config = task.GetConfig<FetchOidTreeConfig>();

            // A trailing ".*" marks a subtree scan: the two characters are cut off, so
            // "1.3.6.1.2.*" becomes OID 1.3.6.1.2 with ScanTree set.
            if (config.Oid.EndsWith(".*"))
            {
                ScanTree = true;
                Oid = new ObjectIdentifier(config.Oid.Substring(0, config.Oid.Length - 2));

            }
            else
            {
                Oid = new ObjectIdentifier(config.Oid);
            }

            ModelMatcher = config.ModelMatcher;

            Name = task.Title ?? "unknown";
            Type = task.Type.ToString();
        }

        protected bool ModelMatcherPasses(PrinterPollResult printer)
        {
            // A null matcher lets every model through. Otherwise the pattern is searched anywhere
            // in the model, ignoring case, so it is not anchored unless the pattern itself uses ^
            // or $.
            if (ModelMatcher != null && !Regex.IsMatch(printer.Model, ModelMatcher, RegexOptions.IgnoreCase))
            {
                return false;
            }

            return true;
        }

        public bool Update(PrinterPollResult printer, SnmpCredentials printerCredentials)
        {
            try
            {
                try
                {
                    if (!ModelMatcherPasses(printer))
                    {
                        _eventLog.EventWarning(Name, Type, Oid, $"Model {printer.Model} does not match {ModelMatcher}, skipped");
                        // A mismatch returns false, except when the model is blank, where the skip
                        // is reported as success.
                        return string.IsNullOrWhiteSpace(printer.Model);
                    }
                }
                catch (Exception e)
                {
                    // just log error
                    Log.Error("Error in matcher: " + e.Message, e);
                    // A matcher failure, such as an invalid pattern, is not fatal: execution falls
                    // through to the fetch as if the model had matched.
                    _eventLog.EventError(Name, Type, Oid, "Error in matcher: " + e.Message);
                }

                try
                {
                    var channel = _snmpChannelFactory.Create(printerCredentials);
                    if (ScanTree)
                    {
                        channel.GetSubtree(Oid);
                    }
                    else
                    {
                        channel.Get(Oid);
                    }
                }
                catch (Exception e)
                {
                    ExceptionHelper.LogException(Log, $"Fetching OID tree has failed: {this}", e);
                    _eventLog.EventWarning(Name, Type, Oid, "Error fetching oid tree: " + e.Message);
                    // The rethrow reaches the outer catch, which logs the same failure again as an
                    // error event before passing it on.
                    throw;
                }

                Log.Info($"Fetch oid tree successfull: {this}");
                _eventLog.EventSuccess(Name, Type, Oid, "Fetch oid tree successfull");

                return true;
            }
            catch (Exception e)
            {
                ExceptionHelper.LogException(Log, $"Fetch OID tree has failed: {this}", e);
                _eventLog.EventError(Name, Type, Oid, "Error fetching oid tree: " + e.Message);
                throw;
            }
        }

        public override string ToString()
        {
            // This text identifies the task in the log messages above.
            return $"FetchOidTree: [{Name}: {Oid}]";
        }
    }
}
