/*
 * Polls one SNMP OID on a printer and stores the returned value in one field of a
 * PrinterPollResult, chosen by the meter set in a poll task. The constructor reads the task's
 * MeterFromOidConfig once and turns its meter into two delegates: Setter parses the response and
 * writes the field, and IncludeInTotalsSetter records the configured totals flag for the meters
 * that have one. Update checks the printer model against the optional regex, applies the totals
 * flag, runs the query and then invokes Setter. It reports each outcome both to log4net and to the
 * EventLog, keyed by the task's name, type and OID.
 */
using System;
using System.Net.NetworkInformation;
using System.Reflection;
using log4net;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using GartaRa.Data.CollectedData;
using Server.Data.PollTasks;
using Server.Data.PollTasks.Config;
using System.Text.RegularExpressions;
using System.Text;
using System.Linq;

namespace GartaRa.SnmpService.Manager.Polling.Queries;

/// <summary>
/// Handles one MeterFromOid poll task; the meter-to-field mapping is fixed at construction, so each
/// Update call only queries and writes.
/// </summary>
public class MeterFromOidQuery : IPollQuery {
    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private readonly ISnmpQueryFactory _snmpQueryFactory;
    private readonly EventLog _eventLog;

    /// <summary>
    /// Parsed once from the config string, so a malformed OID fails in the constructor rather than
    /// on every poll.
    /// </summary>
    protected readonly ObjectIdentifier Oid;
    protected readonly string Name;
    protected readonly string Type;
    /// <summary>
    /// Optional regular expression tested against the printer model; null disables the check.
    /// </summary>
    protected readonly string ModelMatcher;
    protected readonly bool IncludeInTotals;
    /// <summary>
    /// Never null: SetterForField returns a delegate on every path, including a no-op for
    /// unsupported meters.
    /// </summary>
    protected readonly Action<PrinterPollResult, ISnmpMessage> Setter;
    /// <summary>
    /// Null for any meter that has no "included in totals" property, which is why Update invokes it
    /// with ?.
    /// </summary>
    protected readonly Action<PrinterPollResult, bool> IncludeInTotalsSetter;

    public MeterFromOidQuery(ISnmpQueryFactory snmpQueryFactory, EventLog eventLog, PollTaskDefinition task) {
        _snmpQueryFactory = snmpQueryFactory;
        _eventLog = eventLog;
        // Checked before GetConfig so a task of another type never has its config read as
        // MeterFromOidConfig.
        if (task.Type != PollTaskType.MeterFromOid) throw new ArgumentException();

        var config = task.GetConfig<MeterFromOidConfig>();
        Oid = new ObjectIdentifier(config.Oid);
        ModelMatcher = config.ModelMatcher;
        IncludeInTotals = config.IncludeInTotals;
        // Falls back to the meter's enum name when the task has no title; this name tags every
        // EventLog entry.
        Name = task.Title ?? config.Meter.ToString();
        Type = task.Type.ToString();
        Setter = SetterForField(config.Meter);
        IncludeInTotalsSetter = IncludeInTotalsSetterAction(config.Meter);
    }

    /// <summary>
    /// Converts the first varbind's octet string into a PhysicalAddress; any other SNMP type is
    /// rejected with ArgumentException.
    /// </summary>
    protected PhysicalAddress ReadPhysicalAddress(ISnmpMessage message) {
        // LINQ First throws InvalidOperationException when the response carries no variables, and
        // the same holds for every reader below.
        var first = message.Pdu().Variables.First();
        if (first.Data.TypeCode == SnmpType.OctetString) {
            // If the library conversion yields null, the string form of the value is parsed as a
            // PhysicalAddress instead.
            return ((OctetString)first.Data).ToPhysicalAddress() ?? PhysicalAddress.Parse(first.Data.ToString());
        } else {
            throw new ArgumentException($"Expected string for {this}, found value of type {first.Data.TypeCode}");
        }
    }

    /// <summary>
    /// Decodes the first varbind's octet string as ASCII; non-string values throw
    /// ArgumentException.
    /// </summary>
    protected string ReadText(ISnmpMessage message, bool inTotals = false) {
        var first = message.Pdu().Variables.First();
        if (first.Data.TypeCode == SnmpType.OctetString) {
            return ((OctetString)first.Data).ToString(Encoding.ASCII);
        } else {
            throw new ArgumentException($"Expected string for {this}, found value of type {first.Data.TypeCode}");
        }
    }

    /// <summary>
    /// Like ReadNumber, but wraps the value together with the varbind's OID in a MeterReading. The
    /// cast through object is an unboxing, so it succeeds only when the boxed type is exactly
    /// TNumeric: Integer32 and parsed strings give int, Counter32 and Gauge32 give uint, and
    /// Counter64 gives long.
    /// </summary>
    protected MeterReading<TNumeric> ReadNumberMeterReading<TNumeric>(ISnmpMessage message, bool inTotals = false) where TNumeric : struct {
        var first = message.Pdu().Variables.First();
        var id = first.Id;
        switch (first.Data.TypeCode) {
            case SnmpType.Counter32:
                return new MeterReading<TNumeric>(id, (TNumeric)(object)((Counter32)first.Data).ToUInt32());
            case SnmpType.Gauge32:
                return new MeterReading<TNumeric>(id, (TNumeric)(object)((Gauge32)first.Data).ToUInt32());
            case SnmpType.Counter64:
                // The ulong is cast to long in the default unchecked context, so a counter above
                // long.MaxValue becomes negative rather than throwing.
                return new MeterReading<TNumeric>(id, (TNumeric)(object)(long)((Counter64)first.Data).ToUInt64());
            case SnmpType.Integer32:
                return new MeterReading<TNumeric>(id, (TNumeric)(object)((Integer32)first.Data).ToInt32());
            case SnmpType.OctetString:
                string value = ((OctetString)first.Data).ToString(Encoding.ASCII);
                int intValue;
                // int.TryParse accepts surrounding whitespace and a sign, so " 42 " gives 42,
                // while "12.5", "" or a value beyond int range throws ArgumentException.
                if (int.TryParse(value, out intValue)) {
                    return new MeterReading<TNumeric>(id, (TNumeric)(object)intValue);
                } else {
                    throw new ArgumentException($"Expected number for {this}, found string '{value}'");
                }
            default:
                throw new ArgumentException($"Expected number for {this}, found value of type {first.Data.TypeCode}");
        }
    }

    /// <summary>
    /// Normalises every numeric SNMP type to long, so a Counter32 or Gauge32 of 4294967295 fits
    /// without loss. Numeric text in an octet string is also accepted, up to int range.
    /// </summary>
    protected long ReadNumber(ISnmpMessage message) {
        var first = message.Pdu().Variables.First();
        switch (first.Data.TypeCode) {
            case SnmpType.Counter32:
                return ((Counter32)first.Data).ToUInt32();
            case SnmpType.Gauge32:
                return ((Gauge32)first.Data).ToUInt32();
            case SnmpType.Counter64:
                // A Counter64 above long.MaxValue wraps to a negative number here in the default
                // unchecked context.
                return (long)((Counter64)first.Data).ToUInt64();
            case SnmpType.Integer32:
                return ((Integer32)first.Data).ToInt32();
            case SnmpType.OctetString:
                string value = ((OctetString)first.Data).ToString(Encoding.ASCII);
                int intValue;
                // Text such as "1500" becomes 1500; anything int.TryParse rejects is reported with
                // the raw string in the message.
                if (int.TryParse(value, out intValue)) {
                    return intValue;
                } else {
                    throw new ArgumentException($"Expected number for {this}, found string '{value}'");
                }
            default:
                throw new ArgumentException($"Expected number for {this}, found value of type {first.Data.TypeCode}");
        }
    }

    /// <summary>
    /// Maps only the fax, scan, A3 print and A3 copy colour/bw meters to their "IncludedInTotals"
    /// property on the result. The boolean argument is the configured IncludeInTotals value.
    /// </summary>
    protected Action<PrinterPollResult, bool> IncludeInTotalsSetterAction(PrinterMeter meter) {
        switch (meter) {
            case PrinterMeter.FaxColor:
                return (p, i) => { p.FaxColorIncludedInTotals = i; };
            case PrinterMeter.FaxBw:
                return (p, i) => { p.FaxBwIncludedInTotals = i; };
            case PrinterMeter.ScanColor:
                return (p, i) => { p.ScanColorIncludedInTotals = i; };
            case PrinterMeter.ScanBw:
                return (p, i) => { p.ScanBwIncludedInTotals = i; };
            case PrinterMeter.A3PrintBw:
                return (p, i) => { p.A3PrintBwIncludedInTotals = i; };
            case PrinterMeter.A3PrintColor:
                return (p, i) => { p.A3PrintColorIncludedInTotals = i; };
            case PrinterMeter.A3CopyBw:
                return (p, i) => { p.A3CopyBwIncludedInTotals = i; };
            case PrinterMeter.A3CopyColor:
                return (p, i) => { p.A3CopyColorIncludedInTotals = i; };
        }

        // Every other meter falls through to null, and Update then skips applying the totals flag.
        return null;
    }

    /// <summary>
    /// Builds the delegate that writes the queried value into the result property matching the
    /// meter. Counters and statuses go through ReadNumber, text fields through ReadText, toner
    /// values through ReadNumberMeterReading&lt;int&gt;, and the MAC through ReadPhysicalAddress.
    /// </summary>
    protected Action<PrinterPollResult, ISnmpMessage> SetterForField(PrinterMeter meter) {
        switch (meter) {
            case PrinterMeter.DeviceId:
                // DeviceId is accepted but writes nothing, so an Update for it still queries the
                // OID and reports success.
                return (p, m) => { };
            case PrinterMeter.SerialNumber:
                return (p, m) => { p.SerialNumber = ReadText(m); };
            case PrinterMeter.Location:
                return (p, m) => { p.Location = ReadText(m); };
            case PrinterMeter.PrintTotal:
                return (p, m) => { p.PrintTotal = ReadNumber(m); };
            case PrinterMeter.BwTotal:
                return (p, m) => { p.BwTotal = ReadNumber(m); };
            case PrinterMeter.ColorTotal:
                return (p, m) => { p.ColorTotal = ReadNumber(m); };
            case PrinterMeter.PrintColor:
                return (p, m) => { p.PrintColor = ReadNumber(m); };
            case PrinterMeter.PrintBwImpressions:
                return (p, m) => { p.PrintBwImpressions = ReadNumber(m); };
            case PrinterMeter.PrintColorLevel1:
                return (p, m) => { p.PrintColorLevel1 = ReadNumber(m); };
            case PrinterMeter.PrintColorLevel2:
                return (p, m) => { p.PrintColorLevel2 = ReadNumber(m); };
            case PrinterMeter.PrintColorLevel3:
                return (p, m) => { p.PrintColorLevel3 = ReadNumber(m); };
            case PrinterMeter.PrintImpressionsTotal:
                return (p, m) => { p.PrintImpressionsTotal = ReadNumber(m); };
            case PrinterMeter.PrintColorTotal:
                return (p, m) => { p.PrintColorTotal = ReadNumber(m); };
            case PrinterMeter.PrintBwTotal:
                return (p, m) => { p.PrintBwTotal = ReadNumber(m); };
            case PrinterMeter.PrintBw:
                return (p, m) => { p.PrintBw = ReadNumber(m); };
            case PrinterMeter.CopyTotal:
                return (p, m) => { p.CopyTotal = ReadNumber(m); };
            case PrinterMeter.CopyColor:
                return (p, m) => { p.CopyColor = ReadNumber(m); };
            case PrinterMeter.CopyBw:
                return (p, m) => { p.CopyBw = ReadNumber(m); };
            case PrinterMeter.FaxTotal:
                return (p, m) => { p.FaxTotal = ReadNumber(m); };
            case PrinterMeter.FaxColor:
                return (p, m) => { p.FaxColor = ReadNumber(m); };
            case PrinterMeter.FaxBw:
                return (p, m) => { p.FaxBw = ReadNumber(m); };
            case PrinterMeter.ScanTotal:
                return (p, m) => { p.ScanTotal = ReadNumber(m); };
            case PrinterMeter.ScanColor:
                return (p, m) => { p.ScanColor = ReadNumber(m); };
            case PrinterMeter.ScanBw:
                return (p, m) => { p.ScanBw = ReadNumber(m); };
            case PrinterMeter.TonerLevelBlack:
                // Toner meters keep the responding OID alongside the value by storing a
                // MeterReading<int>, not a bare long.
                return (p, m) => { p.TonerLevelBlack = ReadNumberMeterReading<int>(m); };
            case PrinterMeter.TonerLevelCyan:
                return (p, m) => { p.TonerLevelCyan = ReadNumberMeterReading<int>(m); };
            case PrinterMeter.TonerLevelMagenta:
                return (p, m) => { p.TonerLevelMagenta = ReadNumberMeterReading<int>(m); };
            case PrinterMeter.TonerLevelYellow:
                return (p, m) => { p.TonerLevelYellow = ReadNumberMeterReading<int>(m); };
            case PrinterMeter.Name:
                return (p, m) => { p.Name = ReadText(m); };
            case PrinterMeter.LifeCountA4:
                return (p, m) => { p.LifeCountA4 = ReadNumber(m); };
            case PrinterMeter.LifeCountA3:
                return (p, m) => { p.LifeCountA3 = ReadNumber(m); };
            case PrinterMeter.DuplexTotal:
                return (p, m) => { p.DuplexTotal = ReadNumber(m); };
            case PrinterMeter.DuplexBw:
                return (p, m) => { p.DuplexBw = ReadNumber(m); };
            case PrinterMeter.DuplexColor:
                return (p, m) => { p.DuplexColor = ReadNumber(m); };
            case PrinterMeter.A3PrintTotal:
                return (p, m) => { p.A3PrintTotal = ReadNumber(m); };
            case PrinterMeter.A3PrintBw:
                return (p, m) => { p.A3PrintBw = ReadNumber(m); };
            case PrinterMeter.A3PrintColor:
                return (p, m) => { p.A3PrintColor = ReadNumber(m); };
            case PrinterMeter.A3CopyTotal:
                return (p, m) => { p.A3CopyTotal = ReadNumber(m); };
            case PrinterMeter.A3CopyBw:
                return (p, m) => { p.A3CopyBw = ReadNumber(m); };
            case PrinterMeter.A3CopyColor:
                return (p, m) => { p.A3CopyColor = ReadNumber(m); };
            case PrinterMeter.A5:
                // The A5 meter fills the A5Total property, not a property named A5.
                return (p, m) => { p.A5Total = ReadNumber(m); };
            case PrinterMeter.A5Bw:
                return (p, m) => { p.A5Bw = ReadNumber(m); };
            case PrinterMeter.A5Color:
                return (p, m) => { p.A5Color = ReadNumber(m); };
            case PrinterMeter.TonerMaxCapacityBlack:
                return (p, m) => { p.TonerMaxCapacityBlack = ReadNumberMeterReading<int>(m); };
            case PrinterMeter.TonerMaxCapacityCyan:
                return (p, m) => { p.TonerMaxCapacityCyan = ReadNumberMeterReading<int>(m); };
            case PrinterMeter.TonerMaxCapacityMagenta:
                return (p, m) => { p.TonerMaxCapacityMagenta = ReadNumberMeterReading<int>(m); };
            case PrinterMeter.TonerMaxCapacityYellow:
                return (p, m) => { p.TonerMaxCapacityYellow = ReadNumberMeterReading<int>(m); };
            case PrinterMeter.TonerRemainingPagesBlack:
                return (p, m) => { p.TonerRemainingPagesBlack = ReadNumberMeterReading<int>(m); };
            case PrinterMeter.TonerRemainingPagesCyan:
                return (p, m) => { p.TonerRemainingPagesCyan = ReadNumberMeterReading<int>(m); };
            case PrinterMeter.TonerRemainingPagesMagenta:
                return (p, m) => { p.TonerRemainingPagesMagenta = ReadNumberMeterReading<int>(m); };
            case PrinterMeter.TonerRemainingPagesYellow:
                return (p, m) => { p.TonerRemainingPagesYellow = ReadNumberMeterReading<int>(m); };
            case PrinterMeter.MacAddress:
                // Fails with ArgumentException unless the device returns an octet string.
                return (p, m) => { p.MacAddress = ReadPhysicalAddress(m); };
            case PrinterMeter.PageCount:
                return (p, m) => { p.PageCount = ReadNumber(m); };
            case PrinterMeter.PowerOnCount:
                return (p, m) => { p.PowerOnCount = ReadNumber(m); };
            case PrinterMeter.DeviceStatus:
                return (p, m) => { p.DeviceStatus = ReadNumber(m); };
            case PrinterMeter.PrinterStatus:
                return (p, m) => { p.PrinterStatus = ReadNumber(m); };
            case PrinterMeter.A3FaxBw:
                return (p, m) => { p.A3FaxBw = ReadNumber(m); };
            case PrinterMeter.A3FaxColor:
                return (p, m) => { p.A3FaxColor = ReadNumber(m); };
            case PrinterMeter.A3FaxMonoOr2Color:
                return (p, m) => { p.A3FaxMonoOr2Color = ReadNumber(m); };
            case PrinterMeter.A3ScanBw:
                return (p, m) => { p.A3ScanBw = ReadNumber(m); };
            case PrinterMeter.A3ScanColor:
                return (p, m) => { p.A3ScanColor = ReadNumber(m); };
            case PrinterMeter.A3ScanMonoOr2Color:
                return (p, m) => { p.A3ScanMonoOr2Color = ReadNumber(m); };
            case PrinterMeter.A3CopyMonoOr2Color:
                return (p, m) => { p.A3CopyMonoOr2Color = ReadNumber(m); };
            case PrinterMeter.A3PrintMonoOr2Color:
                return (p, m) => { p.A3PrintMonoOr2Color = ReadNumber(m); };
            case PrinterMeter.ScanFaxBw:
                return (p, m) => { p.ScanFaxBw = ReadNumber(m); };
            case PrinterMeter.ScanFaxColor:
                return (p, m) => { p.ScanFaxColor = ReadNumber(m); };
            case PrinterMeter.ScanFaxMonoOr2Color:
                return (p, m) => { p.ScanFaxMonoOr2Color = ReadNumber(m); };
            case PrinterMeter.PrintMonoOr2Color:
                return (p, m) => { p.PrintMonoOr2Color = ReadNumber(m); };
            case PrinterMeter.CopyMonoOr2Color:
                return (p, m) => { p.CopyMonoOr2Color = ReadNumber(m); };
            case PrinterMeter.FaxMonoOr2Color:
                return (p, m) => { p.FaxMonoOr2Color = ReadNumber(m); };
            case PrinterMeter.ScanMonoOr2Color:
                return (p, m) => { p.ScanMonoOr2Color = ReadNumber(m); };
            case PrinterMeter.Custom1Bw:
                return (p, m) => { p.Custom1Bw = ReadNumber(m); };
            case PrinterMeter.Custom12Color:
                return (p, m) => { p.Custom12Color = ReadNumber(m); };
            case PrinterMeter.Custom1Color:
                return (p, m) => { p.Custom1Color = ReadNumber(m); };
            case PrinterMeter.Custom1Total:
                return (p, m) => { p.Custom1Total = ReadNumber(m); };
            case PrinterMeter.Custom2Bw:
                return (p, m) => { p.Custom2Bw = ReadNumber(m); };
            case PrinterMeter.Custom22Color:
                return (p, m) => { p.Custom22Color = ReadNumber(m); };
            case PrinterMeter.Custom2Color:
                return (p, m) => { p.Custom2Color = ReadNumber(m); };
            case PrinterMeter.Custom2Total:
                return (p, m) => { p.Custom2Total = ReadNumber(m); };
            case PrinterMeter.A3DuplexBw:
                return (p, m) => { p.A3DuplexBw = ReadNumber(m); };
            case PrinterMeter.A3DuplexColor:
                return (p, m) => { p.A3DuplexColor = ReadNumber(m); };
            case PrinterMeter.FaxSent:
                return (p, m) => { p.FaxSent = ReadNumber(m); };
            case PrinterMeter.PrintedAreaM2:
                return (p, m) => { p.PrintedAreaM2 = ReadNumber(m); };
            case PrinterMeter.PrintedAreaIn2:
                return (p, m) => { p.PrintedAreaIn2 = ReadNumber(m); };
            case PrinterMeter.A3SimplexBw:
                return (p, m) => { p.A3SimplexBw = ReadNumber(m); };
            case PrinterMeter.A3SimplexColor:
                return (p, m) => { p.A3SimplexColor = ReadNumber(m); };
            case PrinterMeter.A4SimplexBw:
                return (p, m) => { p.A4SimplexBw = ReadNumber(m); };
            case PrinterMeter.A4SimplexColor:
                return (p, m) => { p.A4SimplexColor = ReadNumber(m); };
            case PrinterMeter.A4DuplexBw:
                return (p, m) => { p.A4DuplexBw = ReadNumber(m); };
            case PrinterMeter.A4DuplexColor:
                return (p, m) => { p.A4DuplexColor = ReadNumber(m); };
            case PrinterMeter.EngineLifecount:
                return (p, m) => { p.EngineLifecount = ReadNumber(m); };
            case PrinterMeter.EngineBw:
                return (p, m) => { p.EngineBw = ReadNumber(m); };
            case PrinterMeter.EngineColor:
                return (p, m) => { p.EngineColor = ReadNumber(m); };
            case PrinterMeter.Firmware:
                return (p, m) => { p.Firmware = ReadText(m); };
            default:
                // Unsupported meters are logged once, when the query is built; the no-op delegate
                // then lets each Update run the query and report success without storing anything.
                Log.Error($"{meter} is not valid for Oid Query task");
                return (p, m) => { };
        }
    }

    /// <summary>
    /// Passes when no matcher is configured, or when the regex finds a case-insensitive match
    /// anywhere in the model. For example, "abc" matches "XABC-1" unless the pattern is anchored. A
    /// null model makes Regex.IsMatch throw ArgumentNullException, which Update catches.
    /// </summary>
    protected bool ModelMatcherPasses(PrinterPollResult printer) {
        if (ModelMatcher != null && !Regex.IsMatch(printer.Model, ModelMatcher, RegexOptions.IgnoreCase)) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true after a successful query and store, returns a model-dependent flag when the
    /// model check skips the query, and rethrows any query or parse failure after logging it.
    /// </summary>
    public bool Update(PrinterPollResult printer, SnmpCredentials printerCredentials) {
        ISnmpMessage response = null;
        try {
            try {
                if (!ModelMatcherPasses(printer)) {
                    _eventLog.EventWarning(Name, Type, Oid, $"Model {printer.Model} does not match {ModelMatcher}, skipped");
                    // Skipping counts as handled only when the model is empty or whitespace. For
                    // example, a model "" that the regex does not match returns true, while
                    // "XYZ-9" returns false.
                    return string.IsNullOrWhiteSpace(printer.Model);
                }
            } catch (Exception e) {
                Log.Error("Error in matcher: " + e.Message, e);
                _eventLog.EventError(Name, Type, Oid, "Error in matcher: " + e.Message);
            }

            // Runs after the model check but before the query, so the totals flag is recorded even
            // when the query or parsing then fails.
            IncludeInTotalsSetter?.Invoke(printer, IncludeInTotals); //important: must always be here
            try {
                // The factory receives the printer's credentials and the value 2500, and the query
                // asks only for this task's OID.
                response = _snmpQueryFactory.Create(printerCredentials, 2500).Query(Oid);
                // Parsing errors from the readers surface here and reach the same catch as network
                // failures.
                Setter.Invoke(printer, response);
            } catch (Exception e) {
                // If Create or Query threw, response is still null when it is formatted into this
                // message.
                ExceptionHelper.LogException(Log, $"Querying OID value has failed: {this}, variables:[{response.FormatVariables(";")}]", e);

                _eventLog.EventWarning(Name, Type, Oid, "Error querying oid: " + e.Message);
                // The rethrow reaches the outer catch, so one failure produces a warning event and
                // then an error event.
                throw;
            }

            // Reached only when both the query and the setter succeeded; the formatted variables
            // show the raw returned value.
            Log.Info($"Query successfull value has finished: {this}, value:{response.FormatVariables(";")}");

            _eventLog.EventSuccess(Name, Type, Oid, "Query successfull, value: " + response.FormatVariables(";"));
            return true;
        } catch (Exception e) {
            ExceptionHelper.LogException(Log, $"Querying OID value has failed: {this}, variables:[{response.FormatVariables(";")}]", e);

            _eventLog.EventError(Name, Type, Oid, "Error querying oid: " + e.Message);
            throw;
        }
    }

    /// <summary>
    /// Used in log and exception messages to identify the task by name and OID.
    /// </summary>
    public override string ToString() {
        return $"MeterFromOid: [{Name}: {Oid}]";
    }
}
