/*
 * Runs one polling pass over all visible discovered devices. DoWork creates a poll and hands each
 * device to a ThreadedTasklist sized by the throughput setting. After waiting for the tasklist, it
 * folds the per-device statistics into the profiler and completes the poll. Each RunPollingAsync
 * call resolves SNMP credentials and the device model and fetches that model's poll table. It then
 * either queries the device directly and stores the result, or, when the location enables
 * transactional polling, delegates to TransactionalPoller and saves its mibwalk data. IpCount,
 * IpScanned and CurrentIp are written while devices are polled and feed the progress text of
 * GetStatusDescription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaRa.Data.CollectedData;
using GartaRa.Data.Remote;
using GartaRa.SnmpService.Manager.Polling;
using static GartaRa.SnmpService.Manager.Polling.PrinterSnmpQuery;
using GartaRa.SnmpService.Manager.Polling.Queries;
using GartaRa.SnmpService.Manager.Profiler;
using GartaRa.SnmpService.Manager.Tasks;
using GartaRa.SnmpService.TransactionalPolling;
using log4net;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Server.Data;

namespace GartaRa.SnmpService.Manager
{
    public class PollingScanner : IPollingScanner
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string _agentVersion;
        private readonly IEnvironmentSettings _environmentSettings;

        private readonly SqliteMibwalkResultsRepository _mibwalkResultsRepository;
        private readonly IPollingStorage _pollingStorage;
        private readonly IPollFactory _pollFactory;
        private readonly IDiscoveriesStorage _discoveriesStorage;
        private readonly IPollingConfiguration _pollingConfiguration;
        private readonly IPollTableSource _pollTableSource;
        private readonly IProfiler _profiler;
        private readonly IMacAddressResolver _macAddressResolver;
        private readonly IModelDescriptorResolver _modelDescriptorResolver;
        private readonly ISnmpChannelFactory _snmpChannelFactory;
        private readonly ModelsRegistry _modelsRegistry;

        /// <summary>
        /// Holds the address of the device whose polling started last. With several threads
        /// running, it names only one of the devices in progress.
        /// </summary>
        protected string CurrentIp { get; set; }

        /// <summary>
        /// The property wraps a field because Interlocked.Increment needs the counter by ref, and a
        /// property cannot be passed that way.
        /// </summary>
        protected int IpScanned { get => _ipScanned; set => _ipScanned = value; }

        // The polling threads count devices at once, so the increment is atomic.
        private int _ipScanned;

        /// <summary>
        /// This is the number of devices in the current pass. While it is zero,
        /// GetStatusDescription returns null.
        /// </summary>
        protected int IpCount { get; set; }

        /// <summary>
        /// The map is static and replaced at the start of each DoWork, so all scanner instances
        /// read whichever vendor map was loaded last.
        /// </summary>
        public static Dictionary<string, string> Vendors { get; set; }

        /// <summary>
        /// Pairs a discovered device with the statistics its polling produces. Result stays null
        /// until RunPollingAsync reaches its last statement for that device.
        /// </summary>
        public class PrinterPolling
        {
            /// <summary>
            /// Samples for one device. AddProfilingData adds each of them to the matching profiler
            /// series.
            /// </summary>
            public class PrinterPollingResult
            {
                public PrinterPollingResult(Sample<TimeSpan> time, Sample<TimeSpan> pollTableRetrievalTime, Sample<long> packetsSent, Sample<long> packetsReceived, Sample<long> bytesSent, Sample<long> bytesReceived, Sample<long> oidRequests, Sample<long> oidTaskCount)
                {
                    Time = time;
                    PollTableRetrievalTime = pollTableRetrievalTime;
                    PacketsSent = packetsSent;
                    PacketsReceived = packetsReceived;
                    BytesSent = bytesSent;
                    BytesReceived = bytesReceived;
                    OidRequests = oidRequests;
                    OidTaskCount = oidTaskCount;
                }

                public Sample<TimeSpan> Time { get; }

                public Sample<TimeSpan> PollTableRetrievalTime { get; }

                public Sample<long> PacketsSent { get; }

                public Sample<long> PacketsReceived { get; }

                public Sample<long> BytesSent { get; }

                public Sample<long> BytesReceived { get; }

                public Sample<long> OidRequests { get; }

                public Sample<long> OidTaskCount { get; }
            }

            public PrinterPolling(DiscoveredPrinter discoveredPrinter)
            {
                DiscoveredPrinter = discoveredPrinter;
            }

            public DiscoveredPrinter DiscoveredPrinter { get; }

            public PrinterPollingResult Result { get; set; }
        }

        public PollingScanner(IPollingStorage pollingStorage, IPollFactory pollFactory, IDiscoveriesStorage discoveriesStorage, IPollingConfiguration configuration, IPollTableSource pollTableSource,
                              IProfiler profiler, IMacAddressResolver macAddressResolver, IModelDescriptorResolver modelDescriptorResolver, ISnmpChannelFactory snmpChannelFactory,
                              ModelsRegistry modelsRegistry, string agentVersion, IEnvironmentSettings environmentSettings, SqliteMibwalkResultsRepository mibwalkResultsRepository)
        {
            _pollingStorage = pollingStorage;
            _pollFactory = pollFactory;
            _discoveriesStorage = discoveriesStorage;
            _pollingConfiguration = configuration;
            _pollTableSource = pollTableSource;
            _profiler = profiler;
            _macAddressResolver = macAddressResolver;
            _modelDescriptorResolver = modelDescriptorResolver;
            _snmpChannelFactory = snmpChannelFactory;
            _modelsRegistry = modelsRegistry;
            _agentVersion = agentVersion;
            _environmentSettings = environmentSettings;
            _mibwalkResultsRepository = mibwalkResultsRepository;
        }

        /// <summary>
        /// Polls one device under the shared poll. Both try blocks catch every exception before
        /// Result is assigned, so statistics are recorded even when polling fails.
        /// </summary>
        protected async Task RunPollingAsync(IPoll poll, PrinterPolling printerPolling)
        {
            DiscoveredPrinter printer = printerPolling.DiscoveredPrinter;

            // Null samples and zero counts are what gets reported for any measurement the failure
            // happened before.
            Sample<TimeSpan> time = new NullSample<TimeSpan>();
            QueryStatistics queryStatistics = new();
            // queryStatistics is created per call and handed to the query factory, so the packet
            // and byte counters read at the end belong to this device alone.
            PrinterQueryFactory snmpQueryFactory = new(queryStatistics);
            Sample<long> oidRequests = new NumberSample(0L);
            Sample<long> oidTaskCount = new NumberSample(0L);
            Sample<TimeSpan> pollTableRetrievalTime = new NullSample<TimeSpan>();

            try
            {
                // The callback assigns time when the using block is disposed, so the total covers
                // everything inside it, failures included.
                using (new ElapsedTimeProfiler(span => time = new TimeSpanSample(span)))
                {
                    Interlocked.Increment(ref _ipScanned);

                    CurrentIp = printer.IpAddress.ToString();

                    // poll.Id and printer.Id are nullable. If either one is unset, .Value throws,
                    // and the outer catch logs it.
                    PrinterPollResult printerPollResult = new PrinterPollResult(poll.Id.Value, printer.Id.Value, printer.IpAddress, printer.Community);

                    bool success = false;
                    EventLog events = new();

                    try
                    {
                        printerPollResult.MeterTime = DateTime.Now;

                        ReportMessage reportMessage = null;

                        // =================================
                        // GET Printer Configuration
                        // =================================
                        if (printer.SnmpVersion == (int)VersionCode.V3)
                        {
                            // For SNMPv3, a discovery request to port 161 with a 2500 ms timeout
                            // fetches the report message that the credentials are built from. A
                            // nonzero error status is only logged, and polling goes on.
                            reportMessage = Messenger
                                .GetNextDiscovery(SnmpType.GetRequestPdu)
                                .GetResponse(2500, new(printer.IpAddress, 161));
                            if (reportMessage.Pdu().ErrorStatus != Integer32.Zero)
                            {
                                Log.Warn($"Getting printer params failed during polling. Ip: {printer.IpAddress}. Snmp error code: {reportMessage.Pdu().ErrorStatus}");
                            }
                        }

                        // reportMessage stays null for devices that are not v3.
                        var credentials = new SnmpCredentials((VersionCode)printer.SnmpVersion, printer.Community, printer.IpAddress, reportMessage);
                        if (printer.ContextName != null)
                        {
                            credentials.SetContextName(printer.ContextName);
                        }

                        // Failing to find the v3 auth mode is only logged. Polling continues with
                        // whatever the credentials hold.
                        if (!credentials.FindAuthMode(_environmentSettings, _pollingConfiguration.LocationConfig, printer.Snmp3Auth, printer.Snmp3Priv))
                        {
                            Log.Warn($"Failed to get snmp3 credentials for: {printer.IpAddress}.");
                        }

                        ModelDescriptor modelDescriptor =
                            _modelDescriptorResolver.Resolve(credentials);
                        await _modelsRegistry.RegisterModel(modelDescriptor);

                        PollTable pollTable;
                        // This times only the table lookup, separately from the device's total
                        // time.
                        using (new ElapsedTimeProfiler(span => pollTableRetrievalTime = new TimeSpanSample(span)))
                        {
                            pollTable =
                                _pollTableSource.GetPollTableFor(modelDescriptor, _agentVersion,
                                    _pollingConfiguration.LocationConfig.Identifier);
                        }

                        // =================================
                        // GET Printer Details
                        // =================================

                        if (!_pollingConfiguration.LocationConfig.EnableTransactionalPolling)
                        {
                            // On the direct path, the identity fields come from the resolved
                            // model, and the query fills the rest.
                            printerPollResult.SysObjectId = modelDescriptor.SysObjectId.ToStringWithoutLeadingDot();
                            printerPollResult.PrinterKey = modelDescriptor.PrinterKey;
                            printerPollResult.Model = modelDescriptor.ModelName;

                            // One request is counted per device, while the task count is the size
                            // of the full poll table.
                            oidRequests = new NumberSample(1L);
                            oidTaskCount = new NumberSample(pollTable.Count);

                            PollPrinterQuery pollPrinter = new(snmpQueryFactory, events, pollTable, Vendors, _macAddressResolver, _snmpChannelFactory);
                            // The return value decides below whether this result or one rebuilt
                            // from the last stored result gets saved.
                            success = pollPrinter.Update(printerPollResult, credentials);
                        }

                        // =================================
                        // TRY transaction polling
                        // =================================

                        if (_pollingConfiguration.LocationConfig.EnableTransactionalPolling)
                        {
                            // The transactional path replaces printerPollResult with the poller's
                            // own result and persists the mibwalk data here, which is why the save
                            // step below only runs for the direct path.
                            TransactionalPollResult pollResult = TransactionalPoller.TryPoll(
                                poll,
                                printer,
                                modelDescriptor,
                                events,
                                pollTable,
                                _snmpChannelFactory,
                                _macAddressResolver,
                                Vendors,
                                _environmentSettings,
                                _pollingConfiguration,
                                credentials);

                            success = pollResult.IsSuccess;
                            _mibwalkResultsRepository.Save(poll, pollResult.ToDto());
                            printerPollResult = pollResult.PrinterPollResult;
                        }
                    }
                    catch (Exception exception)
                    {
                        // A failure on either path is logged and marks the device unsuccessful, so
                        // the fallback below still runs for the direct path.
                        Log.Error($"Error updating printer: {exception}", exception);
                        success = false;
                    }

                    if (!_pollingConfiguration.LocationConfig.EnableTransactionalPolling)
                    {
                        if (!success)
                        {
                            Log.Info($"Polling {printer.IpAddress} with community '{printer.Community}' has failed");
                            // On failure, a new result is built from the last stored result for
                            // the same address and MAC, together with a polling-error event. With
                            // no stored history, nothing is saved for this device.
                            PrinterPollResult last = _pollingStorage.GetLastPolled(printer.IpAddress, printer.MacAddressData);
                            if (last != null)
                            {
                                printerPollResult = new(poll.Id.Value, printer.Id.Value, printer.IpAddress, printer.Community, last);
                                events.AddEvent(new MeterEvent { Type = "Polling", Status = MeterStatus.Error, Oid = null, Name = "Polling error", Details = "Polling did not succeed" });
                            }
                            else
                            {
                                printerPollResult = null;
                            }
                        }

                        if (printerPollResult != null)
                        {
                            _pollingStorage.Save(poll, printerPollResult, events.GetUserEvents());
                            Log.Info($"Polling {printer.IpAddress} with community '{printer.Community}' succeeded");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // This catches failures outside the inner try, such as a missing poll or device
                // id, so the statistics below are still recorded.
                Log.Error("Error updating printer", exception);
            }

            // The result is built after both catches, so every device whose polling reaches this
            // line gets a Result, even a failed one.
            printerPolling.Result = new PrinterPolling.PrinterPollingResult(time, pollTableRetrievalTime, new NumberSample(queryStatistics.PacketsSent),
                                                                            new NumberSample(queryStatistics.PacketsReceived), new NumberSample(queryStatistics.BytesSent),
                                                                            new NumberSample(queryStatistics.BytesReceived), oidRequests, oidTaskCount);
        }

        /// <summary>
        /// Runs one full pass on the calling thread. Cancellation is rethrown without completing or
        /// cancelling the poll, while any other failure cancels the poll if it was already created.
        /// </summary>
        public void DoWork(CancellationToken token)
        {
            Log.Info("poll started");
            IPoll poll = null;
            // oidRequests is summed across devices and recorded after the timed block. After a
            // non-cancellation failure it is still recorded, usually as zero.
            Sample<long> oidRequests = new NumberSample(0L);
            using (new ElapsedTimeProfiler(span => _profiler.Polling.Time.AddSample(new TimeSpanSample(span))))
            {
                try
                {
                    // Vendors is loaded before any device task starts, because every
                    // RunPollingAsync call reads it.
                    Vendors = _pollingConfiguration.GetVendors();
                    List<PrinterPolling> printersPolling = _discoveriesStorage
                        .GetVisibleDiscoveries()
                        .Select(printer => new PrinterPolling(printer)).ToList();

                    // The progress counters are reset before work begins, so GetStatusDescription
                    // reports on this pass only.
                    IpCount = printersPolling.Count;
                    IpScanned = 0;         // Already scanned amount
                    CurrentIp = null;
                    _profiler.Polling.Devices.AddSample(new NumberSample(printersPolling.Count));
                    Log.Info($"Polling {printersPolling.Count} network devices");

                    // An exception before this line leaves poll null, which is why the catch below
                    // uses a null-conditional Cancel.
                    poll = _pollFactory.CreatePoll();

                    // Each work item is cast back to PrinterPolling, the type the list was built
                    // from, and all tasks share the same poll.
                    Tasklist tasklist = new(){WorkObjects = printersPolling, OnItemArrived = workItem => RunPollingAsync(poll, (PrinterPolling)workItem)};
                    ThreadedTasklist threadedTasksList = GetThreadedTasksList();
                    threadedTasksList.RunWork(tasklist);
                    threadedTasksList.WaitUntilDone(token);

                    // Profiling runs only after WaitUntilDone, once the device tasks have written
                    // their Results. Its errors are swallowed so they cannot cancel a poll that
                    // otherwise finished.
                    TryAddProfilingData(printersPolling, ref oidRequests);

                    Log.Info("poll complete");
                    poll.Complete();
                }
                catch (OperationCanceledException)
                {
                    Log.Info("Polling task cancellation requested");
                    throw;
                }
                catch (Exception exception)
                {
                    Log.Error("Error in polling", exception);
                    poll?.Cancel();
                }
            }
            _profiler.Polling.OidRequests.AddSample(oidRequests);
        }

        /// <summary>
        /// Maps throughput usage to a thread count: Low 1, Medium 4, High 10, VeryHigh 20. Any
        /// other value uses 10.
        /// </summary>
        private ThreadedTasklist GetThreadedTasksList()
        {
            int numberOfThreads;

            switch (_pollingConfiguration.GetThroughputUsage())
            {
                case ThroughputUsage.Low:
                    numberOfThreads = 1;
                    break;
                case ThroughputUsage.Medium:
                    numberOfThreads = 4;
                    break;
                case ThroughputUsage.High:
                    numberOfThreads = 10;
                    break;
                case ThroughputUsage.VeryHigh:
                    numberOfThreads = 20;
                    break;
                default:
                    numberOfThreads = 10;
                    break;
            }

            Log.Debug($"Polling with {numberOfThreads} threads");
            return new ThreadedTasklist { NumThreads = numberOfThreads };
        }

        private void TryAddProfilingData(IEnumerable<PrinterPolling> printersPolling, ref Sample<long> oidRequests)
        {
            try
            {
                AddProfilingData(printersPolling, ref oidRequests);
            }
            catch (Exception e)
            {
                Log.Warn("Unable to add profiling data", e);
            }
        }

        /// <summary>
        /// Devices without a Result are skipped. oidRequests is built up through Add and returned
        /// by ref, so DoWork sees the sum. For example, three devices on the direct path give 1
        /// each, for 3, and transactional devices add 0.
        /// </summary>
        private void AddProfilingData(IEnumerable<PrinterPolling> printersPolling, ref Sample<long> oidRequests)
        {
            foreach (PrinterPolling printerPolling in printersPolling.Where(printerPolling => printerPolling.Result != null))
            {
                _profiler.Polling.TimePerDevice.AddSample(printerPolling.Result.Time);
                _profiler.Polling.CachedPollTableRetrievalTime.AddSample(printerPolling.Result.PollTableRetrievalTime);

                _profiler.Polling.PacketsSentPerDevice.AddSample(printerPolling.Result.PacketsSent);
                _profiler.Polling.PacketsReceivedPerDevice.AddSample(printerPolling.Result.PacketsReceived);
                _profiler.Polling.BytesSentPerDevice.AddSample(printerPolling.Result.BytesSent);
                _profiler.Polling.BytesReceivedPerDevice.AddSample(printerPolling.Result.BytesReceived);

                _profiler.Polling.OidTaskCount.AddSample(printerPolling.Result.OidTaskCount);

                oidRequests = oidRequests.Add(printerPolling.Result.OidRequests);
            }
        }

        /// <summary>
        /// Reports the share of devices started with two decimals, followed by the last started
        /// address. For example, 3 of 8 gives "37.50% - " and then the IP. It returns null before
        /// any pass or when no device is visible.
        /// </summary>
        public string GetStatusDescription()
        {
            if (IpCount > 0)
            {
                return $"{IpScanned / (double)IpCount * 100:0.00}% - {CurrentIp}";
            }
            return null;
        }
    }
}
