using System;
using System.Net;

namespace GartaRa.Data.CollectedData
{
    /// <summary>
    /// One row of the DiscoveredPrinter table. Id is null until the printer is first saved.
    /// </summary>
    public class DiscoveredPrinter
    {
        public DiscoveredPrinter(long? id, IPAddress ipAddress, string community)
        {
            Id = id;
            IpAddress = ipAddress;
            Community = community;
        }

        public long? Id { get; set; }

        public IPAddress IpAddress { get; set; }

        public string Community { get; set; }

        public byte[] MacAddressData { get; set; }

        public bool IsHidden { get; set; }

        public DateTime DiscoveryTime { get; set; }

        public long? DiscoveryId { get; set; }

        public string SysObjectId { get; set; }

        public string Description { get; set; }

        public string PrinterKey { get; set; }

        /// <summary>
        /// The SNMP message version number (0 for v1, 1 for v2c, 3 for v3).
        /// </summary>
        public int SnmpVersion { get; set; }

        public string ContextName { get; set; }

        public Snmp3AuthProtocol? Snmp3Auth { get; set; }

        public Snmp3PrivProtocol? Snmp3Priv { get; set; }
    }

    /// <summary>
    /// A discovered printer with its latest poll result, which is null when it was never polled.
    /// </summary>
    public class DiscoveredPrinterWithPoll
    {
        public DiscoveredPrinterWithPoll(DiscoveredPrinter printer, PrinterPollResult lastPoll)
        {
            Printer = printer;
            LastPoll = lastPoll;
        }

        public DiscoveredPrinter Printer { get; }

        public PrinterPollResult LastPoll { get; }
    }
}
