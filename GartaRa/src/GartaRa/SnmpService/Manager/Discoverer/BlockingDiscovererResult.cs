/*
 * Holds the results of one discovery run: packet and byte counters plus the valid responses, all
 * filled in by the discoverer's callbacks. Discoveries is created in the constructor and cannot be
 * replaced, so it is never null.
 */
using System.Collections.Generic;

namespace GartaRa.SnmpService.Manager.Discoverer
{
    public class BlockingDiscovererResult
    {
        public BlockingDiscovererResult()
        {
            Discoveries = new List<SnmpDiscoveryResponse>();
        }

        public long PacketsSent { get; set; }
        public long PacketsReceived { get; set; }
        public long BytesSent { get; set; }
        public long BytesReceived { get; set; }
        public List<SnmpDiscoveryResponse> Discoveries { get; }
    }
}
