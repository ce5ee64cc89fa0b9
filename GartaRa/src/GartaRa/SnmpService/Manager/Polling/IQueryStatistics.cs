/*
 * Counters of packets and bytes sent and received, with Add methods that take the byte count of
 * one packet.
 */
using System;

namespace GartaRa.SnmpService.Manager.Polling
{
	public interface IQueryStatistics
	{
		Int32 PacketsSent { get; }
		Int32 PacketsReceived { get; }
		Int32 BytesSent { get; }
		Int32 BytesReceived { get; }

		void AddSentPacket(Int32 bytes);
		void AddReceivedPacket(Int32 bytes);
	}
}
