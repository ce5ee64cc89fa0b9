/*
 * Storage contract for polls and per-printer poll results. It finds the latest result by IP,
 * optionally narrowed by MAC bytes, or by id. It reads related covers, trays, supplies and alerts
 * by a nullable id, saves a result together with its meter events, and marks a poll as sent.
 * ReadPoll takes a SqliteDataReader, which ties the contract to Microsoft.Data.Sqlite.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;

using GartaRa.Data.CollectedData;
using GartaRa.Data.Remote;

using Microsoft.Data.Sqlite;

using log4net;

namespace GartaRa.SnmpService.Manager
{
	public interface IPollingStorage
	{
		PrinterPollResult GetLastPolled(IPAddress ip);
		PrinterPollResult GetLastPolled(IPAddress ip, byte[] macData);
		PrinterPollResult GetPolledPrinterById(long id);

		List<PrinterCover> GetCovers(long? id);
		List<PrinterInputTray> GetInputTrays(long? id);
		List<PrinterOutputTray> GetOutputTrays(long? id);
		List<PrinterSupply> GetSupplies(long? id);
		List<PrinterAlert> GetAlerts(long? id);

		Poll ReadPoll(SqliteDataReader rdr);
		Poll GetLastPollBefore(DateTime beforeDate);
		PrinterPollResult GetPolling(Poll poll, DiscoveredPrinter printer);

		List<PrinterPollResult> GetPolledPrinters(long pollId);

		List<MeterEvent> GetEventsFor(long printerPollId);

		void Save(IPoll poll, PrinterPollResult printer, IEnumerable<MeterEvent> meterEvents);

		Poll GetPollById(long id);
		void MarkAsSent(Poll poll);
	}
}
