/*
 * Divides one configured meter of a printer poll result by a configured argument, as one query in
 * the polling work. The constructor accepts only ModifyValue tasks, reads the meter and argument
 * text from their config, and picks a setter delegate for that meter once. Each Update call runs
 * that setter on the given result, which reads the current meter value, divides it by the parsed
 * argument and writes the quotient back. It then records a success or error event in the event log
 * and rethrows any failure to the caller.
 */
using System;
using System.Reflection;
using log4net;
using GartaRa.Data.CollectedData;
using Server.Data.PollTasks;
using Server.Data.PollTasks.Config;

namespace GartaRa.SnmpService.Manager.Polling.Queries;

public class MeterFromModifyValue : IPollQuery
{
    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Receives the success or error events written by Update, labelled with Name, Type and the
    /// argument text.
    /// </summary>
    private readonly EventLog _eventLog;

    /// <summary>
    /// Raw divisor text from the config; it is stored unparsed and ReadDivideBy parses it again on
    /// each update.
    /// </summary>
    protected readonly string ModifyArgumentValue;
    protected readonly string Name;
    protected readonly string Type;
    protected readonly Action<PrinterPollResult, string> Setter;

    public MeterFromModifyValue(EventLog eventLog, PollTaskDefinition task)
    {
        _eventLog = eventLog;
        // Only ModifyValue tasks carry a ModifyValueConfig, so any other task type is rejected before
        // the config is read.
        if (task.Type != PollTaskType.ModifyValue)
        {
            throw new ArgumentException();
        }
        var config = task.GetConfig<ModifyValueConfig>();

        // Falls back to the meter's enum name when the task has no title, so events and log lines
        // still get a label.
        Name = task.Title ?? config.Meter.ToString();
        // Given the type check above, this is always the text of PollTaskType.ModifyValue.
        Type = $"{task.Type}";
        ModifyArgumentValue = config.ModifyArgumentValue;
        // The setter is resolved once here, so every later Update on this instance works on the
        // same meter field.
        Setter = SetterForField(config.Meter);
    }

    protected long? ReadDivideBy(string argument, long? value)
    {
        // The argument is parsed on every call. If it does not parse, divisor stays 0, so a non-null
        // value makes DivRem throw DivideByZeroException; Update logs that, records an error event
        // and rethrows it.
        var result = value;
        long.TryParse(argument, out var divisor);

        // A null meter stays null whatever the argument is, so a bad argument causes no error for
        // it.
        if (value != null)
        {
            // DivRem truncates toward zero and drops the remainder: argument "1000" with value
            // 123456 gives 123, and with value -1500 gives -1.
            result = Math.DivRem((long)value, divisor, out _);
        }

        return result;
    }

    protected Action<PrinterPollResult, string> SetterForField(PrinterMeter meter)
    {
        // Each returned delegate reads one field of the result and writes back the divided value,
        // so calling it twice on the same result object divides twice; meters without a case here
        // get a delegate that does nothing.
        switch (meter)
        {
            case PrinterMeter.PrintTotal:
                return (p, m) => p.PrintTotal = ReadDivideBy(m, p.PrintTotal);
            case PrinterMeter.PrintColor:
                return (p, m) => p.PrintColor = ReadDivideBy(m, p.PrintColor);
            case PrinterMeter.PrintBw:
                return (p, m) => p.PrintBw = ReadDivideBy(m, p.PrintBw);
            case PrinterMeter.CopyTotal:
                return (p, m) => p.CopyTotal = ReadDivideBy(m, p.CopyTotal);
            case PrinterMeter.CopyColor:
                return (p, m) => p.CopyColor = ReadDivideBy(m, p.CopyColor);
            case PrinterMeter.CopyBw:
                return (p, m) => p.CopyBw = ReadDivideBy(m, p.CopyBw);
            case PrinterMeter.FaxTotal:
                return (p, m) => p.FaxTotal = ReadDivideBy(m, p.FaxTotal);
            case PrinterMeter.FaxColor:
                return (p, m) => p.FaxColor = ReadDivideBy(m, p.FaxColor);
            case PrinterMeter.FaxBw:
                return (p, m) => p.FaxBw = ReadDivideBy(m, p.FaxBw);
            case PrinterMeter.ScanTotal:
                return (p, m) => p.ScanTotal = ReadDivideBy(m, p.ScanTotal);
            case PrinterMeter.ScanColor:
                return (p, m) => p.ScanColor = ReadDivideBy(m, p.ScanColor);
            case PrinterMeter.ScanBw:
                return (p, m) => p.ScanBw = ReadDivideBy(m, p.ScanBw);
            case PrinterMeter.TotalReceiveSMB:
                // These receive and life meters map to a delegate that does nothing, so the result
                // is left as it is and Update still reports success.
                return (p, m) => { };
            case PrinterMeter.RecieveSMBBlackAndWhite:
                return (p, m) => { };
            case PrinterMeter.ReceiveSMBColor:
                return (p, m) => { };
            case PrinterMeter.Life:
                return (p, m) => { };
            case PrinterMeter.LifeCountA4:
                return (p, m) => p.LifeCountA4 = ReadDivideBy(m, p.LifeCountA4);
            case PrinterMeter.LifeCountA3:
                return(p, m) => p.LifeCountA3 = ReadDivideBy(m, p.LifeCountA3);
            case PrinterMeter.DuplexTotal:
                return (p, m) => p.DuplexTotal = ReadDivideBy(m, p.DuplexTotal);
            case PrinterMeter.DuplexBw:
                return (p, m) => p.DuplexBw = ReadDivideBy(m, p.DuplexBw);
            case PrinterMeter.DuplexColor:
                return (p, m) => p.DuplexColor = ReadDivideBy(m, p.DuplexColor);
            case PrinterMeter.A3PrintTotal:
                return (p, m) => p.A3PrintTotal = ReadDivideBy(m, p.A3PrintTotal);
            case PrinterMeter.A3PrintBw:
                return (p, m) => p.A3PrintBw = ReadDivideBy(m, p.A3PrintBw);
            case PrinterMeter.A3PrintColor:
                return (p, m) => p.A3PrintColor = ReadDivideBy(m, p.A3PrintColor);
            case PrinterMeter.A3CopyTotal:
                return (p, m) => p.A3CopyTotal = ReadDivideBy(m, p.A3CopyTotal);
            case PrinterMeter.A3CopyBw:
                return (p, m) => p.A3CopyBw = ReadDivideBy(m, p.A3CopyBw);
            case PrinterMeter.A3CopyColor:
                return (p, m) => p.A3CopyColor = ReadDivideBy(m, p.A3CopyColor);
            case PrinterMeter.A5:
                // The A5 meter writes to the A5Total field.
                return (p, m) => p.A5Total = ReadDivideBy(m, p.A5Total);
            case PrinterMeter.A5Bw:
                return (p, m) => p.A5Bw = ReadDivideBy(m, p.A5Bw);
            case PrinterMeter.A5Color:
                return (p, m) => p.A5Color = ReadDivideBy(m, p.A5Color);
            case PrinterMeter.MaintenanceCountA3:
                // The maintenance counters are likewise left unchanged by their delegates.
                return (p, m) => { };
            case PrinterMeter.MaintenanceCountPrints:
                return (p, m) => { };
            case PrinterMeter.MaintenanceCountDeveloperUnit:
                return (p, m) => { };
            case PrinterMeter.MaintenanceCopiesCount:
                return (p, m) => { };
            case PrinterMeter.MaintenanceCopiesCountA3:
                return (p, m) => { };
            case PrinterMeter.MaintenanceFaxForwardCount:
                return (p, m) => { };
            case PrinterMeter.MaintenanceFaxTxCount:
                return (p, m) => { };
            case PrinterMeter.MaintenanceNetworkScanCount:
                return (p, m) => { };
            case PrinterMeter.MaintenanceUsbMemoryScanCount:
                return (p, m) => { };
            case PrinterMeter.PageCount:
                return (p, m) => p.PageCount = ReadDivideBy(m, p.PageCount);
            case PrinterMeter.PowerOnCount:
                return (p, m) => p.PowerOnCount = ReadDivideBy(m, p.PowerOnCount);
            default:
                // An unlisted meter is logged here once, at construction, and then ignored on
                // every update without further logging.
                Log.Error("Cannot get setter for field of type meter");
                return (p, m) => { };
        }
    }

    /// <summary>
    /// Returns true only on success; a failure is thrown, never returned as false.
    /// </summary>
    public bool Update(PrinterPollResult printer, SnmpCredentials printerCredentials)
    {
        try
        {
            try
            {
                Setter(printer, ModifyArgumentValue);
            }
            catch (Exception)
            {
                // Logs with this instance's ToString text and rethrows to the outer handler, which
                // records the error event.
                Log.Error($"Modifying value {this} failed");
                throw;
            }
            // If recording the success event throws, the outer catch also records an error event
            // before rethrowing.
            _eventLog.EventSuccess(Name, Type, ModifyArgumentValue, "ModifyValue Successful, argument: " + ModifyArgumentValue);
            return true;
        }
        catch (Exception ex)
        {
            _eventLog.EventError(Name, Type, ModifyArgumentValue, "Error Modifying value: " + ex.Message);
            throw;
        }
    }

    public override string ToString()
    {
        // Used in the failure log line to identify the query by its name and argument.
        return $"ModifyValue: [{Name} / {ModifyArgumentValue}]";
    }
}
