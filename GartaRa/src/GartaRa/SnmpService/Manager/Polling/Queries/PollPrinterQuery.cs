/*
 * Polls one printer over SNMP and fills a PrinterPollResult with its vendor, supplies, trays,
 * covers, alerts, identity fields and page counters, then derives missing counters from the ones
 * it got. Update is the single entry point: it runs the steps in a fixed order on the same result
 * object, so later steps read what earlier ones wrote. For example, the colour check reads the
 * supplies list, and the counter rules read the colour flag and the counters left after colour
 * fields are cleared. The tray, cover, identity and task steps catch and log their own errors, so
 * one failing part leaves its fields empty or defaulted and the rest still runs. The shared
 * UpdateSuccess flag is raised by identity reads and by user-defined tasks, and it is what Update
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using GartaRa.Data.CollectedData;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using log4net;
using Server.Data.PollTasks;

namespace GartaRa.SnmpService.Manager.Polling.Queries
{
    /// <summary>
    /// Holds the user, force and modify-value task lists built from its PollTable and reuses them
    /// on every Update call.
    /// </summary>
    public class PollPrinterQuery : IPollQuery
    {
        /// <summary>
        /// Set false in the constructor and only ever raised after that. A successful name, serial
        /// or technology read, or any task returning true, sets it, and nothing here sets it back.
        /// </summary>
        public bool UpdateSuccess { get; protected set; }

        /// <summary>
        /// Input tray columns. ReadInputTray assigns each returned variable to a tray field
        /// according to which of these columns it sits under.
        /// </summary>
        protected readonly ObjectIdentifier InputRoot = new ObjectIdentifier("1.3.6.1.2.1.43.8.2");
        protected readonly ObjectIdentifier InputDescription = new ObjectIdentifier("1.3.6.1.2.1.43.8.2.1.18");
        protected readonly ObjectIdentifier InputMedia = new ObjectIdentifier("1.3.6.1.2.1.43.8.2.1.12");
        protected readonly ObjectIdentifier InputMaxCapacity = new ObjectIdentifier("1.3.6.1.2.1.43.8.2.1.9");
        protected readonly ObjectIdentifier InputCurrentCapacity = new ObjectIdentifier("1.3.6.1.2.1.43.8.2.1.10");
        protected readonly ObjectIdentifier InputUnits = new ObjectIdentifier("1.3.6.1.2.1.43.8.2.1.8");
        protected readonly ObjectIdentifier InputStatus = new ObjectIdentifier("1.3.6.1.2.1.43.8.2.1.11");
        protected readonly ObjectIdentifier InputIndex = new ObjectIdentifier("1.3.6.1.2.1.43.8.2.1.1");
        
        /// <summary>
        /// Output tray columns, walked from OutputRoot and assigned to fields by ReadOutputTray.
        /// OutputDelivery is declared but not read in this code.
        /// </summary>
        protected readonly ObjectIdentifier OutputRoot = new ObjectIdentifier("1.3.6.1.2.1.43.9.2");
        protected readonly ObjectIdentifier OutputMaxCapacity = new ObjectIdentifier("1.3.6.1.2.1.43.9.2.1.4");
        protected readonly ObjectIdentifier OutputDescription = new ObjectIdentifier("1.3.6.1.2.1.43.9.2.1.12");
        protected readonly ObjectIdentifier OutputRemainingCapacity = new ObjectIdentifier("1.3.6.1.2.1.43.9.2.1.5");
        protected readonly ObjectIdentifier OutputUnits = new ObjectIdentifier("1.3.6.1.2.1.43.9.2.1.3");
        protected readonly ObjectIdentifier OutputDelivery = new ObjectIdentifier("1.3.6.1.2.1.43.9.2.1.20");
        protected readonly ObjectIdentifier OutputStatus = new ObjectIdentifier("1.3.6.1.2.1.43.9.2.1.6");

        /// <summary>
        /// Cover columns, walked from CoverRoot and assigned to fields by ReadCover.
        /// </summary>
        protected readonly ObjectIdentifier CoverRoot = new ObjectIdentifier("1.3.6.1.2.1.43.6.1");
        protected readonly ObjectIdentifier CoverDescription = new ObjectIdentifier("1.3.6.1.2.1.43.6.1.1.2");
        protected readonly ObjectIdentifier CoverStatus = new ObjectIdentifier("1.3.6.1.2.1.43.6.1.1.3");

        /// <summary>
        /// Read with a single get; the first variable of the response is decoded as ASCII.
        /// </summary>
        private readonly ObjectIdentifier _printerName = new ObjectIdentifier("1.3.6.1.2.1.43.5.1.1.16");
        private readonly ObjectIdentifier _printerSerialNumber = new ObjectIdentifier("1.3.6.1.2.1.43.5.1.1.17");

        private readonly ObjectIdentifier _printerMarkerTechnology = new ObjectIdentifier("1.3.6.1.2.1.43.10.2.1.2");
        /// <summary>
        /// Appears only as the OID attached to the error event when the colorant walk fails.
        /// </summary>
        private readonly ObjectIdentifier _printerColorantMarkerIndex = new ObjectIdentifier("1.3.6.1.2.1.43.12.1.1.2.1");
        /// <summary>
        /// Walked as a subtree; the largest integer found becomes the colorant count.
        /// </summary>
        private readonly ObjectIdentifier _markerProcessColorants = new ObjectIdentifier("1.3.6.1.2.1.43.10.2.1.6.1");

        private readonly ISnmpQueryFactory _snmpQueryFactory;
        private readonly EventLog _eventLog;
        private readonly IMacAddressResolver _macAddressResolver;
        private readonly ISnmpChannelFactory _snmpChannelFactory;

        /// <summary>
        /// Keys are full OID prefixes built by MakeVendorsMap, and values are manufacturer names
        /// matched against SysObjectId.
        /// </summary>
        private readonly IDictionary<string, string> _vendors;

        /// <summary>
        /// Built once in the constructor. Update runs them in this order: user tasks, then force
        /// tasks, then modify-value tasks.
        /// </summary>
        private readonly List<IPollQuery> _userTasks;
        private readonly List<IPollQuery> _userForceValues;
        private readonly List<IPollQuery> _userModifyValues;

        public PollPrinterQuery(ISnmpQueryFactory snmpQueryFactory, EventLog eventLog, PollTable userTasks, Dictionary<string, string> vendors, IMacAddressResolver macAddressResolver, ISnmpChannelFactory snmpChannelFactory)
        {
            _snmpQueryFactory = snmpQueryFactory;
            _eventLog = eventLog;
            _macAddressResolver = macAddressResolver;
            _snmpChannelFactory = snmpChannelFactory;

            // The factory and event log fields must already be assigned, because GetUserTasks
            // passes _snmpQueryFactory, _eventLog and _snmpChannelFactory into every task it
            // creates.
            _userTasks = GetUserTasks(userTasks.UserTasks);
            _userForceValues = GetUserTasks(userTasks.ForceTasks);
            _userModifyValues = GetUserTasks(userTasks.ModifyValueTasks);
            _vendors = MakeVendorsMap(vendors);
            UpdateSuccess = false;
        }

        /// <summary>
        /// Compares whole dot-separated components rather than characters, so a partial number
        /// never counts as a match.
        /// </summary>
        protected bool IsOidPrefix(string oid, string prefix)
        {
            var oidParts = oid.Split('.');
            var prefixParts = prefix.Split('.');

            // A prefix with more components than the OID cannot match, and this check also keeps
            // oidParts[i] below in range.
            if(prefixParts.Length > oidParts.Length)
                return false;

            // True only when no component differs. For example, "1.3.6.1.4.1.11.2.3" has prefix
            // "1.3.6.1.4.1.11", but "1.3.6.1.4.1.110" does not, because 110 is compared with 11 as
            // a whole.
            return !prefixParts.Where((t, i) => t != oidParts[i]).Any();
        }

        protected void UpdateVendor(PrinterPollResult printer)
        {
            // Takes the first matching entry in the dictionary's enumeration order, so if two
            // vendor prefixes both match, the result depends on that order.
            var manufacturer = _vendors.Where(m => IsOidPrefix(printer.SysObjectId, m.Key)).Select(m => m.Value).FirstOrDefault();

            if (manufacturer == null)
            {
                Log.Warn("Cannot resolve printer manufacturer: " + printer.SysObjectId);
                _eventLog.EventWarning("Manufacturer", "System", (string)null, "Cannot resolve printer manufacturer: " + printer.SysObjectId);
            }
            else
            {
                _eventLog.EventSuccess("Manufacturer", "System", (string)null, "Manufacturer is: " + manufacturer);
            }

            // Assigned even when null, so an unresolved vendor overwrites any manufacturer set
            // before.
            printer.Manufacturer = manufacturer;
        }
        
        /// <summary>
        /// Builds one tray from all walked variables that share a tray key. Variables outside the
        /// known columns are ignored.
        /// </summary>
        protected PrinterInputTray ReadInputTray(IGrouping<uint, ISnmpMessage> messages)
        {
            // Int32.MinValue marks "no index column seen" so the group key can stand in for it
            // below.
            var tray = new PrinterInputTray
            {
                MediaName = null,
                Index = Int32.MinValue
            };

            foreach (var message in messages)
            {
                try
                {
                    // Each walked message is treated as holding one variable, and only
                    // Variables[0] is read.
                    var variable = message.Pdu().Variables[0];
                    var variableId = variable.Id;

                    if (variableId.IsChildOf(InputIndex))
                        tray.Index = ((Integer32)variable.Data).ToInt32();
                    else if (variableId.IsChildOf(InputDescription))
                        tray.Description = ((OctetString)variable.Data).ToString(Encoding.ASCII);
                    else if (variableId.IsChildOf(InputMedia))
                        tray.MediaName = ((OctetString)variable.Data).ToString(Encoding.ASCII);
                    else if (variableId.IsChildOf(InputUnits))
                        tray.Unit = ((Integer32)variable.Data).ToInt32();  
                    else if (variableId.IsChildOf(InputStatus))
                        tray.Status = ((Integer32)variable.Data).ToInt32();
                    else if (variableId.IsChildOf(InputMaxCapacity))
                        tray.MaxCapacity = ((Integer32)variable.Data).ToInt32();
                    else if (variableId.IsChildOf(InputCurrentCapacity))
                        tray.CurrentCapacity = ((Integer32)variable.Data).ToInt32();
                }
                catch (Exception e)
                {
                    // A failed cast or read affects only this one variable; the tray keeps the
                    // fields already filled and the loop continues.
                    _eventLog.EventWarning("InputTray", "System", (string)null, "Error reading input trays: " + e.Message);
                    Log.Error("Error reading input tray ", e);
                }
            }

            // Without an index column, the tray index becomes the grouping key, which is the last
            // OID component.
            if (tray.Index == Int32.MinValue)
                tray.Index = (int) messages.Key;

            return tray;
        }

        /// <summary>
        /// Replaces printer.InputTrays with a fresh list built from one walk of InputRoot.
        /// </summary>
        protected void UpdateInputTrays(PrinterPollResult printer, SnmpCredentials printerCredentials)
        {
            var trays = new List<PrinterInputTray>();
            
            try
            {
                // Each tray, cover and identity step creates its own query object from the
                // factory, and all of them pass the same 2500 value.
                var query = _snmpQueryFactory.Create(printerCredentials, 2500);

                var inputTrays = query.QueryList(InputRoot);
                // Groups variables by the last OID component. For example, ...43.8.2.1.9.1.2 and
                // ...43.8.2.1.10.1.2 both end in 2, so they form one tray.
                var inputTraysByIndex = inputTrays.GroupBy(m => m.Pdu().Variables[0].Id.ToNumerical().Last());

                // GroupBy runs lazily, so a grouping error surfaces during AddRange inside this
                // try; the grouping finishes before any tray is added, so the list stays empty.
                trays.AddRange(inputTraysByIndex.Select(ReadInputTray));
            }
            catch (Exception e)
            {
                _eventLog.EventWarning("InputTray", "System", (string)null, "Error querying input trays: " + e.Message);
                Log.Error("Error reading input trays", e);
            }
            
            // Always assigned, so a failed walk leaves an empty list rather than the previous
            // trays.
            printer.InputTrays = trays;
        }

        /// <summary>
        /// Unlike ReadInputTray, this sets no index and has no fallback from the group key.
        /// </summary>
        protected PrinterOutputTray ReadOutputTray(IGrouping<uint, ISnmpMessage> messages)
        {
            var tray = new PrinterOutputTray();

            foreach (var message in messages)
            {
                try
                {
                    var variable = message.Pdu().Variables[0];
                    var variableId = variable.Id;

                    if (variableId.IsChildOf(OutputDescription))
                        tray.Description = ((OctetString)variable.Data).ToString(Encoding.ASCII);
                    else if (variableId.IsChildOf(OutputUnits))
                        tray.Unit = ((Integer32)variable.Data).ToInt32();
                    else if (variableId.IsChildOf(OutputStatus))
                        tray.Status = ((Integer32)variable.Data).ToInt32();
                    else if (variableId.IsChildOf(OutputMaxCapacity))
                        tray.MaxCapacity = ((Integer32)variable.Data).ToInt32();
                    else if (variableId.IsChildOf(OutputRemainingCapacity))
                        tray.RemainingCapacity = ((Integer32)variable.Data).ToInt32();
                }
                catch (Exception e)
                {
                    _eventLog.EventWarning("OutputTray", "System", (string)null, "Error reading output trays: " + e.Message);
                    Log.Error("Error reading output tray ", e);
                }
            }

            return tray;
        }

        protected void UpdateOutputTrays(PrinterPollResult printer, SnmpCredentials printerCredentials)
        {
            var trays = new List<PrinterOutputTray>();

            try
            {
                var query = _snmpQueryFactory.Create(printerCredentials, 2500);

                var root = OutputRoot.ToNumerical();
                var outputTrays = query.QueryList(OutputRoot);
                // The key is the component at position root.Length + 3, counting from zero.
                // OutputRoot has 9 components, so the key is component 12. For ...43.9.2.1.4.1.3
                // that component is 3. An OID shorter than 13 components makes First throw, and
                // the catch below leaves the list empty.
                var outputTraysByTray = outputTrays.GroupBy(m => m.Pdu().Variables[0].Id.ToNumerical().Skip(root.Length + 3).First());

                trays.AddRange(outputTraysByTray.Select(ReadOutputTray));
            }
            catch (Exception e)
            {
                _eventLog.EventWarning("OutputTray", "System", (string)null, "Error querying output trays: " + e.Message);
                Log.Error("Error querying output trays", e);
            }

            printer.OutputTrays = trays;
        }

        /// <summary>
        /// Builds one cover from its grouped variables, reading only the description and status
        /// columns.
        /// </summary>
        protected PrinterCover ReadCover(IGrouping<uint, ISnmpMessage> messages)
        {
            var cover = new PrinterCover();

            foreach (var message in messages)
            {
                try
                {
                    var variable = message.Pdu().Variables[0];
                    var variableId = variable.Id;

                    if (variableId.IsChildOf(CoverDescription))
                        cover.Description = ((OctetString)variable.Data).ToString(Encoding.ASCII);
                    else if (variableId.IsChildOf(CoverStatus))
                        cover.Status = ((Integer32)variable.Data).ToInt32();
                }
                catch (Exception e)
                {
                    _eventLog.EventWarning("PrinterCover", "System", (string)null, "Error reading printer covers: " + e.Message);
                    Log.Error("Error reading output tray ", e);
                }
            }

            return cover;
        }

        protected void UpdateCovers(PrinterPollResult printer, SnmpCredentials printerCredentials)
        {
            var covers = new List<PrinterCover>();

            try
            {
                var query = _snmpQueryFactory.Create(printerCredentials, 2500);

                var root = CoverRoot.ToNumerical();
                var coverMessages = query.QueryList(CoverRoot);
                // Uses the same positional key as the output trays. CoverRoot also has 9
                // components, so for ...43.6.1.1.2.1.4 the key is 4.
                var coversByIndex = coverMessages.GroupBy(m => m.Pdu().Variables[0].Id.ToNumerical().Skip(root.Length + 3).First());

                covers.AddRange(coversByIndex.Select(ReadCover));
            }
            catch (Exception e)
            {
                _eventLog.EventWarning("PrinterCover", "System", (string)null, "Error querying printer covers: " + e.Message);
                Log.Error("Error querying output trays", e);
            }

            // Always assigned; an error leaves an empty list.
            printer.Covers = covers;
        }

        /// <summary>
        /// Returns null on any error. Callers later fall back to the IP address when the name is
        /// still null.
        /// </summary>
        private string GetPrinterName(ISnmpQuery query)
        {
            try
            {
                var result = query.Query(_printerName);
                var name = ((OctetString)result.Pdu().Variables[0].Data).ToString(Encoding.ASCII);
                _eventLog.EventSuccess("PrinterName", "System", _printerName, "Value is " + name);
                UpdateSuccess = true;
                return name;
            }
            catch (Exception e)
            {
                _eventLog.EventError("PrinterName", "System", _printerName, "Error querying PrinterName: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns null on any error, and only a successful read raises UpdateSuccess.
        /// </summary>
        private string GetPrinterSerialNumber(ISnmpQuery query)
        {
            try
            {
                var result = query.Query(_printerSerialNumber);
                var sn = ((OctetString)result.Pdu().Variables[0].Data).ToString(Encoding.ASCII);

                _eventLog.EventSuccess("SerialNumber", "System", _printerSerialNumber, "Value is " + sn);
                UpdateSuccess = true;
                return sn;
            }
            catch (Exception e)
            {
                _eventLog.EventError("SerialNumber", "System", _printerSerialNumber, "Error querying serial number: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// On failure this returns -1, the same value the caller substitutes for null, so the
        /// result is never null here.
        /// </summary>
        private int? GetPrinterTechnology(ISnmpQuery query)
        {
            try
            {
                var result = query.Query(_printerMarkerTechnology);
                var technology = ((Integer32)result.Pdu().Variables[0].Data).ToInt32();

                _eventLog.EventSuccess("PrinterTechnology", "System", _printerMarkerTechnology, $"Value is {technology}");
                UpdateSuccess = true;

                return technology;
            }
            catch (Exception e)
            {
                _eventLog.EventWarning("PrinterTechnology", "System", _printerMarkerTechnology, "Error querying marker technology: " + e.Message);
                return -1;
            }
        }

        /// <summary>
        /// Returns the highest colorant value across all walked markers. For example, values 1 and
        /// 4 give 4. It returns null when the walk returns nothing or anything throws, and it never
        /// raises UpdateSuccess.
        /// </summary>
        private int? GetMarkerProcessColorantsCount(ISnmpQuery query)
        {
            try
            {
                var results = query.QueryList(_markerProcessColorants);
                var variables = results.Select(c => c.Pdu().Variables[0]).ToList();

                // Any non-integer value makes this cast throw, so the whole count falls through to
                // the catch and becomes null.
                foreach (var v in variables)
                    _eventLog.EventSuccess("ColorantCount", "System", v.Id, $"Value is {((Integer32)v.Data).ToInt32()}");

                if (variables.Count == 0)
                    return null;

                return variables.Select(c => ((Integer32)c.Data).ToInt32()).Max();
            }
            catch (Exception e)
            {
                _eventLog.EventError("ColorantCount", "System", _printerColorantMarkerIndex, "Error querying color count: " + e.Message);
                return null;
            }
        }
        
        /// <summary>
        /// Opens a separate channel for the resolver and disposes it when the resolve call returns
        /// or throws.
        /// </summary>
        private Tuple<PhysicalAddress, string>[] GetMacAddress(SnmpCredentials printerCredentials)
        {
            try
            {
                using (var channel = _snmpChannelFactory.Create(printerCredentials))
                {
                    return _macAddressResolver.Resolve(channel);
                }
            }
            catch (SnmpException e)
            {
                Log.Error(e);
                // SNMP errors and timeouts yield one placeholder entry instead of an empty array,
                // so MacAddresses still gets one element. Other exception types propagate to
                // UpdateStandardFields.
                return new[] {new Tuple<PhysicalAddress, string>(PhysicalAddress.None, "x")};
            }
            catch (System.TimeoutException e)
            {
                Log.Error(e);
                return new[] { new Tuple<PhysicalAddress, string>(PhysicalAddress.None, "x") };
            }
        }

        /// <summary>
        /// Fills name, serial, MAC addresses, technology and the colour flag. It must run after
        /// printer.Supplies is set, because the toner count below reads it.
        /// </summary>
        private void UpdateStandardFields(PrinterPollResult printer, SnmpCredentials printerCredentials)
        {
            try
            {
                var query = _snmpQueryFactory.Create(printerCredentials, 2500);

                // Name, serial, technology and colorant count share the one query object created
                // above.
                printer.Name = GetPrinterName(query);
                Log.Debug("Name is " + printer.Name);

                printer.SerialNumber = GetPrinterSerialNumber(query);
                Log.Debug("Sn is " + printer.SerialNumber);

                var macs = GetMacAddress(printerCredentials);
                // Takes the first resolved address, or PhysicalAddress.None if the resolver
                // returned an empty array.
                printer.MacAddress = (macs.Select(a => a.Item1)).FirstOrDefault() ?? PhysicalAddress.None;
                Log.Debug($"Mac is {printer.MacAddress}");
                // Each entry is formatted as the address, then "/", then the second tuple item.
                printer.MacAddresses = macs.Select(ma => ma.Item1 + "/" + ma.Item2).ToArray();

                printer.Technology = GetPrinterTechnology(query) ?? -1;
                Log.Debug($"Technology is {printer.Technology} ({printer.TechnologyText})");

                var colorants = GetMarkerProcessColorantsCount(query);
                if (colorants != null)
                {
                    // More than one colorant means colour. For example, 4 gives true and 1 gives
                    // false.
                    printer.IsColor = colorants > 1;
                    Log.Debug($"Colorant count is {colorants}");
                }
                else
                {
                    printer.IsColor = null;
                }

                // We count toners in Supplies. If device is color we should have four toners (Cyan, Magenta, Yellow, Black = Type 3)
                // or we should have Type 5 (alone color toner) or Type 21 (Duplex toner)
                List<long> tonerTypes = new List<long>{ 3, 5, 6, 7, 21 };
                // If Supplies is null, this Count call throws and the outer catch logs it, keeping
                // the fields already set above.
                var tonerCount = printer.Supplies.Count(sup => tonerTypes.Contains(sup.Type));

                Log.Debug($"Colorants from 2 sources : model: {printer.Model}, colorants from mib: {colorants}, colorants from supply: {tonerCount}");

                // The supply count can only force colour on, never off. For example, colorants 1
                // with 4 toner supplies sets IsColor true. Colorants null with 5 toner supplies
                // also sets it true, because the lifted comparison treats null as different.
                // Colorants 4 with 4 toner supplies changes nothing.
                if (colorants != tonerCount && tonerCount >= 4)
                {
                    Log.Info($"Altered colorants : model: {printer.Model}, colorants from mib: {colorants}, colorants from supply: {tonerCount}");
                    printer.IsColor = true;
                }
            }
            catch (Exception e)
            {
                Log.Error($"Error running UpdateStandardFields {printer.Id}");
                Log.Error(e);
            }

        }

        /// <summary>
        /// Turns each task definition into a poll query through PollQueryFactory, keeping the
        /// definition order.
        /// </summary>
        private List<IPollQuery> GetUserTasks(IEnumerable<PollTaskDefinition> pollTaskDefinitions)
        {
            return pollTaskDefinitions.Select(d => PollQueryFactory.CreateTaskFor(_snmpQueryFactory, _eventLog, d, _snmpChannelFactory)).ToList();
        }

        private static IDictionary<string, string> MakeVendorsMap(Dictionary<string, string> vendors)
        {
            // Prefixes every vendor key with the enterprise branch, so key "11" becomes
            // "1.3.6.1.4.1.11". Keys stay unique because the source is already a dictionary.
            return vendors.ToDictionary(vendor => "1.3.6.1.4.1." + vendor.Key, vendor => vendor.Value);
        }

        /// <summary>
        /// Runs tasks one by one on the same printer object, so later tasks see values written by
        /// earlier ones.
        /// </summary>
        private void RunTasks(PrinterPollResult printer, List<IPollQuery> tasks, SnmpCredentials printerCredentials)
        {
            foreach (var task in tasks)
            {
                try
                {
                    Log.Debug($"Executing {task} for {printer.IpAddress}");

                    var success = task.Update(printer, printerCredentials);
                    // OR-ing means one successful task is enough to make the whole Update report
                    // success.
                    UpdateSuccess |= success;
                }
                catch (Exception e)
                {
                    // A throwing task is logged and skipped, and the remaining tasks still run.
                    Log.Warn($"Error running {task} for {printer.IpAddress}", e);
                }
            }
        }

        /// <summary>
        /// Order matters. The print and copy rules fill PrintBw, CopyBw, PrintColor and CopyColor,
        /// which LifecountA4Constraint then reads. LifecountA4Constraint can also fill PrintBw when
        /// the print rules could not.
        /// </summary>
        private void UpdateConstraints(PrinterPollResult p)
        {
            PrintingConstraints(p);
            CopyingConstraints(p);
            ScanTotalConstraint(p);
            FaxTotalConstraint(p);
            DuplexTotalConstraint(p);
            A3PrintTotalConstraint(p);
            A3CopyTotalConstraint(p);
            A5TotalConstraint(p);
            LifecountA4Constraint(p);
            LifecountA3Constraint(p);
            XeroxColorsConstraint(p);
        }

        /// <summary>
        /// Writes fixedValue only when currentValue is null; an existing meter value is kept and
        /// only a warning is logged. For example, with PrintBw 100 and PrintColor 50, a null
        /// PrintTotal becomes 150, while a PrintTotal of 160 stays 160 with a "differs" warning.
        /// Passing null as currentValue forces the write.
        /// </summary>
        private void FillField(string fieldName, long? currentValue, long fixedValue, Action<long?> setValue)
        {
            if (currentValue == null)
            {
                _eventLog.EventSuccess(fieldName, "Constraint", (string) null,
                    $"Calculated value: {fixedValue}");
                setValue.Invoke(fixedValue);
            }
            else
            {
                if (currentValue.Value != fixedValue)
                {
                    _eventLog.EventWarning(fieldName, "Constraint", (string)null,
                        $"Calculated value {fixedValue} differs from meter {currentValue.Value}");
                }
            }
        }

        /// <summary>
        /// The branches are tried in order and at most one of the first four runs. The third needs
        /// IsColor true. The fourth handles mono devices that report only a total, copying the
        /// total into PrintBw.
        /// </summary>
        private void PrintingConstraints(PrinterPollResult p)
        {
            if (p.PrintBw != null && p.PrintColor != null)
                FillField("Print total", p.PrintTotal, p.PrintBw + p.PrintColor ?? 0, v => p.PrintTotal = v);
            else if (p.PrintTotal != null && p.PrintColor != null)
                FillField("Print bw", p.PrintBw, p.PrintTotal - p.PrintColor ?? 0, v => p.PrintBw = v);
            else if (p.PrintTotal != null && p.PrintBw != null && p.IsColor == true)
                FillField("Print color", p.PrintColor, p.PrintTotal - p.PrintBw ?? 0, v => p.PrintColor = v);
            else if (p.PrintTotal != null && p.PrintBw == null && p.IsColor == false)
                FillField("Print bw (total)", p.PrintBw, p.PrintTotal ?? 0, v => p.PrintBw = v);

            // Passes null as the current value, so PrintBw is overwritten even if the first block
            // or the meter set it. For example, PrintBwTotal 500 and CopyBw 200 give PrintBw 300.
            if (p.PrintBwTotal != null && p.CopyBw != null)
                FillField("Print bw (calculated from BWTotal)", null, p.PrintBwTotal - p.CopyBw ?? 0,
                    v => p.PrintBw = v);

            // Likewise overwrites PrintColor with PrintColorTotal minus CopyColor, but only on
            // colour devices.
            if (p.PrintColorTotal != null && p.IsColor == true && p.CopyColor != null)
                FillField("Print color (calculated from ColorTotal)", null, p.PrintColorTotal - p.CopyColor ?? 0,
                    v => p.PrintColor = v);
        }

        /// <summary>
        /// Follows the same branch order as PrintingConstraints, but applied to the copy counters.
        /// </summary>
        private void CopyingConstraints(PrinterPollResult p)
        {
            if (p.CopyBw != null && p.CopyColor != null)
                FillField("Copy total", p.CopyTotal, p.CopyBw.Value + p.CopyColor.Value, v => p.CopyTotal = v);
            else if (p.CopyTotal != null && p.CopyColor != null)
                FillField("Copy bw", p.CopyBw, p.CopyTotal - p.CopyColor ?? 0, v => p.CopyBw = v);
            else if (p.CopyTotal != null && p.CopyBw != null && p.IsColor == true)
                FillField("Copy color", p.CopyColor, p.CopyTotal - p.CopyBw ?? 0, v => p.CopyColor = v);
            else if (p.CopyTotal != null && p.CopyBw == null && p.IsColor == false)
                FillField("Copy bw (total)", p.CopyBw, p.CopyTotal ?? 0, v => p.CopyBw = v);
        }

        /// <summary>
        /// Has no mono-only branch, so ScanTotal alone never fills ScanBw.
        /// </summary>
        private void ScanTotalConstraint(PrinterPollResult p)
        {
            if (p.ScanBw != null && p.ScanColor != null)
                FillField("Scan total", p.ScanTotal, p.ScanBw + p.ScanColor ?? 0, v => p.ScanTotal = v);
            else if (p.ScanTotal != null && p.ScanColor != null)
                FillField("Scan bw", p.ScanBw, p.ScanTotal - p.ScanColor ?? 0, v => p.ScanBw = v);
            else if (p.ScanTotal != null && p.ScanBw != null && p.IsColor == true)
                FillField("Scan color", p.ScanColor, p.ScanTotal - p.ScanBw ?? 0, v => p.ScanColor = v);
        }

        /// <summary>
        /// Also has no mono-only branch; FaxTotal alone never fills FaxBw.
        /// </summary>
        private void FaxTotalConstraint(PrinterPollResult p)
        {
            if (p.FaxBw != null && p.FaxColor != null)
                FillField("Fax total", p.FaxTotal, p.FaxBw + p.FaxColor ?? 0, v => p.FaxTotal = v);
            else if (p.FaxTotal != null && p.FaxColor != null)
                FillField("Fax bw", p.FaxBw, p.FaxTotal - p.FaxColor ?? 0, v => p.FaxBw = v);
            else if (p.FaxTotal != null && p.FaxBw != null && p.IsColor == true)
                FillField("Fax color", p.FaxColor, p.FaxTotal - p.FaxBw ?? 0, v => p.FaxColor = v);
        }

        /// <summary>
        /// Fills the total only when both parts are present. The A3 and A5 rules below follow the
        /// same pattern.
        /// </summary>
        protected void DuplexTotalConstraint(PrinterPollResult p)
        {
            if (p.DuplexBw != null && p.DuplexColor != null)
                FillField("Duplex total", p.DuplexTotal, p.DuplexBw + p.DuplexColor ?? 0, v => p.DuplexTotal = v);
        }

        private void A3PrintTotalConstraint(PrinterPollResult p)
        {
            if (p.A3PrintBw != null && p.A3PrintColor != null)
                FillField("A3 print total", p.A3PrintTotal, p.A3PrintBw + p.A3PrintColor ?? 0, v => p.A3PrintTotal = v);
        }

        private void A3CopyTotalConstraint(PrinterPollResult p)
        {
            if (p.A3CopyBw != null && p.A3CopyColor != null)
                FillField("A3 copy total", p.A3CopyTotal, p.A3CopyBw + p.A3CopyColor ?? 0, v => p.A3CopyTotal = v);
        }

        private void A5TotalConstraint(PrinterPollResult p)
        {
            if (p.A5Bw != null && p.A5Color != null)
                FillField("A5 total", p.A5Total, p.A5Bw + p.A5Color ?? 0, v => p.A5Total = v);
        }

        /// <summary>
        /// When both black-and-white counters exist, the A4 lifecount is their sum, plus both
        /// colour counters on a colour device that reports them. For example, 100 + 50 + 30 + 20
        /// gives 200.
        /// </summary>
        private void LifecountA4Constraint(PrinterPollResult p)
        {
            if (p.PrintBw != null && p.CopyBw != null)
            {
                var printAndCopy = p.PrintBw + p.CopyBw;

                if (p.IsColor == true && p.PrintColor != null && p.CopyColor != null)
                {
                    var printAndCopyColor = p.PrintColor + p.CopyColor;
                    FillField("Lifecount A4", p.LifeCountA4, printAndCopy + printAndCopyColor ?? 0, v => p.LifeCountA4 = v);
                }
                else
                {
                    FillField("Lifecount A4", p.LifeCountA4, printAndCopy ?? 0, v => p.LifeCountA4 = v);
                }
            }
            else if (p.IsColor == false && p.LifeCountA4 != null && p.CopyBw != null)
            {
                // Reached only when PrintBw is null, because CopyBw is non-null here. On a mono
                // device, PrintBw is derived as the lifecount minus copies; for example, 1000 −
                // 300 gives 700.
                FillField("Print bw (lifecount A4)", p.PrintBw, p.LifeCountA4 - p.CopyBw ?? 0, v => p.PrintBw = v);
            }
        }

        private void LifecountA3Constraint(PrinterPollResult p)
        {
            // Runs only while LifeCountA3 is still null, so FillField always sets it and never
            // just compares.
            if (p.A3PrintBw != null && p.A3CopyBw != null && p.LifeCountA3 == null)
            {
                var printAndCopy = p.A3PrintBw + p.A3CopyBw;

                if (p.IsColor == true && p.A3PrintColor != null && p.A3CopyColor != null)
                {
                    var printAndCopyColor = p.A3PrintColor + p.A3CopyColor;
                    FillField("Lifecount A3", p.LifeCountA3, printAndCopy + printAndCopyColor ?? 0, v => p.LifeCountA3 = v);
                }
                else
                {
                    FillField("Lifecount A3", p.LifeCountA3, printAndCopy ?? 0, v => p.LifeCountA3 = v);
                }
            }
        }

        private void XeroxColorsConstraint(PrinterPollResult p)
        {
            Log.Debug($"Printer XEROX CONSTRAINT CALCULATED STARTED FOR {p.IpAddress} DATA is PrintBwImpressions:[{p.PrintBwImpressions}] and PrintColorLevel1:[{p.PrintColorLevel1}]");

            if (p.PrintBwImpressions != null && p.PrintColorLevel1 != null)
            {
                Log.Debug($"Printer XEROX CONSTRAINT CALCULATED FOR {p.IpAddress} DATA is PrintBwImpressions:[{p.PrintBwImpressions}] and PrintColorLevel1:[{p.PrintColorLevel1}]");
                // Overwrites PrintColorLevel1 with itself minus PrintBwImpressions, ignoring the
                // current value. For example, 1200 and 800 give 400.
                FillField("Print Color Level 1 calculated", null, (long)p.PrintColorLevel1 - (long)p.PrintBwImpressions, v => p.PrintColorLevel1 = v);
            }
            else
            {
                Log.Debug($"Printer XEROX COSNTRAINT NOT CALCULATED FOR {p.IpAddress} DATA is PrintBwImpressions:[{p.PrintBwImpressions}] and PrintColorLevel1:[{p.PrintColorLevel1}]");
            }
        }

        /// <summary>
        /// Acts only when IsColor is explicitly false; a null flag leaves every colour field as
        /// read.
        /// </summary>
        private void ClearUnusedColorFields(PrinterPollResult printer)
        {
            if (printer.IsColor.HasValue && !printer.IsColor.Value)
            {
                // Each toner reading is replaced with one built from a two-component all-zero
                // identifier and a null value.
                printer.TonerLevelCyan = new MeterReading<int>(new ObjectIdentifier(new uint[2]), null);
                printer.TonerLevelMagenta = new MeterReading<int>(new ObjectIdentifier(new uint[2]), null);
                printer.TonerLevelYellow = new MeterReading<int>(new ObjectIdentifier(new uint[2]), null);

                printer.TonerMaxCapacityCyan = new MeterReading<int>(new ObjectIdentifier(new uint[2]), null);
                printer.TonerMaxCapacityMagenta = new MeterReading<int>(new ObjectIdentifier(new uint[2]), null);
                printer.TonerMaxCapacityYellow = new MeterReading<int>(new ObjectIdentifier(new uint[2]), null);

                printer.TonerRemainingPagesCyan = new MeterReading<int>(new ObjectIdentifier(new uint[2]), null);
                printer.TonerRemainingPagesMagenta = new MeterReading<int>(new ObjectIdentifier(new uint[2]), null);
                printer.TonerRemainingPagesYellow = new MeterReading<int>(new ObjectIdentifier(new uint[2]), null);

                // Runs after the user tasks, so colour counters those tasks set are cleared too.
                // With PrintColor null, PrintingConstraints later falls into its mono branch and
                // fills PrintBw from PrintTotal.
                printer.PrintColor = printer.A3PrintColor = printer.A5Color = printer.CopyColor =
                    printer.A3CopyColor = null;
            }
        }

        /// <summary>
        /// The return value is true if any identity read or user task succeeded. The alerts query's
        /// own result is not used.
        /// </summary>
        public bool Update(PrinterPollResult printer, SnmpCredentials printerCredentials)
        {
            // Update vendor to resolve device technologies for technology selector
            Log.Debug($"Start UpdateVendor for {printer.IpAddress}");
            UpdateVendor(printer);
            Log.Debug($"End UpdateVendor for {printer.IpAddress}");

            // Update all gathered marker toner cartrigit color identificators
            Log.Debug($"Start Reading supplies for {printer.IpAddress}");
            // The colorants read here are passed straight into the supplies query on the next
            // step.
            var colorants = new MarkerColorantsQuery(_eventLog, _snmpQueryFactory).ReadColorants(printer, printerCredentials);
            Log.Debug($"End reading supplies for {printer.IpAddress}");

            // Update the markers with specific colorants
            Log.Debug($"Start UpdateSupplies for {printer.IpAddress}");
            // Supplies must be set before UpdateStandardFields, whose toner-based colour check
            // reads them.
            printer.Supplies = new MarkerSuppliesQuery(_eventLog, _snmpQueryFactory).ReadSupplies(printer, colorants, printerCredentials);
            Log.Debug($"End UpdateSupplies for {printer.IpAddress}");

            Log.Debug($"Start UpdateInputTrays for {printer.IpAddress}");
            UpdateInputTrays(printer, printerCredentials);
            Log.Debug($"End UpdateInputTrays for {printer.IpAddress}");

            Log.Debug($"Start UpdateOutputTrays for {printer.IpAddress}");
            UpdateOutputTrays(printer, printerCredentials);
            Log.Debug($"End UpdateOutputTrays for {printer.IpAddress}");

            Log.Debug($"Start UpdateCovers for {printer.IpAddress}");
            UpdateCovers(printer, printerCredentials);
            Log.Debug($"End UpdateCovers for {printer.IpAddress}");

            Log.Debug($"Start UpdateAlertFields for {printer.IpAddress}");
            new AlertsQuery(_snmpQueryFactory, _eventLog).Update(printer, printerCredentials);
            Log.Debug($"End UpdateAlertFields for {printer.IpAddress}");

            Log.Debug($"Start UpdateStandardFields for {printer.IpAddress}");
            UpdateStandardFields(printer, printerCredentials);
            Log.Debug($"End UpdateStandardFields for {printer.IpAddress}");

            Log.Debug($"Start UpdateUserTasks for {printer.IpAddress}");
            RunTasks(printer, _userTasks, printerCredentials);
            Log.Debug($"End UpdateUserTasks for {printer.IpAddress}");

            Log.Debug($"Start UpdateUserForceTasks for {printer.IpAddress}");
            RunTasks(printer, _userForceValues, printerCredentials);
            Log.Debug($"End UpdateUserForceTasks for {printer.IpAddress}");

            Log.Debug($"Start UpdateUserModifyValueTasks for {printer.IpAddress}");
            RunTasks(printer, _userModifyValues, printerCredentials);
            Log.Debug($"End UpdateUserModifyValueTasks for {printer.IpAddress}");

            // Must follow UpdateStandardFields, which sets IsColor, and precede UpdateConstraints,
            // so the derived counters ignore cleared colour values.
            Log.Debug($"Start ClearUnusedColorFields for {printer.IpAddress}");
            ClearUnusedColorFields(printer);
            Log.Debug($"End ClearUnusedColorFields for {printer.IpAddress}");
            
            Log.Debug($"Start UpdateConstraints for {printer.IpAddress}");
            UpdateConstraints(printer);
            Log.Debug($"End UpdateConstraints for {printer.IpAddress}");
            
            // Applied last, so tasks and constraints still see a null name when none was read.
            if (printer.Name == null)
                printer.Name = printer.IpAddress.ToString();

            return UpdateSuccess;
        }

        /// <summary>
        /// One static logger shared by all instances, named after the declaring type.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
