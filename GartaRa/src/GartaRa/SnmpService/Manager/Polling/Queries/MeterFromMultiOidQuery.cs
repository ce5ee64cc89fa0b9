/*
 * Sums one printer meter over several SNMP OIDs. The constructor turns a poll task definition of
 * the multi-OID sum type into a list of OIDs, an optional model regex and a setter picked by meter
 * kind. Update first checks the printer model against the regex, then queries each OID in turn.
 * Each numeric reply is added into the chosen PrinterPollResult field and into a running sum that
 * is only logged. ReadNumber turns the first variable of each reply into a long and is called both
 * by the setter and by Update. A failure on one OID is logged and skipped, so the other OIDs still
 * count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using GartaRa.Data.CollectedData;
using log4net;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Server.Data.PollTasks;
using Server.Data.PollTasks.Config;

namespace GartaRa.SnmpService.Manager.Polling.Queries;

/// <summary>
/// All fields are readonly and Update keeps its working state in locals, so an instance holds
/// nothing that changes between calls; each call writes only into the PrinterPollResult it is
/// given.
/// </summary>
public class MeterFromMultiOidQuery : IPollQuery
{
    /// <summary>
    /// Static logger named after the declaring type, used for diagnostic entries apart from the
    /// per-task _eventLog.
    /// </summary>
    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType);

    /// <summary>
    /// Builds a fresh SNMP query object for every OID in Update, from the credentials passed to
    /// that call.
    /// </summary>
    private readonly ISnmpQueryFactory _snmpQueryFactory;
    /// <summary>
    /// Receives per-task success, warning and error entries labelled with Name, Type and the OID
    /// text.
    /// </summary>
    private readonly EventLog _eventLog;

    /// <summary>
    /// The OIDs whose replies are summed, queried in config order.
    /// </summary>
    protected readonly IEnumerable<ObjectIdentifier> Oids;
    /// <summary>
    /// Task title when set, otherwise the meter enum name; used as the event label and inside
    /// ToString.
    /// </summary>
    protected readonly string? Name;
    /// <summary>
    /// Always the text of PollTaskType.MeterFromMultiOidSum, because the constructor rejects every
    /// other type.
    /// </summary>
    protected readonly string Type;
    /// <summary>
    /// Optional regex matched case-insensitively against the printer model; null turns the check
    /// off.
    /// </summary>
    protected readonly string? ModelMatcher;
    /// <summary>
    /// Adds one reply's number onto the configured meter field; built once by SetterForField.
    /// </summary>
    protected readonly Action<PrinterPollResult, ISnmpMessage> Setter;

    /// <summary>
    /// Reads MeterFromMultiOidConfig from the task and fixes all per-task values; no device is
    /// contacted here.
    /// </summary>
    public MeterFromMultiOidQuery(ISnmpQueryFactory snmpQueryFactory, EventLog eventLog, PollTaskDefinition task)
    {
        // Any other task type throws an ArgumentException with no message, before any field is
        // assigned.
        if (task.Type != PollTaskType.MeterFromMultiOidSum)
            throw new ArgumentException();

        _snmpQueryFactory = snmpQueryFactory;
        _eventLog = eventLog;

        var config = task.GetConfig<MeterFromMultiOidConfig>();

        // Select is deferred, so no list is stored: each enumeration, in Update's loop and in
        // every OidsToString call, builds new ObjectIdentifier instances from the config strings.
        // Any exception from parsing a string therefore surfaces when the sequence is enumerated,
        // not in the constructor.
        Oids = config.Oids.Select(x => new ObjectIdentifier(x));
        ModelMatcher = config.ModelMatcher;

        // Example: with no title and Meter set to PrintTotal, Name becomes "PrintTotal".
        this.Name = task.Title ?? config.Meter.ToString();
        Type = task.Type.ToString();
        
        // Resolved once. An unsupported meter yields a no-op setter and logs its error here at
        // construction, not on each poll.
        Setter = SetterForField(config.Meter);
    }

    /// <summary>
    /// Only the first variable binding of the reply is read; further bindings are ignored, and an
    /// empty list makes First throw InvalidOperationException.
    /// </summary>
    protected long ReadNumber(ISnmpMessage message)
    {
        var variable = message.Pdu().Variables.First();

        switch (variable.Data.TypeCode)
        {
            // Counter32 and Gauge32 are unsigned 32-bit values, so widening them to long loses
            // nothing.
            case SnmpType.Counter32:
                return ((Counter32) variable.Data).ToUInt32();
            case SnmpType.Gauge32:
                return ((Gauge32) variable.Data).ToUInt32();
            case SnmpType.Counter64:
                return (long) ((Counter64) variable.Data).ToUInt64();
            case SnmpType.Integer32:
                // Integer32 is signed, so a negative device value lowers both the meter field and
                // the sum.
                return ((Integer32) variable.Data).ToInt32();
            case SnmpType.OctetString:
                // String replies are decoded as ASCII and must hold a whole decimal integer within
                // int range. int.TryParse with default styles accepts surrounding whitespace and a
                // leading sign, so " 1200" gives 1200, while "1,200" or "12.0" throws.
                string text = ((OctetString) variable.Data).ToString(Encoding.ASCII);
                int number;
                if (int.TryParse(text, out number))
                    return number;
                else
                    throw new ArgumentException($"Expected number for {this}, found string '{text}'");
            default:
                // Any other type, such as Null or NoSuchObject, is rejected with its type code in
                // the message.
                throw new ArgumentException($"Expected number for {this}, found value of type {variable.Data.TypeCode}");
        }
    }
    
    /// <summary>
    /// Every branch returns a closure of the same shape: read the target field, treat null as 0,
    /// add ReadNumber of the message, and store the result back. Because it adds rather than
    /// assigns, values pile up across OIDs and on top of whatever the field already held. Example:
    /// the field starts null and two OIDs answer 100 then 250, so the field ends at 350.
    /// </summary>
    protected Action<PrinterPollResult, ISnmpMessage> SetterForField(PrinterMeter meter)
    {
        switch (meter)
        {
            case PrinterMeter.PrintTotal:
                // ReadNumber runs before the assignment, so when parsing throws, the field keeps
                // its earlier value.
                return (PrinterPollResult p, ISnmpMessage m) => p.PrintTotal =
                    p.PrintTotal.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.BwTotal:
                return (PrinterPollResult p, ISnmpMessage m) => p.BwTotal =
                    p.BwTotal.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.ColorTotal:
                return (PrinterPollResult p, ISnmpMessage m) => p.ColorTotal =
                    p.ColorTotal.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.PrintColor:
                return (PrinterPollResult p, ISnmpMessage m) => p.PrintColor =
                    p.PrintColor.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.PrintBwImpressions:
                return (PrinterPollResult p, ISnmpMessage m) => p.PrintBwImpressions =
                    p.PrintBwImpressions.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.PrintColorLevel1:
                return (PrinterPollResult p, ISnmpMessage m) => p.PrintColorLevel1 =
                    p.PrintColorLevel1.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.PrintColorLevel2:
                return (PrinterPollResult p, ISnmpMessage m) => p.PrintColorLevel2 =
                    p.PrintColorLevel2.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.PrintColorLevel3:
                return (PrinterPollResult p, ISnmpMessage m) => p.PrintColorLevel3 =
                    p.PrintColorLevel3.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.PrintImpressionsTotal:
                return (PrinterPollResult p, ISnmpMessage m) => p.PrintImpressionsTotal =
                    p.PrintImpressionsTotal.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.PrintColorTotal:
                return (PrinterPollResult p, ISnmpMessage m) => p.PrintColorTotal =
                    p.PrintColorTotal.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.PrintBwTotal:
                return (PrinterPollResult p, ISnmpMessage m) => p.PrintBwTotal =
                    p.PrintBwTotal.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.PrintBw:
                return (PrinterPollResult p, ISnmpMessage m) => p.PrintBw =
                    p.PrintBw.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.CopyTotal:
                return (PrinterPollResult p, ISnmpMessage m) => p.CopyTotal =
                    p.CopyTotal.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.CopyColor:
                return (PrinterPollResult p, ISnmpMessage m) => p.CopyColor =
                    p.CopyColor.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.CopyBw:
                return (PrinterPollResult p, ISnmpMessage m) => p.CopyBw =
                    p.CopyBw.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.FaxTotal:
                return (PrinterPollResult p, ISnmpMessage m) => p.FaxTotal =
                    p.FaxTotal.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.FaxColor:
                return (PrinterPollResult p, ISnmpMessage m) => p.FaxColor =
                    p.FaxColor.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.FaxBw:
                return (PrinterPollResult p, ISnmpMessage m) => p.FaxBw =
                    p.FaxBw.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.ScanTotal:
                return (PrinterPollResult p, ISnmpMessage m) => p.ScanTotal =
                    p.ScanTotal.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.ScanColor:
                return (PrinterPollResult p, ISnmpMessage m) => p.ScanColor =
                    p.ScanColor.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.ScanBw:
                return (PrinterPollResult p, ISnmpMessage m) => p.ScanBw =
                    p.ScanBw.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.LifeCountA4:
                return (PrinterPollResult p, ISnmpMessage m) => p.LifeCountA4 =
                    p.LifeCountA4.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.LifeCountA3:
                return (PrinterPollResult p, ISnmpMessage m) => p.LifeCountA3 =
                    p.LifeCountA3.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.DuplexTotal:
                return (PrinterPollResult p, ISnmpMessage m) => p.DuplexTotal =
                    p.DuplexTotal.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.DuplexBw:
                return (PrinterPollResult p, ISnmpMessage m) => p.DuplexBw =
                    p.DuplexBw.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.DuplexColor:
                return (PrinterPollResult p, ISnmpMessage m) => p.DuplexColor =
                    p.DuplexColor.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A3PrintTotal:
                return (PrinterPollResult p, ISnmpMessage m) => p.A3PrintTotal =
                    p.A3PrintTotal.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A3PrintBw:
                return (PrinterPollResult p, ISnmpMessage m) => p.A3PrintBw =
                    p.A3PrintBw.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A3PrintColor:
                return (PrinterPollResult p, ISnmpMessage m) => p.A3PrintColor =
                    p.A3PrintColor.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A3CopyTotal:
                return (PrinterPollResult p, ISnmpMessage m) => p.A3CopyTotal =
                    p.A3CopyTotal.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A3CopyBw:
                return (PrinterPollResult p, ISnmpMessage m) => p.A3CopyBw =
                    p.A3CopyBw.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A3CopyColor:
                return (PrinterPollResult p, ISnmpMessage m) => p.A3CopyColor =
                    p.A3CopyColor.GetValueOrDefault() + ReadNumber(m);
            // PrinterMeter.A5 writes the A5Total property; it is the one case whose enum name and
            // property name differ.
            case PrinterMeter.A5:
                return (PrinterPollResult p, ISnmpMessage m) => p.A5Total =
                    p.A5Total.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A5Bw:
                return (PrinterPollResult p, ISnmpMessage m) => p.A5Bw =
                    p.A5Bw.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A5Color:
                return (PrinterPollResult p, ISnmpMessage m) => p.A5Color =
                    p.A5Color.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.PageCount:
                return (PrinterPollResult p, ISnmpMessage m) => p.PageCount =
                    p.PageCount.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A3FaxBw:
                return (PrinterPollResult p, ISnmpMessage m) => p.A3FaxBw =
                    p.A3FaxBw.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A3FaxColor:
                return (PrinterPollResult p, ISnmpMessage m) => p.A3FaxColor =
                    p.A3FaxColor.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A3FaxMonoOr2Color:
                return (PrinterPollResult p, ISnmpMessage m) => p.A3FaxMonoOr2Color =
                    p.A3FaxMonoOr2Color.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A3ScanBw:
                return (PrinterPollResult p, ISnmpMessage m) => p.A3ScanBw =
                    p.A3ScanBw.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A3ScanColor:
                return (PrinterPollResult p, ISnmpMessage m) => p.A3ScanColor =
                    p.A3ScanColor.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A3ScanMonoOr2Color:
                return (PrinterPollResult p, ISnmpMessage m) => p.A3ScanMonoOr2Color =
                    p.A3ScanMonoOr2Color.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A3CopyMonoOr2Color:
                return (PrinterPollResult p, ISnmpMessage m) => p.A3CopyMonoOr2Color =
                    p.A3CopyMonoOr2Color.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A3PrintMonoOr2Color:
                return (PrinterPollResult p, ISnmpMessage m) => p.A3PrintMonoOr2Color =
                    p.A3PrintMonoOr2Color.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.ScanFaxBw:
                return (PrinterPollResult p, ISnmpMessage m) => p.ScanFaxBw =
                    p.ScanFaxBw.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.ScanFaxColor:
                return (PrinterPollResult p, ISnmpMessage m) => p.ScanFaxColor =
                    p.ScanFaxColor.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.ScanFaxMonoOr2Color:
                return (PrinterPollResult p, ISnmpMessage m) => p.ScanFaxMonoOr2Color =
                    p.ScanFaxMonoOr2Color.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.PrintMonoOr2Color:
                return (PrinterPollResult p, ISnmpMessage m) => p.PrintMonoOr2Color =
                    p.PrintMonoOr2Color.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.CopyMonoOr2Color:
                return (PrinterPollResult p, ISnmpMessage m) => p.CopyMonoOr2Color =
                    p.CopyMonoOr2Color.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.FaxMonoOr2Color:
                return (PrinterPollResult p, ISnmpMessage m) => p.FaxMonoOr2Color =
                    p.FaxMonoOr2Color.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.ScanMonoOr2Color:
                return (PrinterPollResult p, ISnmpMessage m) => p.ScanMonoOr2Color =
                    p.ScanMonoOr2Color.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.Custom1Bw:
                return (PrinterPollResult p, ISnmpMessage m) => p.Custom1Bw =
                    p.Custom1Bw.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.Custom12Color:
                return (PrinterPollResult p, ISnmpMessage m) => p.Custom12Color =
                    p.Custom12Color.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.Custom1Color:
                return (PrinterPollResult p, ISnmpMessage m) => p.Custom1Color =
                    p.Custom1Color.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.Custom1Total:
                return (PrinterPollResult p, ISnmpMessage m) => p.Custom1Total =
                    p.Custom1Total.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.Custom2Bw:
                return (PrinterPollResult p, ISnmpMessage m) => p.Custom2Bw =
                    p.Custom2Bw.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.Custom22Color:
                return (PrinterPollResult p, ISnmpMessage m) => p.Custom22Color =
                    p.Custom22Color.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.Custom2Color:
                return (PrinterPollResult p, ISnmpMessage m) => p.Custom2Color =
                    p.Custom2Color.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.Custom2Total:
                return (PrinterPollResult p, ISnmpMessage m) => p.Custom2Total =
                    p.Custom2Total.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A3DuplexBw:
                return (PrinterPollResult p, ISnmpMessage m) => p.A3DuplexBw =
                    p.A3DuplexBw.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A3DuplexColor:
                return (PrinterPollResult p, ISnmpMessage m) => p.A3DuplexColor =
                    p.A3DuplexColor.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.FaxSent:
                return (PrinterPollResult p, ISnmpMessage m) => p.FaxSent =
                    p.FaxSent.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.PrintedAreaM2:
                return (PrinterPollResult p, ISnmpMessage m) => p.PrintedAreaM2 =
                    p.PrintedAreaM2.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.PrintedAreaIn2:
                return (PrinterPollResult p, ISnmpMessage m) => p.PrintedAreaIn2 =
                    p.PrintedAreaIn2.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A3SimplexBw:
                return (PrinterPollResult p, ISnmpMessage m) => p.A3SimplexBw =
                    p.A3SimplexBw.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A3SimplexColor:
                return (PrinterPollResult p, ISnmpMessage m) => p.A3SimplexColor =
                    p.A3SimplexColor.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A4SimplexBw:
                return (PrinterPollResult p, ISnmpMessage m) => p.A4SimplexBw =
                    p.A4SimplexBw.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A4SimplexColor:
                return (PrinterPollResult p, ISnmpMessage m) => p.A4SimplexColor =
                    p.A4SimplexColor.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A4DuplexBw:
                return (PrinterPollResult p, ISnmpMessage m) => p.A4DuplexBw =
                    p.A4DuplexBw.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.A4DuplexColor:
                return (PrinterPollResult p, ISnmpMessage m) => p.A4DuplexColor =
                    p.A4DuplexColor.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.EngineLifecount:
                return (PrinterPollResult p, ISnmpMessage m) => p.EngineLifecount =
                    p.EngineLifecount.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.EngineBw:
                return (PrinterPollResult p, ISnmpMessage m) => p.EngineBw =
                    p.EngineBw.GetValueOrDefault() + ReadNumber(m);
            case PrinterMeter.EngineColor:
                return (PrinterPollResult p, ISnmpMessage m) => p.EngineColor =
                    p.EngineColor.GetValueOrDefault() + ReadNumber(m);
            // Any meter value not listed above ends here.
            default:
                Log.Error($"{meter} is not valid for MultiOid Query task");
                // The no-op keeps Update working: OIDs are still queried and summed into the log
                // message, but no field of the result changes.
                return (PrinterPollResult p, ISnmpMessage m) => { };
        }
    }

    /// <summary>
    /// With a null ModelMatcher everything passes. Regex.IsMatch throws ArgumentNullException for a
    /// null model and ArgumentException for an invalid pattern. Neither is caught here; Update's
    /// inner catch handles both. Example: the pattern "^abc" matches the model "ABC-200" because
    /// case is ignored.
    /// </summary>
    protected bool ModelMatcherPasses(PrinterPollResult printer)
    {
        if (ModelMatcher == null) 
            return true;

        if (!Regex.IsMatch(printer.Model, ModelMatcher, RegexOptions.IgnoreCase))
            return false;
        
        return true;
    }
    
    /// <summary>
    /// Returns false only when the model check fails and the model is not blank. Every other
    /// completed path returns true, even if every OID failed. Exceptions that escape the outer try
    /// are logged and rethrown.
    /// </summary>
    public bool Update(PrinterPollResult printer, SnmpCredentials printerCredentials)
    {
        // Built once and reused as the label of every event entry in this call.
        var oidsText = OidsToString();

        try
        {
            // Errors from the model check are logged and then ignored, so querying goes on as if
            // the model had matched. A null Model or an invalid pattern still leads to every OID
            // being queried.
            try
            {
                if (!ModelMatcherPasses(printer))
                {
                    _eventLog.EventWarning(Name, Type, oidsText, $"Model {printer.Model} does not match {ModelMatcher}, skipped");
                    // A non-matching model that is empty or whitespace still reports true, and any
                    // other mismatch reports false. In both cases no OID is queried.
                    return String.IsNullOrWhiteSpace(printer.Model);
                }
            }
            catch (Exception e)
            {
                _eventLog.EventError(Name, Type, oidsText, $"Error in matcher: {e.Message}");
            }
            
            // Collects the raw formatted replies, each prefixed with "||", for the final log
            // message.
            var variables = new StringBuilder();
            // Running total across OIDs, kept only for the log message; the field on printer is
            // summed separately through Setter.
            long sum = 0;

            foreach (var oid in Oids)
            {
                ISnmpMessage? message = null;
                try
                {
                    // A new query object is made per OID from the printer credentials, with 2500
                    // as the second argument to Create.
                    message = _snmpQueryFactory.Create(printerCredentials, 2500).Query(oid);
                    // Appended before parsing, so a reply that later fails ReadNumber still shows
                    // in the summary text.
                    variables.Append($"||{message.FormatVariables(";")}");
                    // Setter runs before the sum is updated. If ReadNumber throws inside it,
                    // neither the field nor sum changes and the success entry is skipped.
                    // ReadNumber parses each reply twice, once here and once for sum, and both
                    // calls see the same value.
                    Setter(printer, message);
                    sum += ReadNumber(message);
                    _eventLog.EventSuccess(Name, Type, oidsText, $"Single query successfull, value: {message.FormatVariables(";")}");
                }
                catch (Exception e)
                {
                    // Per-OID failures, whether from the query or from parsing, are logged with
                    // whatever reply came back. When the query itself failed, message is null and
                    // the brackets stay empty. The loop then moves on to the next OID.
                    Log.LogException($"Querying multi OID value has failed: {this}, variables:" +
                                     $"[{message?.FormatVariables(";")}]", e);
                    // This entry is labelled with the single failing oid rather than the whole
                    // list.
                    _eventLog.EventWarning(Name, Type, oid, $"Failed to query: {e.Message}");

                }
            }

            // Example: two OIDs answering 100 and 250 give a sum of 350 and variables "||<first
            // reply>||<second reply>".
            var logMessage = $"Querying multi OIDs value has finished: {this}, values sum: {sum} variables:" +
                             $"[{variables}] oids:[{oidsText}]";
            
            Log.Info(logMessage);
            _eventLog.EventSuccess(Name, Type, oidsText, logMessage);
            // Reached even when some or all OIDs failed.
            return true;
        }
        catch (Exception e)
        {
            // Only failures outside the per-OID and matcher handlers land here, such as an
            // exception thrown by an event log or logger call. They are written to both sinks and
            // then rethrown to the caller.
            Log.LogException($"Error querying oids: {this} oids: {oidsText}", e);
            _eventLog.EventError(Name, Type, oidsText, $"Error querying oid: {e.Message}");
            throw;
        }
    }

    /// <summary>
    /// Yields "Type: [Name: oid1;oid2]", e.g. "MeterFromMultiOidSum: [PrintTotal: a;b]" for an
    /// untitled task; used in log lines and in ReadNumber's exception messages.
    /// </summary>
    public override string ToString()
        => $"{Type}: [{Name}: {OidsToString()}]";

    /// <summary>
    /// Enumerates Oids again on every call, rebuilding the identifiers from config, and joins them
    /// with semicolons in config order.
    /// </summary>
    private string OidsToString()
        => string.Join(";", Oids.Select(x => x.ToString()));
}
