using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using GartaRa.Data.CollectedData;
using GartaRa.SnmpService.Manager.Discoverer;
using GartaRa.SnmpService.Manager.Profiler;
using log4net;
using Lextm.SharpSnmpLib;
using Server.Data;

namespace GartaRa.SnmpService.Manager
{
    /// <summary>
    /// Runs one discovery over the location's addresses. Each pass sweeps the addresses not yet
    /// identified with one SNMP version and community: v3 first when the location enables it,
    /// then v2c and v1 for every community. Every device that answers is identified and stored
    /// under the discovery; the first pass that identifies a device decides how it is polled.
    /// </summary>
    public class DiscoveryExecutor : IDiscoveryExecutor
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private const int SnmpPort = 161;

        private readonly IDiscoveryConfiguration _configuration;
        private readonly IDiscoveryFactory _discoveryFactory;
        private readonly IDiscoveriesStorage _discoveriesStorage;
        private readonly IProfiler _profiler;
        private readonly IModelDescriptorResolver _modelDescriptorResolver;
        private readonly IMacAddressResolver _macAddressResolver;
        private readonly ISnmpChannelFactory _snmpChannelFactory;
        private readonly ModelsRegistry _modelsRegistry;
        private readonly IEnvironmentSettings _environmentSettings;

        /// <summary>
        /// Progress counters for GetStatus. RunScan resets them; the sweep counts every address it
        /// sends to, and addresses skipped because an earlier pass identified them.
        /// </summary>
        protected string CurrentIp { get; set; }

        protected int IpScanned { get; set; }

        protected int IpCount { get; set; }

        public DiscoveryExecutor(IDiscoveryConfiguration configuration, IDiscoveryFactory discoveryFactory, IDiscoveriesStorage discoveriesStorage, IProfiler profiler,
                                 IModelDescriptorResolver modelDescriptorResolver, IMacAddressResolver macAddressResolver, ISnmpChannelFactory snmpChannelFactory,
                                 ModelsRegistry modelsRegistry, IEnvironmentSettings environmentSettings)
        {
            _configuration = configuration;
            _discoveryFactory = discoveryFactory;
            _discoveriesStorage = discoveriesStorage;
            _profiler = profiler;
            _modelDescriptorResolver = modelDescriptorResolver;
            _macAddressResolver = macAddressResolver;
            _snmpChannelFactory = snmpChannelFactory;
            _modelsRegistry = modelsRegistry;
            _environmentSettings = environmentSettings;
        }

        /// <summary>
        /// Cancellation is logged and rethrown, and the discovery is then not completed. Other
        /// errors are logged and leave the discovery without an end date.
        /// </summary>
        public void RunScan(CancellationToken cancellation)
        {
            Log.Info("discovery started");
            using (new ElapsedTimeProfiler(span => _profiler.Discovery.Time.AddSample(new TimeSpanSample(span))))
            {
                try
                {
                    IDiscovery discovery = _discoveryFactory.Create();
                    DiscoveryIpPool pool = _configuration.GetDiscoveryIps();
                    _profiler.Discovery.Devices.AddSample(new NumberSample(pool.GetSize()));

                    // The discoverer sends over an IPv4 socket and rejects IPv6 addresses.
                    List<IPAddress> addresses = pool.GetAddresses().Where(ip => ip.AddressFamily == AddressFamily.InterNetwork).Distinct().ToList();
                    List<Tuple<VersionCode, string>> passes = GetPasses();

                    IpCount = addresses.Count * passes.Count;
                    IpScanned = 0;
                    CurrentIp = null;
                    Log.Info($"Discovering {addresses.Count} addresses in {passes.Count} passes");

                    var identified = new HashSet<IPAddress>();
                    long packetsSent = 0, packetsReceived = 0, bytesSent = 0, bytesReceived = 0;
                    TimeSpan packetDelay = GetPacketDelay();
                    foreach (var pass in passes)
                    {
                        List<IPAddress> remaining = addresses.Where(ip => !identified.Contains(ip)).ToList();
                        var swept = new HashSet<IPAddress>(remaining);
                        IpScanned += addresses.Count - remaining.Count;
                        if (remaining.Count == 0)
                        {
                            continue;
                        }

                        Log.Info($"Sweeping {remaining.Count} addresses with SNMP {pass.Item1}");
                        BlockingDiscovererResult result = BlockingDiscoverer.Factory
                            .Create(pass.Item1, pass.Item2, SnmpPort, packetDelay)
                            .Discover(remaining.Select(ip =>
                            {
                                CurrentIp = ip.ToString();
                                IpScanned++;
                                return ip;
                            }), cancellation);
                        packetsSent += result.PacketsSent;
                        packetsReceived += result.PacketsReceived;
                        bytesSent += result.BytesSent;
                        bytesReceived += result.BytesReceived;

                        // A cancelled sweep may return a partial result instead of throwing.
                        cancellation.ThrowIfCancellationRequested();

                        // Answers from addresses outside this sweep, and repeated answers, are
                        // ignored.
                        foreach (SnmpDiscoveryResponse response in result.Discoveries.ToList())
                        {
                            IPAddress ip = response.Ip.Address;
                            if (swept.Contains(ip) && !identified.Contains(ip) && TrySavePrinter(discovery, pass.Item1, pass.Item2, response))
                            {
                                identified.Add(ip);
                            }

                            cancellation.ThrowIfCancellationRequested();
                        }
                    }

                    _profiler.Discovery.PacketsSent.AddSample(new NumberSample(packetsSent));
                    _profiler.Discovery.PacketsReceived.AddSample(new NumberSample(packetsReceived));
                    _profiler.Discovery.BytesSent.AddSample(new NumberSample(bytesSent));
                    _profiler.Discovery.BytesReceived.AddSample(new NumberSample(bytesReceived));
                    Log.Info($"Discovered {identified.Count} network devices");

                    // The range rule rewrites visibility; the age rule then only hides.
                    _discoveriesStorage.HideOutOfRangePrinters(pool);
                    _discoveriesStorage.HideOldDiscoveries();

                    Log.Info("discovery complete");
                    discovery.Complete();
                }
                catch (OperationCanceledException)
                {
                    Log.Info("Discovery task cancellation requested");
                    throw;
                }
                catch (Exception exception)
                {
                    Log.Error("Error in discovery", exception);
                }
            }
        }

        /// <summary>
        /// v3 needs no community; the location's and the local communities are tried with v2c
        /// and then with v1.
        /// </summary>
        private List<Tuple<VersionCode, string>> GetPasses()
        {
            var passes = new List<Tuple<VersionCode, string>>();
            if (_configuration.Location.EnableSnmp3)
            {
                passes.Add(Tuple.Create(VersionCode.V3, string.Empty));
            }

            string[] communities = _configuration.GetCommunities(_environmentSettings.Settings.Communities);
            passes.AddRange(communities.Select(community => Tuple.Create(VersionCode.V2, community)));
            passes.AddRange(communities.Select(community => Tuple.Create(VersionCode.V1, community)));
            return passes;
        }

        /// <summary>
        /// The pause before each discovery packet: Minimal 100 ms, Low 50 ms, Medium 20 ms, High
        /// 10 ms. Any other value uses 10 ms, as polling uses its High thread count.
        /// </summary>
        private TimeSpan GetPacketDelay()
        {
            switch (_configuration.GetThroughputUsage())
            {
                case ThroughputUsage.Minimal:
                    return TimeSpan.FromMilliseconds(100);
                case ThroughputUsage.Low:
                    return TimeSpan.FromMilliseconds(50);
                case ThroughputUsage.Medium:
                    return TimeSpan.FromMilliseconds(20);
                default:
                    return TimeSpan.FromMilliseconds(10);
            }
        }

        /// <summary>
        /// Identifies one answering device and stores it, updating the row already kept for its
        /// address. A v3 device whose credentials do not match is not stored, so a later pass may
        /// still find it with a community. Errors never leave this method.
        /// </summary>
        private bool TrySavePrinter(IDiscovery discovery, VersionCode version, string community, SnmpDiscoveryResponse response)
        {
            IPAddress ip = response.Ip.Address;
            CurrentIp = ip.ToString();
            try
            {
                DiscoveredPrinter known = _discoveriesStorage.GetPrinter(ip);
                var credentials = new SnmpCredentials(version, community, ip, response.Report);

                string contextName = null;
                if (version == VersionCode.V3)
                {
                    // The empty string is the default context; polling passes a stored context
                    // name on to its credentials.
                    contextName = !string.IsNullOrWhiteSpace(_environmentSettings.Settings.ContextName) ? _environmentSettings.Settings.ContextName : _configuration.Location.ContextName ?? "";
                    credentials.SetContextName(contextName);
                    // The modes stored for this address are tried first.
                    if (!credentials.FindAuthMode(_environmentSettings, _configuration.Location, known?.Snmp3Auth, known?.Snmp3Priv))
                    {
                        Log.Warn($"Failed to get snmp3 credentials for: {ip}.");
                        return false;
                    }
                }

                ModelDescriptor modelDescriptor = _modelDescriptorResolver.Resolve(credentials);
                TryRegisterModel(modelDescriptor);

                // The table's text columns are NOT NULL, so values that could not be read are
                // stored as empty strings.
                var printer = new DiscoveredPrinter(known?.Id, ip, community)
                {
                    IsHidden = false,
                    MacAddressData = GetMacAddress(credentials).GetAddressBytes(),
                    DiscoveryTime = DateTime.Now,
                    SysObjectId = modelDescriptor.SysObjectId.ToStringWithoutLeadingDot() ?? "",
                    Description = modelDescriptor.SysDescription ?? (response.Variable?.Data as OctetString).ToNormalizedString() ?? "",
                    PrinterKey = modelDescriptor.PrinterKey ?? "",
                    SnmpVersion = (int)version,
                    ContextName = contextName,
                    Snmp3Auth = credentials.Snmp3Auth,
                    Snmp3Priv = credentials.Snmp3Priv
                };
                _discoveriesStorage.Save(printer, discovery);
                Log.Info($"Discovered {ip} with SNMP {version}: {modelDescriptor}");
                return true;
            }
            catch (Exception exception)
            {
                Log.Error($"Error identifying {ip}", exception);
                return false;
            }
        }

        /// <summary>
        /// A models directory failure is only logged; the device is still stored.
        /// </summary>
        private void TryRegisterModel(ModelDescriptor modelDescriptor)
        {
            try
            {
                _modelsRegistry.RegisterModel(modelDescriptor).GetAwaiter().GetResult();
            }
            catch (Exception exception)
            {
                Log.Warn($"Registering model {modelDescriptor} failed", exception);
            }
        }

        /// <summary>
        /// The first address the resolver finds, as polling takes it; PhysicalAddress.None (no
        /// bytes) when none can be read.
        /// </summary>
        private PhysicalAddress GetMacAddress(SnmpCredentials credentials)
        {
            try
            {
                using (var channel = _snmpChannelFactory.Create(credentials))
                {
                    return _macAddressResolver.Resolve(channel).Select(a => a.Item1).FirstOrDefault() ?? PhysicalAddress.None;
                }
            }
            catch (Exception exception)
            {
                Log.Warn($"Reading the MAC address of {credentials.IpAddress} failed", exception);
                return PhysicalAddress.None;
            }
        }

        /// <summary>
        /// Example: 3 of 8 addresses swept gives "37.50% - " followed by the current IP. It
        /// returns null until a run has counted at least one address.
        /// </summary>
        public string GetStatus()
        {
            if (IpCount > 0)
            {
                return $"{IpScanned / (double)IpCount * 100:0.00}% - {CurrentIp}";
            }
            return null;
        }
    }
}
