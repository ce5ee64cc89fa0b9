/*
 * Writes one configured value into a single meter field of a printer poll result, in place of a
 * value read from the device. The constructor checks that the task is a force-value task, reads
 * its ForceValueConfig, and uses SetterForField to pick one delegate for the configured meter.
 * That delegate and the raw string are kept in fields, so the constructor must have run before
 * Update. Each Update call runs the stored setter on the given result, records success or error in
 * the shared EventLog, and rethrows any failure. ReadNumber and ReadBool turn the string into a
 * number or flag, falling back to 0 or false.
 */
using System;
using System.Net.NetworkInformation;
using GartaRa.Data.CollectedData;
using GartaRa.SnmpService.Manager.Polling;
using Server.Data;
using Server.Data.PollTasks;
using Server.Data.PollTasks.Config;

namespace GartaRa.SnmpService.Manager.Polling.Queries
{
    /// <summary>
    /// A poll query that takes no data from the printer: the value comes only from the task
    /// configuration, so every Update writes the same value.
    /// </summary>
    public class MeterFromForceValue : IPollQuery
    {
        /// <summary>
        /// One logger for the whole class, named after the declaring type found by reflection; all
        /// instances share it.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The raw configured string; it is passed unchanged to Setter, and each setter decides how
        /// to parse it.
        /// </summary>
        protected string ForceValue;
        /// <summary>
        /// Either the task title or, when that is null, the meter's enum name; it labels event log
        /// entries and ToString output.
        /// </summary>
        protected string Name;
        /// <summary>
        /// Set from task.Type after the type check, so it always holds the name of
        /// PollTaskType.ForceValue.
        /// </summary>
        protected readonly string Type;
        /// <summary>
        /// Chosen once in the constructor, so Update does not repeat the meter switch on every
        /// poll.
        /// </summary>
        protected Action<PrinterPollResult, string> Setter;
        private readonly EventLog _eventLog;

        public MeterFromForceValue(EventLog eventLog, PollTaskDefinition task)
        {
            _eventLog = eventLog;
            // Rejects other task types before GetConfig runs, so a ForceValueConfig is never read
            // from a task built for another config shape.
            if (task.Type != PollTaskType.ForceValue)
                throw new System.ArgumentException();
          
            var config = task.GetConfig<ForceValueConfig>();
            // Example: a null Title with config.Meter set to PrintTotal gives Name "PrintTotal";
            // an empty title is kept as it is, because ?? only replaces null.
            Name = task.Title ?? config.Meter.ToString();
            Type = task.Type.ToString();
            ForceValue = config.ForceValue;
            // Unknown meters still produce a delegate (a no-op) rather than an exception, so
            // construction succeeds for any meter value.
            Setter = SetterForField(config.Meter);
        }

        /// <summary>
        /// Uses long.TryParse with its default integer style: " 1500 " gives 1500, "-3" gives -3,
        /// while "12a", "1.5", null, or a value past long.MaxValue all give 0. A parse failure
        /// cannot be told apart from a real 0.
        /// </summary>
        protected long ReadNumber(string value)
        {
            // TryParse sets longVal to 0 when it fails, which is why the return value is not
            // checked.
            long.TryParse(value, out long longVal);
            return longVal;
        }

        /// <summary>
        /// bool.TryParse ignores case and surrounding whitespace, so "TRUE" and " false " parse.
        /// "1", "yes", empty and null all give false.
        /// </summary>
        protected bool ReadBool(string value)
        {
            bool.TryParse(value, out bool boolValue);
            return boolValue;
        }
        
        /// <summary>
        /// Maps a meter to a delegate that writes the forced string into the matching
        /// PrinterPollResult property. Counter meters parse through ReadNumber, IsColor through
        /// ReadBool, and text meters take the string unchanged.
        /// </summary>
        protected Action<PrinterPollResult, string> SetterForField(PrinterMeter meter)
        {
            // Each case returns a new lambda; the lambdas capture this only to reach ReadNumber
            // and ReadBool, and hold no other state.
            switch (meter)
            {
                //device
                case PrinterMeter.IsColor:
                    // Example: ForceValue "True" sets IsColor to true; "Y" sets it to false.
                    return (PrinterPollResult p, string m) => { p.IsColor = ReadBool(m); };
                case PrinterMeter.Status:
                    // Status has a setter that writes nothing, so forcing it leaves the result
                    // unchanged but Update still reports success.
                    return (PrinterPollResult p, string m) => { };
                case PrinterMeter.SerialNumber:
                    // Text fields copy the string unchanged, including null or empty, with no
                    // trimming.
                    return (PrinterPollResult p, string m) => { p.SerialNumber = m; };
                case PrinterMeter.Location:
                    return (PrinterPollResult p, string m) => { p.Location = m; };

                //counters
                case PrinterMeter.PrintTotal:
                    // Example: ForceValue "250000" sets PrintTotal to 250000; "250,000" sets it to
                    // 0, because the default integer style does not accept group separators.
                    return (PrinterPollResult p, string m) => { p.PrintTotal = ReadNumber(m); };
                case PrinterMeter.BwTotal:
                    return (PrinterPollResult p, string m) => { p.BwTotal = ReadNumber(m); };
                case PrinterMeter.ColorTotal:
                    return (PrinterPollResult p, string m) => { p.ColorTotal = ReadNumber(m); };
                case PrinterMeter.PrintColor:
                    return (PrinterPollResult p, string m) => { p.PrintColor = ReadNumber(m); };
                case PrinterMeter.PrintBwImpressions:
                    return (PrinterPollResult p, string m) => { p.PrintBwImpressions = ReadNumber(m); };
                case PrinterMeter.PrintColorLevel1:
                    return (PrinterPollResult p, string m) => { p.PrintColorLevel1 = ReadNumber(m); };
                case PrinterMeter.PrintColorLevel2:
                    return (PrinterPollResult p, string m) => { p.PrintColorLevel2 = ReadNumber(m); };
                case PrinterMeter.PrintColorLevel3:
                    return (PrinterPollResult p, string m) => { p.PrintColorLevel3 = ReadNumber(m); };
                case PrinterMeter.PrintImpressionsTotal:
                    return (PrinterPollResult p, string m) => { p.PrintImpressionsTotal = ReadNumber(m); };
                case PrinterMeter.PrintColorTotal:
                    return (PrinterPollResult p, string m) => { p.PrintColorTotal = ReadNumber(m); };
                case PrinterMeter.PrintBwTotal:
                    return (PrinterPollResult p, string m) => { p.PrintBwTotal = ReadNumber(m); };
                case PrinterMeter.PrintBw:
                    return (PrinterPollResult p, string m) => { p.PrintBw = ReadNumber(m); };

                case PrinterMeter.CopyTotal:
                    return (PrinterPollResult p, string m) => { p.CopyTotal = ReadNumber(m); };
                case PrinterMeter.CopyColor:
                    return (PrinterPollResult p, string m) => { p.CopyColor = ReadNumber(m); };
                case PrinterMeter.CopyBw:
                    return (PrinterPollResult p, string m) => { p.CopyBw = ReadNumber(m); };

                case PrinterMeter.FaxTotal:
                    return (PrinterPollResult p, string m) => { p.FaxTotal = ReadNumber(m); };
                case PrinterMeter.FaxColor:
                    return (PrinterPollResult p, string m) => { p.FaxColor = ReadNumber(m); };
                case PrinterMeter.FaxBw:
                    return (PrinterPollResult p, string m) => { p.FaxBw = ReadNumber(m); };

                case PrinterMeter.ScanTotal:
                    return (PrinterPollResult p, string m) => { p.ScanTotal = ReadNumber(m); };
                case PrinterMeter.ScanColor:
                    return (PrinterPollResult p, string m) => { p.ScanColor = ReadNumber(m); };
                case PrinterMeter.ScanBw:
                    return (PrinterPollResult p, string m) => { p.ScanBw = ReadNumber(m); };

                //consumables
                case PrinterMeter.TonerLevelBlack:
                    // The toner readings are rebuilt from the current reading's Id with a null
                    // value, and m is not read. p.TonerLevelBlack must already hold a reading when
                    // this runs, because its Id is read.
                    return (PrinterPollResult p, string m) => { p.TonerLevelBlack = new MeterReading<int>(p.TonerLevelBlack.Id, null); };
                case PrinterMeter.TonerLevelCyan:
                    return (PrinterPollResult p, string m) => { p.TonerLevelCyan = new MeterReading<int>(p.TonerLevelCyan.Id, null); };
                case PrinterMeter.TonerLevelMagenta:
                    return (PrinterPollResult p, string m) => { p.TonerLevelMagenta = new MeterReading<int>(p.TonerLevelMagenta.Id, null); };
                case PrinterMeter.TonerLevelYellow:
                    return (PrinterPollResult p, string m) => { p.TonerLevelYellow = new MeterReading<int>(p.TonerLevelYellow.Id, null); };

                //other
                case PrinterMeter.Name:
                    return (PrinterPollResult p, string m) => { p.Name = m; };
                case PrinterMeter.LifeCountA4:
                    return (PrinterPollResult p, string m) => { p.LifeCountA4 = ReadNumber(m); };
                case PrinterMeter.LifeCountA3:
                    return (PrinterPollResult p, string m) => { p.LifeCountA3 = ReadNumber(m); };
                case PrinterMeter.DuplexTotal:
                    return (PrinterPollResult p, string m) => { p.DuplexTotal = ReadNumber(m); };
                case PrinterMeter.DuplexBw:
                    return (PrinterPollResult p, string m) => { p.DuplexBw = ReadNumber(m); };
                case PrinterMeter.DuplexColor:
                    return (PrinterPollResult p, string m) => { p.DuplexColor = ReadNumber(m); };
                case PrinterMeter.A3PrintTotal:
                    return (PrinterPollResult p, string m) => { p.A3PrintTotal = ReadNumber(m); };
                case PrinterMeter.A3PrintBw:
                    return (PrinterPollResult p, string m) => { p.A3PrintBw = ReadNumber(m); };
                case PrinterMeter.A3PrintColor:
                    return (PrinterPollResult p, string m) => { p.A3PrintColor = ReadNumber(m); };
                case PrinterMeter.A3CopyTotal:
                    return (PrinterPollResult p, string m) => { p.A3CopyTotal = ReadNumber(m); };
                case PrinterMeter.A3CopyBw:
                    return (PrinterPollResult p, string m) => { p.A3CopyBw = ReadNumber(m); };
                case PrinterMeter.A3CopyColor:
                    return (PrinterPollResult p, string m) => { p.A3CopyColor = ReadNumber(m); };
                case PrinterMeter.A5:
                    // The enum member is A5, but the property written is A5Total.
                    return (PrinterPollResult p, string m) => { p.A5Total = ReadNumber(m); };
                case PrinterMeter.A5Bw:
                    return (PrinterPollResult p, string m) => { p.A5Bw = ReadNumber(m); };
                case PrinterMeter.A5Color:
                    return (PrinterPollResult p, string m) => { p.A5Color = ReadNumber(m); };
                case PrinterMeter.TonerMaxCapacityBlack:
                    // Like the toner level cases, the max-capacity readings keep the existing Id
                    // and store a null value.
                    return (PrinterPollResult p, string m) => { p.TonerMaxCapacityBlack = new MeterReading<int>(p.TonerMaxCapacityBlack.Id, null); };
                case PrinterMeter.TonerMaxCapacityCyan:
                    return (PrinterPollResult p, string m) => { p.TonerMaxCapacityCyan = new MeterReading<int>(p.TonerMaxCapacityCyan.Id, null); };
                case PrinterMeter.TonerMaxCapacityMagenta:
                    return (PrinterPollResult p, string m) => { p.TonerMaxCapacityMagenta = new MeterReading<int>(p.TonerMaxCapacityMagenta.Id, null); };
                case PrinterMeter.TonerMaxCapacityYellow:
                    return (PrinterPollResult p, string m) => { p.TonerMaxCapacityYellow = new MeterReading<int>(p.TonerMaxCapacityYellow.Id, null); };
                case PrinterMeter.TonerRemainingPagesBlack:
                    // The remaining-pages readings follow the same pattern: the Id is kept and the
                    // value is null.
                    return (PrinterPollResult p, string m) => { p.TonerRemainingPagesBlack = new MeterReading<int>(p.TonerRemainingPagesBlack.Id, null); };
                case PrinterMeter.TonerRemainingPagesCyan:
                    return (PrinterPollResult p, string m) => { p.TonerRemainingPagesCyan = new MeterReading<int>(p.TonerRemainingPagesCyan.Id, null); };
                case PrinterMeter.TonerRemainingPagesMagenta:
                    return (PrinterPollResult p, string m) => { p.TonerRemainingPagesMagenta = new MeterReading<int>(p.TonerRemainingPagesMagenta.Id, null); };
                case PrinterMeter.TonerRemainingPagesYellow:
                    return (PrinterPollResult p, string m) => { p.TonerRemainingPagesYellow = new MeterReading<int>(p.TonerRemainingPagesYellow.Id, null); };
                case PrinterMeter.MacAddress:
                    // The helper's result goes to the PhysicalAddress constructor, so any
                    // exception it throws for a badly formed string reaches Update's catch blocks
                    // and is rethrown.
                    return (PrinterPollResult p, string m) => { p.MacAddress = new PhysicalAddress(PhysicalAddressHelpers.StringToPhysicalAddress(m)); };
                case PrinterMeter.PageCount:
                    return (PrinterPollResult p, string m) => { p.PageCount = ReadNumber(m); };
                case PrinterMeter.PowerOnCount:
                    return (PrinterPollResult p, string m) => { p.PowerOnCount = ReadNumber(m); };
                case PrinterMeter.DeviceStatus:
                    // DeviceStatus and PrinterStatus are parsed as plain numbers here, unlike
                    // Status above, which ignores the value.
                    return (PrinterPollResult p, string m) => { p.DeviceStatus = ReadNumber(m); };
                case PrinterMeter.PrinterStatus:
                    return (PrinterPollResult p, string m) => { p.PrinterStatus = ReadNumber(m); };
                case PrinterMeter.A3FaxBw:
                    return (PrinterPollResult p, string m) => { p.A3FaxBw = ReadNumber(m); };
                case PrinterMeter.A3FaxColor:
                    return (PrinterPollResult p, string m) => { p.A3FaxColor = ReadNumber(m); };
                case PrinterMeter.A3FaxMonoOr2Color:
                    return (PrinterPollResult p, string m) => { p.A3FaxMonoOr2Color = ReadNumber(m); };
                case PrinterMeter.A3ScanBw:
                    return (PrinterPollResult p, string m) => { p.A3ScanBw = ReadNumber(m); };
                case PrinterMeter.A3ScanColor:
                    return (PrinterPollResult p, string m) => { p.A3ScanColor = ReadNumber(m); };
                case PrinterMeter.A3ScanMonoOr2Color:
                    return (PrinterPollResult p, string m) => { p.A3ScanMonoOr2Color = ReadNumber(m); };
                case PrinterMeter.A3CopyMonoOr2Color:
                    return (PrinterPollResult p, string m) => { p.A3CopyMonoOr2Color = ReadNumber(m); };
                case PrinterMeter.A3PrintMonoOr2Color:
                    return (PrinterPollResult p, string m) => { p.A3PrintMonoOr2Color = ReadNumber(m); };
                case PrinterMeter.ScanFaxBw:
                    return (PrinterPollResult p, string m) => { p.ScanFaxBw = ReadNumber(m); };
                case PrinterMeter.ScanFaxColor:
                    return (PrinterPollResult p, string m) => { p.ScanFaxColor = ReadNumber(m); };
                case PrinterMeter.ScanFaxMonoOr2Color:
                    return (PrinterPollResult p, string m) => { p.ScanFaxMonoOr2Color = ReadNumber(m); };
                case PrinterMeter.PrintMonoOr2Color:
                    return (PrinterPollResult p, string m) => { p.PrintMonoOr2Color = ReadNumber(m); };
                case PrinterMeter.CopyMonoOr2Color:
                    return (PrinterPollResult p, string m) => { p.CopyMonoOr2Color = ReadNumber(m); };
                case PrinterMeter.FaxMonoOr2Color:
                    return (PrinterPollResult p, string m) => { p.FaxMonoOr2Color = ReadNumber(m); };
                case PrinterMeter.ScanMonoOr2Color:
                    return (PrinterPollResult p, string m) => { p.ScanMonoOr2Color = ReadNumber(m); };
                case PrinterMeter.Custom1Bw:
                    return (PrinterPollResult p, string m) => { p.Custom1Bw = ReadNumber(m); };
                case PrinterMeter.Custom12Color:
                    return (PrinterPollResult p, string m) => { p.Custom12Color = ReadNumber(m); };
                case PrinterMeter.Custom1Color:
                    return (PrinterPollResult p, string m) => { p.Custom1Color = ReadNumber(m); };
                case PrinterMeter.Custom1Total:
                    return (PrinterPollResult p, string m) => { p.Custom1Total = ReadNumber(m); };
                case PrinterMeter.Custom2Bw:
                    return (PrinterPollResult p, string m) => { p.Custom2Bw = ReadNumber(m); };
                case PrinterMeter.Custom22Color:
                    return (PrinterPollResult p, string m) => { p.Custom22Color = ReadNumber(m); };
                case PrinterMeter.Custom2Color:
                    return (PrinterPollResult p, string m) => { p.Custom2Color = ReadNumber(m); };
                case PrinterMeter.Custom2Total:
                    return (PrinterPollResult p, string m) => { p.Custom2Total = ReadNumber(m); };
                case PrinterMeter.A3DuplexBw:
                    return (PrinterPollResult p, string m) => { p.A3DuplexBw = ReadNumber(m); };
                case PrinterMeter.A3DuplexColor:
                    return (PrinterPollResult p, string m) => { p.A3DuplexColor = ReadNumber(m); };
                case PrinterMeter.FaxSent:
                    return (PrinterPollResult p, string m) => { p.FaxSent = ReadNumber(m); };
                case PrinterMeter.PrintedAreaM2:
                    return (PrinterPollResult p, string m) => { p.PrintedAreaM2 = ReadNumber(m); };
                case PrinterMeter.PrintedAreaIn2:
                    return (PrinterPollResult p, string m) => { p.PrintedAreaIn2 = ReadNumber(m); };
                case PrinterMeter.A3SimplexBw:
                    return (PrinterPollResult p, string m) => { p.A3SimplexBw = ReadNumber(m); };
                case PrinterMeter.A3SimplexColor:
                    return (PrinterPollResult p, string m) => { p.A3SimplexColor = ReadNumber(m); };
                case PrinterMeter.A4SimplexBw:
                    return (PrinterPollResult p, string m) => { p.A4SimplexBw = ReadNumber(m); };
                case PrinterMeter.A4SimplexColor:
                    return (PrinterPollResult p, string m) => { p.A4SimplexColor = ReadNumber(m); };
                case PrinterMeter.A4DuplexBw:
                    return (PrinterPollResult p, string m) => { p.A4DuplexBw = ReadNumber(m); };
                case PrinterMeter.A4DuplexColor:
                    return (PrinterPollResult p, string m) => { p.A4DuplexColor = ReadNumber(m); };
                case PrinterMeter.EngineLifecount:
                    return (PrinterPollResult p, string m) => { p.EngineLifecount = ReadNumber(m); };
                case PrinterMeter.EngineBw:
                    return (PrinterPollResult p, string m) => { p.EngineBw = ReadNumber(m); };
                case PrinterMeter.EngineColor:
                    return (PrinterPollResult p, string m) => { p.EngineColor = ReadNumber(m); };
                case PrinterMeter.Firmware:
                    return (PrinterPollResult p, string m) => { p.Firmware = m; };
                // Any meter not listed above, including members added to PrinterMeter later, lands
                // here.
                default:
                    // The message does not include which meter failed, so only the fact of the
                    // failure reaches the log.
                    Log.Error($"Cannot get setter for field of type meter");
                    // The no-op delegate means Update for such a task still logs a success event
                    // while changing nothing.
                    return (PrinterPollResult p, string m) => { };
            }
        }
 
        /// <summary>
        /// Always returns true on success and never returns false: every failure is thrown after
        /// being recorded. printer must not be null for setters that read or write its properties.
        /// </summary>
        public bool Update(PrinterPollResult printer, SnmpCredentials printerCredentials)
        {
            try
            { 
                // The inner try covers only the setter, so the "Forcing value" log line marks
                // setter failures, while the outer catch also covers a failure in EventSuccess.
                try
                {
                    // Writes ForceValue into printer in place. A setter that throws partway may
                    // leave printer changed or unchanged, depending on the meter.
                    Setter(printer, ForceValue);
                }
                catch (Exception)
                {
                    // The string interpolation calls ToString, so the log line reads like "Forcing
                    // value ForceValue: [PrintTotal = 12a] failed".
                    Log.Error($"Forcing value {this} failed");
                    // The bare throw keeps the original stack trace; the outer catch then records
                    // the event error, so a setter failure produces both a log line and an event
                    // entry.
                    throw;
                }  
                // Runs only after the setter returned without throwing. If this call throws, the
                // outer catch still records an error event and rethrows, although the value was
                // already written.
                _eventLog.EventSuccess(Name, Type, ForceValue, $"Force Successful successfull, value: {ForceValue}");
                return true;
            }
            catch (Exception e)
            {
                // Records the exception message against the same Name, Type and ForceValue as the
                // success entry, so both outcomes can be traced to the same task.
                _eventLog.EventError(Name, Type, ForceValue, $"Error forcing value: {e.Message}");
                // Rethrows so the caller decides what happens next; nothing is swallowed here.
                throw;
            }    
        }

        /// <summary>
        /// Used by the setter-failure log message. Example: Name "Location" and ForceValue "Floor
        /// 2" give "ForceValue: [Location = Floor 2]".
        /// </summary>
        public override string ToString()
        {
            return $"ForceValue: [{Name} = {ForceValue}]";
        }
    }
}
