/*
 * Stores printer poll results in SQLite through one shared IDatabase connection and loads them
 * back. A save inserts one PolledPrinter row and reads back its new rowid. It then inserts the
 * supplies, alerts, input trays, output trays and covers under that rowid, and afterwards hands
 * the meter events to a LoggingPoll. A load reads one or more PolledPrinter rows, builds each
 * result by column name, then fills the five child lists with one query each. Poll rows are read
 * by ID or by end date, and MarkAsSent stamps their report date. All database access runs under
 * lock(_database), and nested loads work because a C# lock can be re-entered by the thread that
 * already holds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using GartaRa.Data;
using GartaRa.Data.CollectedData;
using GartaRa.Data.Remote;
using GartaRa.SnmpService.Manager.Polling;
using log4net;
using Microsoft.Data.Sqlite;
using MeterEvent = GartaRa.Data.Remote.MeterEvent;

namespace GartaRa.SnmpService.Manager
{
	/// <summary>
	/// This class implements IPollingStorage on top of one shared IDatabase connection. Every
	/// command is created from _database.Connection. Reads and writes lock on _database, so a read
	/// never runs on the connection while a save holds its transaction open.
	/// </summary>
	public class SqlLitePollingStorage : IPollingStorage
	{
		/// <summary>
		/// This one instance is both where every command's connection comes from and the object
		/// every method locks on. Passing the same IDatabase to other code that also locks it
		/// serializes that code with this class.
		/// </summary>
		private readonly IDatabase _database;

		/// <summary>
		/// Only stores the reference. Nothing is opened or validated here, so the connection must
		/// be ready before the first read or save.
		/// </summary>
		public SqlLitePollingStorage(IDatabase database)
		{
			_database = database;
		}

		/// <summary>
		/// Passing null as the MAC means the newest row for this IP is returned, whatever MAC
		/// address it was stored with.
		/// </summary>
		public PrinterPollResult GetLastPolled(IPAddress ip)
		{
			return GetLastPolled(ip, null);
		}

		public PrinterPollResult GetLastPolled(IPAddress ip, byte[] macData)
		{
			lock (_database)
			using (var cmd = _database.Connection.CreateCommand())
			{
				// A NULL @macAddress makes the MAC condition true for every row, so the MAC filter
				// is optional and only the IP address has to match. The newest row comes first, and
				// only the first row read is returned.
				cmd.CommandText = @"SELECT * FROM PolledPrinter
                                    WHERE IpAddress = @ipAddress and (@macAddress IS NULL OR MacAddress = @macAddress)
                                    ORDER BY ID DESC";
				bool isIP6 = ip.AddressFamily == AddressFamily.InterNetworkV6;
				var paramIp = new SqliteParameter("@ipAddress", SqliteType.Blob, isIP6 ? 16 : 4){Value = ip.GetAddressBytes()};
				// The cast to object lets ?? fall back to DBNull.Value, which binds SQL NULL. The
				// IS NULL branch of the query needs that to skip the MAC test.
				var paramMac = new SqliteParameter("@macAddress", SqliteType.Blob, 6){Value = (object)macData ?? DBNull.Value};

				cmd.Parameters.Add(paramIp);
				cmd.Parameters.Add(paramMac);
				// Returning inside the nested usings disposes the reader and the command before
				// the lock is released.
				using (var rdr = cmd.ExecuteReader())
				{
					if (!rdr.Read())
						return null;

					// The reader is still open here while the materializer runs five more child
					// queries on the same connection. This happens on the same thread that holds
					// the lock.
					return MaterializePrinterPollResult(rdr);
				}
			}
		}

		/// <summary>
		/// Lists its columns by name instead of using SELECT *. Returns null when no PolledPrinter
		/// row has this ID, and otherwise a fully loaded result including its child lists.
		/// </summary>
		public PrinterPollResult GetPolledPrinterById(long id)
		{
			lock (_database)
			using (var cmd = _database.Connection.CreateCommand())
			{
				cmd.CommandText = @"select ID, pollID, ipAddress, community, discoveredPrinterID, sysObjectId, printerKey, printerName, printerManufacturer, printerTechnology, 
                            isColor, model, serialNumber, macAddress, macAddresses, firmware,
                            bwTotal, colorTotal, 
                            faxColorIncludeInTotals, faxBwIncludeInTotals, scanColorIncludeInTotals, scanBwIncludeInTotals,
                            printTotal, printColor, printBw, printBwImpressions, printImpressionsTotal,
                            printColorLevel1, printColorLevel2, printColorLevel3,
                            copyTotal, copyColor, copyBw,
                            faxTotal, faxColor, faxBw,
                            scanTotal, scanColor, scanBw,
                            lifeCountA4, lifeCountA3,
                            duplexTotal, duplexBw, duplexColor,
                            a3PrintTotal, a3PrintBw, a3PrintColor, a3PrintBwIncludeInTotals, a3PrintColorIncludeInTotals,
                            a3CopyTotal, a3CopyBw, a3CopyColor, a3CopyBwIncludeInTotals, a3CopyColorIncludeInTotals,
                            a5Total, a5Bw, a5Color,
                            tonerLevelBlack, tonerLevelCyan, tonerLevelMagenta, tonerLevelYellow,
                            tonerMaxCapacityBlack, tonerMaxCapacityCyan, tonerMaxCapacityMagenta, tonerMaxCapacityYellow,
                            tonerRemainingPagesBlack, tonerRemainingPagesCyan, tonerRemainingPagesMagenta, tonerRemainingPagesYellow,
                            tonerLevelBlackOid, tonerLevelCyanOid, tonerLevelMagentaOid, tonerLevelYellowOid,
                            tonerMaxCapacityBlackOid, tonerMaxCapacityCyanOid, tonerMaxCapacityMagentaOid, tonerMaxCapacityYellowOid,
                            tonerRemainingPagesBlackOid, tonerRemainingPagesCyanOid, tonerRemainingPagesMagentaOid, tonerRemainingPagesYellowOid,

                            MeterTime, PageCount, PowerOnCount, DeviceStatus, PrinterStatus, SysUpTime,
                            A3FaxBw, A3FaxColor, A3FaxMonoOr2Color, A3ScanBw, A3ScanColor, A3ScanMonoOr2Color, A3CopyMonoOr2Color, A3PrintMonoOr2Color, ScanFaxBw, ScanFaxColor, ScanFaxMonoOr2Color,
                            PrintMonoOr2Color, CopyMonoOr2Color, FaxMonoOr2Color, ScanMonoOr2Color, Custom1Bw, Custom12Color, Custom1Color, Custom1Total, Custom2Bw, Custom22Color, Custom2Color, Custom2Total,
                            A3DuplexBw, A3DuplexColor, FaxSent, PrintedAreaM2, PrintedAreaIn2, A3SimplexBw, A3SimplexColor, A4SimplexBw, A4SimplexColor, A4DuplexBw, A4DuplexColor,
                            EngineLifecount, EngineBw, EngineColor
                        from PolledPrinter
                        where ID = @id";

				// The ID is bound as an integer to match the rowid-style ID column that
				// SavePolledPrinter's last_insert_rowid() produces.
				cmd.Parameters.Add("@id", SqliteType.Integer).Value = id;

				using (var rdr = cmd.ExecuteReader())
				{
					if (rdr.Read())
					{
						return MaterializePrinterPollResult(rdr);
					}

					return null;
				}
			}
		}

		/// <summary>
		/// The reader must already be positioned on a row by a successful Read(), and that row must
		/// carry every column named below. The same method serves GetLastPolled,
		/// GetPolledPrinterById and GetPolledPrinters.
		/// </summary>
		private PrinterPollResult MaterializePrinterPollResult(SqliteDataReader rdr)
		{
			// The IPAddress(byte[]) constructor picks the family from the byte count: 4 bytes give
			// IPv4 and 16 give IPv6. Any other length throws ArgumentException, so the stored blob
			// must have been written by the 4/16-byte encoding used on save.
			IPAddress ipAddress = new IPAddress(rdr.Get<byte[]>("ipAddress"));
			string community = rdr.Get<string>("community");
			// pollID and discoveredPrinterID go into the constructor. They are the two keys
			// GetPolling searches on to find this row again.
			long pollId = rdr.Get<long>("pollID");
			long printerId = rdr.Get<long>("discoveredPrinterID");

			// Columns are read by name, not by position. This lets both the SELECT * queries and
			// the explicit column list in GetPolledPrinterById feed the same materializer.
			// MacAddresses is rebuilt by splitting on single spaces, which mirrors the
			// String.Join(" ") in SavePolledPrinter; an empty list comes back empty. A NULL isColor
			// (colour mode unknown) stays null.
			var result = new PrinterPollResult(pollId, printerId, ipAddress, community)
				{
					Id = rdr.Get<long>("ID"),
					SysObjectId = rdr.Get<string>("sysObjectId"),
					PrinterKey = rdr.Get<string>("printerKey"),
					SerialNumber = rdr.Get<string>("serialNumber"),
					MacAddress = new PhysicalAddress(rdr.Get<byte[]>("macAddress")),
					MacAddresses = rdr.Get<string>("macAddresses").Split(' ', StringSplitOptions.RemoveEmptyEntries),
					Name = rdr.Get<string>("printerName"),
					Manufacturer = rdr.Get<string>("printerManufacturer"),
					Technology = rdr.Get<int>("printerTechnology"),
					IsColor = rdr.Get<bool?>("isColor"),
					Model = rdr.Get<string>("model"),
					Firmware = rdr.Get<string>("firmware"),
					PrintTotal = rdr.Get<long?>("printTotal"),
					BwTotal = rdr.Get<long?>("bwTotal"),
					ColorTotal = rdr.Get<long?>("colorTotal"),
					FaxBwIncludedInTotals = rdr.Get<bool>("faxBwIncludeInTotals"),
					FaxColorIncludedInTotals = rdr.Get<bool>("faxColorIncludeInTotals"),
					ScanColorIncludedInTotals = rdr.Get<bool>("scanColorIncludeInTotals"),
					ScanBwIncludedInTotals = rdr.Get<bool>("scanBwIncludeInTotals"),
					A3PrintBwIncludedInTotals = rdr.Get<bool>("a3PrintBwIncludeInTotals"),
					A3PrintColorIncludedInTotals = rdr.Get<bool>("a3PrintColorIncludeInTotals"),
					A3CopyColorIncludedInTotals = rdr.Get<bool>("a3CopyColorIncludeInTotals"),
					A3CopyBwIncludedInTotals = rdr.Get<bool>("a3CopyBwIncludeInTotals"),
					PrintColor = rdr.Get<long?>("printColor"),
					PrintBwImpressions = rdr.Get<long?>("printBwImpressions"),
					PrintImpressionsTotal = rdr.Get<long?>("printImpressionsTotal"),
					PrintColorLevel1 = rdr.Get<long?>("printColorLevel1"),
					PrintColorLevel2 = rdr.Get<long?>("printColorLevel2"),
					PrintColorLevel3 = rdr.Get<long?>("printColorLevel3"),
					PrintBw = rdr.Get<long?>("printBw"),
					CopyTotal = rdr.Get<long?>("copyTotal"),
					CopyColor = rdr.Get<long?>("copyColor"),
					CopyBw = rdr.Get<long?>("copyBw"),
					FaxTotal = rdr.Get<long?>("faxTotal"),
					FaxColor = rdr.Get<long?>("faxColor"),
					FaxBw = rdr.Get<long?>("faxBw"),
					ScanTotal = rdr.Get<long?>("scanTotal"),
					ScanColor = rdr.Get<long?>("scanColor"),
					ScanBw = rdr.Get<long?>("scanBw"),
					TonerLevelBlack = new MeterReading<int>(rdr.Get<string>("tonerLevelBlackOid"), rdr.Get<int?>("tonerLevelBlack")),
					TonerLevelCyan = new MeterReading<int>(rdr.Get<string>("tonerLevelCyanOid"), rdr.Get<int?>("tonerLevelCyan")),
					TonerLevelMagenta = new MeterReading<int>(rdr.Get<string>("tonerLevelMagentaOid"), rdr.Get<int?>("tonerLevelMagenta")),
					TonerLevelYellow = new MeterReading<int>(rdr.Get<string>("tonerLevelYellowOid"), rdr.Get<int?>("tonerLevelYellow")),
					TonerMaxCapacityBlack = new MeterReading<int>(rdr.Get<string>("tonerMaxCapacityBlackOid"), rdr.Get<int?>("tonerMaxCapacityBlack")),
					TonerMaxCapacityCyan = new MeterReading<int>(rdr.Get<string>("tonerMaxCapacityCyanOid"), rdr.Get<int?>("tonerMaxCapacityCyan")),
					TonerMaxCapacityMagenta = new MeterReading<int>(rdr.Get<string>("tonerMaxCapacityMagentaOid"), rdr.Get<int?>("tonerMaxCapacityMagenta")),
					TonerMaxCapacityYellow = new MeterReading<int>(rdr.Get<string>("tonerMaxCapacityYellowOid"), rdr.Get<int?>("tonerMaxCapacityYellow")),
					TonerRemainingPagesBlack = new MeterReading<int>(rdr.Get<string>("tonerRemainingPagesBlackOid"), rdr.Get<int?>("tonerRemainingPagesBlack")),
					TonerRemainingPagesCyan = new MeterReading<int>(rdr.Get<string>("tonerRemainingPagesCyanOid"), rdr.Get<int?>("tonerRemainingPagesCyan")),
					TonerRemainingPagesMagenta = new MeterReading<int>(rdr.Get<string>("tonerRemainingPagesMagentaOid"), rdr.Get<int?>("tonerRemainingPagesMagenta")),
					TonerRemainingPagesYellow = new MeterReading<int>(rdr.Get<string>("tonerRemainingPagesYellowOid"), rdr.Get<int?>("tonerRemainingPagesYellow")),
					LifeCountA4 = rdr.Get<long?>("lifeCountA4"),
					LifeCountA3 = rdr.Get<long?>("lifeCountA3"),
					DuplexTotal = rdr.Get<long?>("duplexTotal"),
					DuplexBw = rdr.Get<long?>("duplexBw"),
					DuplexColor = rdr.Get<long?>("duplexColor"),
					A3PrintTotal = rdr.Get<long?>("a3PrintTotal"),
					A3PrintBw = rdr.Get<long?>("a3PrintBw"),
					A3PrintColor = rdr.Get<long?>("a3PrintColor"),
					A3CopyTotal = rdr.Get<long?>("a3CopyTotal"),
					A3CopyBw = rdr.Get<long?>("a3CopyBw"),
					A3CopyColor = rdr.Get<long?>("a3CopyColor"),
					A5Total = rdr.Get<long?>("a5Total"),
					A5Bw = rdr.Get<long?>("a5Bw"),
					A5Color = rdr.Get<long?>("a5Color"),
					MeterTime = rdr.Get<DateTime>("MeterTime"),
					PageCount = rdr.Get<long?>("PageCount"),
					PowerOnCount = rdr.Get<long?>("PowerOnCount"),
					DeviceStatus = rdr.Get<long?>("DeviceStatus"),
					PrinterStatus = rdr.Get<long?>("PrinterStatus"),
					SysUptime = rdr.Get<long?>("SysUpTime"),
					A3FaxBw = rdr.Get<long?>("A3FaxBw"),
					A3FaxColor = rdr.Get<long?>("A3FaxColor"),
					A3FaxMonoOr2Color = rdr.Get<long?>("A3FaxMonoOr2Color"),
					A3ScanBw = rdr.Get<long?>("A3ScanBw"),
					A3ScanColor = rdr.Get<long?>("A3ScanColor"),
					A3ScanMonoOr2Color = rdr.Get<long?>("A3ScanMonoOr2Color"),
					A3CopyMonoOr2Color = rdr.Get<long?>("A3CopyMonoOr2Color"),
					A3PrintMonoOr2Color = rdr.Get<long?>("A3PrintMonoOr2Color"),
					ScanFaxBw = rdr.Get<long?>("ScanFaxBw"),
					ScanFaxColor = rdr.Get<long?>("ScanFaxColor"),
					ScanFaxMonoOr2Color = rdr.Get<long?>("ScanFaxMonoOr2Color"),
					PrintMonoOr2Color = rdr.Get<long?>("PrintMonoOr2Color"),
					CopyMonoOr2Color = rdr.Get<long?>("CopyMonoOr2Color"),
					FaxMonoOr2Color = rdr.Get<long?>("FaxMonoOr2Color"),
					ScanMonoOr2Color = rdr.Get<long?>("ScanMonoOr2Color"),
					Custom1Bw = rdr.Get<long?>("Custom1Bw"),
					Custom12Color = rdr.Get<long?>("Custom12Color"),
					Custom1Color = rdr.Get<long?>("Custom1Color"),
					Custom1Total = rdr.Get<long?>("Custom1Total"),
					Custom2Bw = rdr.Get<long?>("Custom2Bw"),
					Custom22Color = rdr.Get<long?>("Custom22Color"),
					Custom2Color = rdr.Get<long?>("Custom2Color"),
					Custom2Total = rdr.Get<long?>("Custom2Total"),
					A3DuplexBw = rdr.Get<long?>("A3DuplexBw"),
					A3DuplexColor = rdr.Get<long?>("A3DuplexColor"),
					FaxSent = rdr.Get<long?>("FaxSent"),
					PrintedAreaM2 = rdr.Get<long?>("PrintedAreaM2"),
					PrintedAreaIn2 = rdr.Get<long?>("PrintedAreaIn2"),
					A3SimplexBw = rdr.Get<long?>("A3SimplexBw"),
					A3SimplexColor = rdr.Get<long?>("A3SimplexColor"),
					A4SimplexBw = rdr.Get<long?>("A4SimplexBw"),
					A4SimplexColor = rdr.Get<long?>("A4SimplexColor"),
					A4DuplexBw = rdr.Get<long?>("A4DuplexBw"),
					A4DuplexColor = rdr.Get<long?>("A4DuplexColor"),
					EngineLifecount = rdr.Get<long?>("EngineLifecount"),
					EngineBw = rdr.Get<long?>("EngineBw"),
					EngineColor = rdr.Get<long?>("EngineColor")
				};
			// Each child list is loaded by this row's own ID, so every materialized result costs
			// five extra queries. For example, GetPolledPrinters over a poll with 20 printers runs
			// 1 + 20 × 5 = 101 queries. Each Get* call takes lock(_database) again, which succeeds
			// because the calling thread already holds it.
			result.Alerts = GetAlerts(result.Id);
			result.Supplies = GetSupplies(result.Id);
			result.InputTrays = GetInputTrays(result.Id);
			result.OutputTrays = GetOutputTrays(result.Id);
			result.Covers = GetCovers(result.Id);
			return result;
		}

		/// <summary>
		/// Returns all PrinterCover rows for one polled printer, or an empty list (never null) when
		/// there are none. There is no ORDER BY, so SQLite does not guarantee the order of the
		/// rows.
		/// </summary>
		public List<PrinterCover> GetCovers(long? id)
		{
			lock (_database)
			using (var cmd = _database.Connection.CreateCommand())
			{
				cmd.CommandText = @"select ID, polledPrinterID, status, description 
                                    from PrinterCover
                                    where polledPrinterID = @polledPrinterID";
				// Binds the polled-printer key. Callers inside this class pass the PolledPrinter
				// ID taken from a row that was just read.
				cmd.Parameters.Add("@polledPrinterID", SqliteType.Integer).Value = id;

				var result = new List<PrinterCover>();
				using (var rdr = cmd.ExecuteReader())
				{
					while (rdr.Read())
					{
						// Only ID, status and description reach the object. The selected
						// polledPrinterID column is not copied, because the caller already knows
						// which printer it asked for.
						result.Add(new PrinterCover
							{
								Id = rdr.Get<long>("ID"),
								Status = rdr.Get<int>("status"),
								Description = rdr.Get<string>("description")
							});
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Loads the input trays of one polled printer, in no guaranteed order, and returns an
		/// empty list when none are stored. The column names match what SaveInputTray writes.
		/// </summary>
		public List<PrinterInputTray> GetInputTrays(long? id)
		{
			lock (_database)
			using (var cmd = _database.Connection.CreateCommand())
			{
				cmd.CommandText = @"select ID, polledPrinterID, units, status, currentCapacity, maxCapacity, mediaName, description
                                    from PrinterInputTray
                                    where polledPrinterID = @polledPrinterID";
				cmd.Parameters.Add("@polledPrinterID", SqliteType.Integer).Value = id;

				var result = new List<PrinterInputTray>();
				using (var rdr = cmd.ExecuteReader())
				{
					while (rdr.Read())
					{
						// The units column fills the Unit property; the other columns map to
						// properties of the same name.
						result.Add(new PrinterInputTray
							{
								Id = rdr.Get<long>("ID"),
								Unit = rdr.Get<int>("units"),
								Status = rdr.Get<int>("status"),
								CurrentCapacity = rdr.Get<int>("currentCapacity"),
								MaxCapacity = rdr.Get<int>("maxCapacity"),
								MediaName = rdr.Get<string>("mediaName"),
								Description = rdr.Get<string>("description")
							});
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Loads the output trays of one polled printer. It mirrors GetInputTrays, with
		/// remainingCapacity in place of currentCapacity and no media name.
		/// </summary>
		public List<PrinterOutputTray> GetOutputTrays(long? id)
		{
			lock (_database)
			using (var cmd = _database.Connection.CreateCommand())
			{
				cmd.CommandText = @"select ID, polledPrinterID, units, status, remainingCapacity, maxCapacity, description
                                    from PrinterOutputTray
                                    where polledPrinterID = @polledPrinterID";
				cmd.Parameters.Add("@polledPrinterID", SqliteType.Integer).Value = id;

				var result = new List<PrinterOutputTray>();
				using (var rdr = cmd.ExecuteReader())
				{
					while (rdr.Read())
					{
						result.Add(new PrinterOutputTray
						{
							Id = rdr.Get<long>("ID"),
							Unit = rdr.Get<int>("units"),
							Status = rdr.Get<int>("status"),
							RemainingCapacity = rdr.Get<int>("remainingCapacity"),
							MaxCapacity = rdr.Get<int>("maxCapacity"),
							Description = rdr.Get<string>("description")
						});
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Loads the marker supplies of one polled printer. The supplyIndex column fills Index, and
		/// the reader's rows come back in no guaranteed order.
		/// </summary>
		public List<PrinterSupply> GetSupplies(long? id)
		{
			lock (_database)
			using (var cmd = _database.Connection.CreateCommand())
			{
				cmd.CommandText = @"SELECT ID, polledPrinterID, supplyIndex, markerIndex, colorantIndex, colorantValue, class, type, description, units, maxCapacity, level
                                    FROM PrinterSupply
                                    WHERE polledPrinterID = @polledPrinterID";
				cmd.Parameters.Add("@polledPrinterID", SqliteType.Integer).Value = id;

				var result = new List<PrinterSupply>();
				using (var rdr = cmd.ExecuteReader())
				{
					while (rdr.Read())
					{
						// The integer columns are read as non-nullable int, and the two text
						// columns as string.
						result.Add(new PrinterSupply()
							{
								Id = rdr.Get<long>("ID"),
								Index = rdr.Get<int>("supplyIndex"),
								MarkerIndex = rdr.Get<int>("markerIndex"),
								ColorantIndex = rdr.Get<int>("colorantIndex"),
								ColorantValue = rdr.Get<string>("colorantValue"),
								Class = rdr.Get<int>("class"),
								Type = rdr.Get<int>("type"),
								Description = rdr.Get<string>("description"),
								Units = rdr.Get<int>("units"),
								MaxCapacity = rdr.Get<int>("maxCapacity"),
								Level = rdr.Get<int>("level")
							});
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Loads the alerts of one polled printer from the PrinterAlerts table. Every numeric alert
		/// column is read as nullable, matching SaveAlert, which writes SQL NULL for any missing
		/// value.
		/// </summary>
		public List<PrinterAlert> GetAlerts(long? id)
		{
			lock (_database)
			using (var cmd = _database.Connection.CreateCommand())
			{
				cmd.CommandText = @"select ID, polledPrinterID, alertIndex, alertSeverityLevel, alertTrainingLevel, alertGroup, alertGroupIndex, alertLocation, alertCode, alertDescription, alertTime
                                    from PrinterAlerts
                                    where polledPrinterID = @polledPrinterID";
				cmd.Parameters.Add("@polledPrinterID", SqliteType.Integer).Value = id;

				var result = new List<PrinterAlert>();
				using (var rdr = cmd.ExecuteReader())
				{
					while (rdr.Read())
					{
						result.Add(new PrinterAlert()
							{
								Id = rdr.Get<long>("ID"),
								AlertIndex = rdr.Get<int?>("alertIndex"),
								SeverityLevel = rdr.Get<int?>("alertSeverityLevel"),
								TrainingLevel = rdr.Get<int?>("alertTrainingLevel"),
								AlertGroup = rdr.Get<int?>("alertGroup"),
								AlertGroupIndex = rdr.Get<int?>("alertGroupIndex"),
								AlertLocation = rdr.Get<int?>("alertLocation"),
								AlertCode = rdr.Get<int?>("alertCode"),
								Description = rdr.Get<string>("alertDescription"),
								AlertTime = rdr.Get<long?>("alertTime")
							});
					}
				}

				return result;
			}
		}
		
		#region Poll

		/// <summary>
		/// Builds a PollDto from the current row of any reader that has ID, startDate, endDate and
		/// reportDate columns. Both GetLastPollBefore and GetPollById share it. reportDate is read
		/// as nullable because MarkAsSent sets that column after the poll row exists.
		/// </summary>
		public Poll ReadPoll(SqliteDataReader rdr)
		{
			return new PollDto()
				{
					Id = rdr.Get<long>("ID"),
					StartDate = rdr.Get<DateTime>("startDate"),
					EndDate = rdr.Get<DateTime>("endDate"),
					ReportDate = rdr.Get<DateTime?>("reportDate")
				};
		}

		/// <summary>
		/// Finds the poll that ended most recently, strictly before the given moment. For example,
		/// with polls ending 10:00 and 11:00, a beforeDate of 11:00 returns the 10:00 poll, because
		/// the &lt; comparison excludes an equal end date. Returns null when no poll qualifies.
		/// </summary>
		public Poll GetLastPollBefore(DateTime beforeDate)
		{
			lock (_database)
			using (var cmd = _database.Connection.CreateCommand())
			{
				cmd.CommandText = @"SELECT ID, startDate, endDate, reportDate
                                    FROM Poll
                                    WHERE endDate < @beforeDate
                                    order by endDate desc";
				// The date is bound as Text, so both the < filter and the ORDER BY work on the
				// stored text values. This gives chronological results only while every endDate is
				// written in the same text form this binding produces.
				cmd.Parameters.Add("@beforeDate", SqliteType.Text).Value = beforeDate;

				using (var rdr = cmd.ExecuteReader())
				{
					// Only the first row is read, which after the descending sort is the latest
					// qualifying poll.
					return rdr.Read() ? ReadPoll(rdr) : null;
				}
			}
		}

		/// <summary>
		/// A two-step lookup. First the ID of the PolledPrinter row for this poll and this
		/// discovered printer is found, then GetPolledPrinterById loads the full result and its
		/// children. poll and printer must both be non-null because their Id properties are read
		/// directly.
		/// </summary>
		public PrinterPollResult GetPolling(Poll poll, DiscoveredPrinter printer)
		{
			lock (_database)
			using (var cmd = _database.Connection.CreateCommand())
			{
				cmd.CommandText = @"SELECT ID
                                    FROM PolledPrinter 
                                    WHERE pollID = @pollId and discoveredPrinterID = @discoveredId";
				cmd.Parameters.Add("@pollId", SqliteType.Integer).Value = poll.Id;
				cmd.Parameters.Add("@discoveredId", SqliteType.Integer).Value = printer.Id;

				// ExecuteScalar gives the first column of the first row, or null when nothing
				// matched. If several rows share this pollID and discoveredPrinterID, the one
				// returned is not fixed, because the query has no ORDER BY.
				var result = cmd.ExecuteScalar();
				// The unboxing cast to long works because SQLite returns INTEGER columns as Int64.
				// The second query runs under the lock this thread already holds.
				return result == null ? null : GetPolledPrinterById((long)result);
			}
		}

		/// <summary>
		/// Returns every printer result saved for one poll, each with its five child lists, or an
		/// empty list. SELECT * works here because the materializer looks columns up by name rather
		/// than by position.
		/// </summary>
		public List<PrinterPollResult> GetPolledPrinters(long pollId)
		{
			lock (_database)
			using (var cmd = _database.Connection.CreateCommand())
			{
				cmd.CommandText = @"SELECT * FROM PolledPrinter WHERE pollID = @pollID";
				cmd.Parameters.Add("@pollID", SqliteType.Integer).Value = pollId;

				var result = new List<PrinterPollResult>();
				using (var rdr = cmd.ExecuteReader())
				{
					while (rdr.Read())
					{
						// Each call here runs five child queries while this outer reader is still
						// open.
						var printer = MaterializePrinterPollResult(rdr);
						result.Add(printer);
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Reads the PollingLog rows stored under one PolledPrinter ID and turns each into a
		/// MeterEvent. The list is empty when none exist.
		/// </summary>
		public List<MeterEvent> GetEventsFor(long printerPollId)
		{
			lock (_database)
			using (var cmd = _database.Connection.CreateCommand())
			{
				cmd.CommandText = @"select ID, polledPrinterID, status, type, name, oid, details
                                    from PollingLog
                                    where polledPrinterID = @polledPrinterID";
				cmd.Parameters.Add("@polledPrinterID", SqliteType.Integer).Value = printerPollId;

				var result = new List<MeterEvent>();
				using (var rdr = cmd.ExecuteReader())
				{
					while (rdr.Read())
					{
						// The status column is read straight into the MeterStatus type. The type,
						// name, oid and details columns stay as text.
						result.Add(new MeterEvent
							{
								Id = rdr.Get<long>("ID"),
								Status = rdr.Get<MeterStatus>("status"),
								Type = rdr.Get<string>("type"),
								Name = rdr.Get<string>("name"),
								Oid = rdr.Get<string>("oid"),
								Details = rdr.Get<string>("details")
							});
					}
				}

				return result;
			}
		}

		/// <summary>
		/// The order matters. SavePoll must run first because SavePolledPrinter assigns printer.Id,
		/// and printer.Id.Value would throw InvalidOperationException if it were still null. The
		/// log rows are then written under that new ID.
		/// </summary>
		public void Save(IPoll poll, PrinterPollResult printer, IEnumerable<MeterEvent> meterEvents)
		{
			SavePoll(printer);
			// This step runs after SavePoll has released its lock, so the printer rows and their
			// log entries are not written under one continuous lock.
			SavePollingLog(poll, printer.Id.Value, meterEvents);
		}

		/// <summary>
		/// Writes the parent row first so its new ID exists, then uses that ID as polledPrinterID
		/// for every child row. Supplies, Alerts, InputTrays, OutputTrays and Covers must all be
		/// non-null, because foreach over a null collection throws NullReferenceException.
		/// </summary>
		private void SavePoll(PrinterPollResult printerPollResult)
		{
			// Locking on the shared IDatabase instance serializes this method with MarkAsSent and
			// with any other code that locks the same instance. That keeps each INSERT and its
			// last_insert_rowid() from interleaving with another writer's insert on the same
			// connection. The read methods take this lock too.
			lock (_database)
			{
				SavePolledPrinter(printerPollResult);

				// At this point Id holds the rowid that SavePolledPrinter just wrote back onto the
				// object.
				long printerId = printerPollResult.Id.Value;

				// Children are inserted in a fixed order: supplies, alerts, input trays, output
				// trays, covers. Each insert overwrites that child object's Id with its new rowid,
				// so after a save the in-memory objects carry their database keys.
				foreach (var supply in printerPollResult.Supplies)
				{
					SaveSupply(printerId, supply);
				}

				foreach (var alert in printerPollResult.Alerts)
				{
					SaveAlert(printerId, alert);
				}

				foreach (var tray in printerPollResult.InputTrays)
				{
					SaveInputTray(printerId, tray);
				}

				foreach (var tray in printerPollResult.OutputTrays)
				{
					SaveOutputTray(printerId, tray);
				}

				foreach (var cover in printerPollResult.Covers)
				{
					SaveCover(printerId, cover);
				}
			}
		}

		/// <summary>
		/// Has no lock of its own. It is only called from SavePoll, which already holds
		/// lock(_database) around it.
		/// </summary>
		private void SaveCover(long printerId, PrinterCover cover)
		{
			using (var cmd = _database.Connection.CreateCommand())
			{
				// The INSERT and the SELECT last_insert_rowid() run as one command. ExecuteScalar
				// therefore returns the rowid of the cover row just inserted on this connection.
				cmd.CommandText = @"INSERT INTO PrinterCover (polledPrinterID, status, description)
		                                          VALUES (@polledPrinterID, @status, @description);SELECT last_insert_rowid();";
				cmd.Parameters.Add("@polledPrinterID", SqliteType.Integer).Value = printerId;
				cmd.Parameters.Add("@status", SqliteType.Integer).Value = cover.Status;
				// A null description is stored as SQL NULL rather than as an empty string.
				cmd.Parameters.Add("@description", SqliteType.Text, 255).Value = (object)cover.Description ?? DBNull.Value;
				// Convert.ToInt64 turns the boxed scalar into the cover's new Id. For example, a
				// cover that arrived with Id 0 leaves with the rowid SQLite assigned.
				cover.Id = Convert.ToInt64(cmd.ExecuteScalar());
			}
		}

		/// <summary>
		/// Inserts one output tray under the given PolledPrinter ID and writes the new rowid back
		/// into tray.Id. Like the other child savers, it relies on SavePoll's lock.
		/// </summary>
		private void SaveOutputTray(long printerId, PrinterOutputTray tray)
		{
			using (var cmd = _database.Connection.CreateCommand())
			{
				cmd.CommandText = @"INSERT INTO PrinterOutputTray (polledPrinterID, units, status, remainingCapacity, maxCapacity, description)
		                                          VALUES (@polledPrinterID, @units, @status, @remainingCapacity, @maxCapacity, @description);SELECT last_insert_rowid();";
				cmd.Parameters.Add("@polledPrinterID", SqliteType.Integer).Value = printerId;
				cmd.Parameters.Add("@units", SqliteType.Integer).Value = tray.Unit;
				cmd.Parameters.Add("@status", SqliteType.Integer).Value = tray.Status;
				cmd.Parameters.Add("@remainingCapacity", SqliteType.Integer).Value = tray.RemainingCapacity;
				cmd.Parameters.Add("@maxCapacity", SqliteType.Integer).Value = tray.MaxCapacity;
				cmd.Parameters.Add("@description", SqliteType.Text, 255).Value = (object)tray.Description ?? DBNull.Value;
				// The returned rowid replaces whatever Id the tray object held before.
				tray.Id = Convert.ToInt64(cmd.ExecuteScalar());
			}
		}

		/// <summary>
		/// Inserts one input tray. The media name and description may be null and become SQL NULL;
		/// the four integer fields are always written as values.
		/// </summary>
		private void SaveInputTray(long printerId, PrinterInputTray tray)
		{
			using (var cmd = _database.Connection.CreateCommand())
			{
				cmd.CommandText = @"INSERT INTO PrinterInputTray (polledPrinterID, units, status, currentCapacity, maxCapacity, mediaName, description)
		                                          VALUES (@polledPrinterID, @units, @status, @currentCapacity, @maxCapacity, @mediaName, @description);SELECT last_insert_rowid();";
				cmd.Parameters.Add("@polledPrinterID", SqliteType.Integer).Value = printerId;
				cmd.Parameters.Add("@units", SqliteType.Integer).Value = tray.Unit;
				cmd.Parameters.Add("@status", SqliteType.Integer).Value = tray.Status;
				cmd.Parameters.Add("@currentCapacity", SqliteType.Integer).Value = tray.CurrentCapacity;
				cmd.Parameters.Add("@maxCapacity", SqliteType.Integer).Value = tray.MaxCapacity;
				cmd.Parameters.Add("@mediaName", SqliteType.Text, 255).Value = (object)tray.MediaName ?? DBNull.Value;
				cmd.Parameters.Add("@description", SqliteType.Text, 255).Value = (object)tray.Description ?? DBNull.Value;
				// Same INSERT-then-rowid pattern as the other child savers; the result overwrites
				// tray.Id.
				tray.Id = Convert.ToInt64(cmd.ExecuteScalar());
			}
		}

		/// <summary>
		/// Inserts one alert. Every numeric field is nullable and is mapped to SQL NULL when
		/// missing, which GetAlerts reads back as null.
		/// </summary>
		private void SaveAlert(long printerId, PrinterAlert alert)
		{
			using (var cmd = _database.Connection.CreateCommand())
			{
				cmd.CommandText = @"INSERT INTO PrinterAlerts (polledPrinterID, alertIndex, alertSeverityLevel, alertTrainingLevel, alertGroup, alertGroupIndex, alertLocation, alertCode, alertDescription, alertTime)
		                                          VALUES (@polledPrinterID, @alertIndex, @alertSeverityLevel, @alertTrainingLevel, @alertGroup, @alertGroupIndex, @alertLocation, @alertCode, @alertDescription, @alertTime);SELECT last_insert_rowid();";
				cmd.Parameters.Add("@polledPrinterID", SqliteType.Integer).Value = printerId;
				// The (object) cast boxes the int? so that ?? can fall back to DBNull.Value. A
				// boxed null-valued int? is a null reference, so a missing index becomes SQL NULL.
				cmd.Parameters.Add("@alertIndex", SqliteType.Integer).Value = (object)alert.AlertIndex ?? DBNull.Value;
				cmd.Parameters.Add("@alertSeverityLevel", SqliteType.Integer).Value = (object)alert.SeverityLevel ?? DBNull.Value;
				cmd.Parameters.Add("@alertTrainingLevel", SqliteType.Integer).Value = (object)alert.TrainingLevel ?? DBNull.Value;
				cmd.Parameters.Add("@alertGroup", SqliteType.Integer).Value = (object)alert.AlertGroup ?? DBNull.Value;
				cmd.Parameters.Add("@alertGroupIndex", SqliteType.Integer).Value = (object)alert.AlertGroupIndex ?? DBNull.Value;
				cmd.Parameters.Add("@alertLocation", SqliteType.Integer).Value = (object)alert.AlertLocation ?? DBNull.Value;
				cmd.Parameters.Add("@alertCode", SqliteType.Integer).Value = (object)alert.AlertCode ?? DBNull.Value;
				cmd.Parameters.Add("@alertDescription", SqliteType.Text, 255).Value = (object)alert.Description ?? DBNull.Value;
				// alertTime is bound as an integer, which GetAlerts reads back as long?.
				cmd.Parameters.Add("@alertTime", SqliteType.Integer).Value = (object)alert.AlertTime ?? DBNull.Value;
				alert.Id = Convert.ToInt64(cmd.ExecuteScalar());
			}
		}

		/// <summary>
		/// Inserts one supply row. Only colorantValue and description may be NULL; the index,
		/// class, type, units, capacity and level fields are always written as integers.
		/// </summary>
		private void SaveSupply(long printerId, PrinterSupply supply)
		{
			using (var cmd = _database.Connection.CreateCommand())
			{
				cmd.CommandText = @"INSERT INTO PrinterSupply (polledPrinterID, supplyIndex, markerIndex, colorantIndex, colorantValue, class, type, description, units, maxCapacity, level)
		                                          VALUES (@polledPrinterID, @supplyIndex, @markerIndex, @colorantIndex, @colorantValue, @class, @type, @description, @units, @maxCapacity, @level);SELECT last_insert_rowid();";
				cmd.Parameters.Add("@polledPrinterID", SqliteType.Integer).Value = printerId;
				cmd.Parameters.Add("@supplyIndex", SqliteType.Integer).Value = supply.Index;
				cmd.Parameters.Add("@markerIndex", SqliteType.Integer).Value = supply.MarkerIndex;
				cmd.Parameters.Add("@colorantIndex", SqliteType.Integer).Value = supply.ColorantIndex;
				cmd.Parameters.Add("@colorantValue", SqliteType.Text, 255).Value = (object)supply.ColorantValue ?? DBNull.Value;
				cmd.Parameters.Add("@class", SqliteType.Integer).Value = supply.Class;
				cmd.Parameters.Add("@type", SqliteType.Integer).Value = supply.Type;
				cmd.Parameters.Add("@description", SqliteType.Text, 255).Value = (object)supply.Description ?? DBNull.Value;
				cmd.Parameters.Add("@units", SqliteType.Integer).Value = supply.Units;
				cmd.Parameters.Add("@maxCapacity", SqliteType.Integer).Value = supply.MaxCapacity;
				cmd.Parameters.Add("@level", SqliteType.Integer).Value = supply.Level;
				// The supply object's Id becomes the new rowid, as with the other child rows.
				supply.Id = Convert.ToInt64(cmd.ExecuteScalar());
			}
		}

		/// <summary>
		/// Inserts the parent PolledPrinter row and stores its new rowid in printer.Id. The column
		/// list and the VALUES list are paired by position, while the Parameters.Add calls below
		/// are matched to placeholders by name, so their order does not have to follow the SQL.
		/// </summary>
		private void SavePolledPrinter(PrinterPollResult printer)
		{
			using (var cmd = _database.Connection.CreateCommand())
			{
				cmd.CommandText = @"INSERT INTO PolledPrinter 
                        (pollID, discoveredPrinterID, ipAddress, community, sysObjectId, printerKey, printerName, printerManufacturer, printerTechnology, 
                            isColor, model, serialNumber, macAddress, macAddresses, firmware,
                            bwTotal, colorTotal,
                            printTotal, printColor, printBwImpressions, printImpressionsTotal, printColorLevel1, printColorLevel2, printColorLevel3, printBw,
                            copyTotal, copyColor, copyBw,
                            faxTotal, faxColor, faxColorIncludeInTotals, faxBw, faxBwIncludeInTotals,
                            scanTotal, scanColor, scanColorIncludeInTotals, scanBw, scanBwIncludeInTotals,
                            lifeCountA4, lifeCountA3, duplexTotal, duplexBw, duplexColor,
                            a3PrintTotal, a3PrintBw, a3PrintColor, a3PrintBwIncludeInTotals, a3PrintColorIncludeInTotals,
                            a3CopyTotal, a3CopyBw, a3CopyColor, a3CopyBwIncludeInTotals, a3CopyColorIncludeInTotals,
                            a5Total, a5Bw, a5Color,
                            
                            tonerLevelBlack, tonerLevelCyan, tonerLevelMagenta, tonerLevelYellow,
                            tonerMaxCapacityBlack, tonerMaxCapacityCyan, tonerMaxCapacityMagenta, tonerMaxCapacityYellow,
                            tonerRemainingPagesBlack, tonerRemainingPagesCyan, tonerRemainingPagesMagenta, tonerRemainingPagesYellow,
                            tonerLevelBlackOid, tonerLevelCyanOid, tonerLevelMagentaOid, tonerLevelYellowOid,
                            tonerMaxCapacityBlackOid, tonerMaxCapacityCyanOid, tonerMaxCapacityMagentaOid, tonerMaxCapacityYellowOid,
                            tonerRemainingPagesBlackOid, tonerRemainingPagesCyanOid, tonerRemainingPagesMagentaOid, tonerRemainingPagesYellowOid,
                            
                            MeterTime, PageCount, PowerOnCount, DeviceStatus, PrinterStatus, SysUpTime,
                            A3FaxBw, A3FaxColor, A3FaxMonoOr2Color, A3ScanBw, A3ScanColor, A3ScanMonoOr2Color, A3CopyMonoOr2Color, A3PrintMonoOr2Color, ScanFaxBw, ScanFaxColor, ScanFaxMonoOr2Color,
                            PrintMonoOr2Color, CopyMonoOr2Color, FaxMonoOr2Color, ScanMonoOr2Color, Custom1Bw, Custom12Color, Custom1Color, Custom1Total, Custom2Bw, Custom22Color, Custom2Color, Custom2Total,
                            A3DuplexBw, A3DuplexColor, A3SimplexBw, A3SimplexColor, A4SimplexBw, A4SimplexColor, A4DuplexBw, A4DuplexColor, FaxSent, PrintedAreaM2, PrintedAreaIn2,
                            EngineLifecount, EngineBw, EngineColor)

		            VALUES (@pollID, @discoveredPrinterID, @ipAddress, @community, @sysObjectId, @printerKey, @name, @manufacturer, @tech,
                            @isColor, @model, @serialNumber, @macAddress, @macAddresses, @firmware,
                            @bwTotal, @colorTotal, 
                            @printTotal, @printColor, @printBwImpressions, @printImpressionsTotal, @printColorLevel1, @printColorLevel2, @printColorLevel3, @printBw,
                            @copyTotal, @copyColor, @copyBw,
                            @faxTotal, @faxColor, @faxColorIncludeInTotals, @faxBw, @faxBwIncludeInTotals,
                            @scanTotal, @scanColor, @scanColorIncludeInTotals, @scanBw, @scanBwIncludeInTotals,
                            @lifeCountA4,  @lifeCountA3, @duplexTotal, @duplexBw, @duplexColor,
                            @a3PrintTotal, @a3PrintBw, @a3PrintColor, @a3PrintBwIncludeInTotals, @a3PrintColorIncludeInTotals,
                            @a3CopyTotal, @a3CopyBw, @a3CopyColor, @a3CopyBwIncludeInTotals, @a3CopyColorIncludeInTotals,
                            @a5Total, @a5Bw, @a5Color,
                            
                            @tonerLevelBlack, @tonerLevelCyan, @tonerLevelMagenta, @tonerLevelYellow,
                            @tonerMaxCapacityBlack, @tonerMaxCapacityCyan, @tonerMaxCapacityMagenta, @tonerMaxCapacityYellow,
                            @tonerRemainingPagesBlack, @tonerRemainingPagesCyan, @tonerRemainingPagesMagenta, @tonerRemainingPagesYellow, 
                            @tonerLevelBlackOid, @tonerLevelCyanOid, @tonerLevelMagentaOid, @tonerLevelYellowOid,
                            @tonerMaxCapacityBlackOid, @tonerMaxCapacityCyanOid, @tonerMaxCapacityMagentaOid, @tonerMaxCapacityYellowOid,
                            @tonerRemainingPagesBlackOid, @tonerRemainingPagesCyanOid, @tonerRemainingPagesMagentaOid, @tonerRemainingPagesYellowOid, 

                            @MeterTime, @PageCount, @PowerOnCount, @DeviceStatus, @PrinterStatus, @SysUpTime,
                            @A3FaxBw, @A3FaxColor, @A3FaxMonoOr2Color, @A3ScanBw, @A3ScanColor, @A3ScanMonoOr2Color, @A3CopyMonoOr2Color, @A3PrintMonoOr2Color, @ScanFaxBw, @ScanFaxColor, @ScanFaxMonoOr2Color,
                            @PrintMonoOr2Color, @CopyMonoOr2Color, @FaxMonoOr2Color, @ScanMonoOr2Color, @Custom1Bw, @Custom12Color, @Custom1Color, @Custom1Total, @Custom2Bw, @Custom22Color, @Custom2Color, @Custom2Total,
		                    @A3DuplexBw, @A3DuplexColor, @A3SimplexBw, @A3SimplexColor, @A4SimplexBw, @A4SimplexColor, @A4DuplexBw, @A4DuplexColor,
		                    @FaxSent, @PrintedAreaM2, @PrintedAreaIn2, @EngineLifecount, @EngineBw, @EngineColor);SELECT last_insert_rowid();";

				// parameters
				cmd.Parameters.Add("@pollID", SqliteType.Integer).Value = printer.PollId;
				// pollID and discoveredPrinterID are the two keys GetPolling uses later to find
				// this row.
				cmd.Parameters.Add("@discoveredPrinterID", SqliteType.Integer).Value = printer.PrinterId;

				// IPv6 addresses take a 16-byte blob and IPv4 a 4-byte one. GetLastPolled builds
				// its lookup parameter the same way, so the two must stay in step.
				bool isIP6 = printer.IpAddress.AddressFamily == AddressFamily.InterNetworkV6;
				cmd.Parameters.Add("@ipAddress", SqliteType.Blob, isIP6 ? 16 : 4).Value = printer.IpAddress.GetAddressBytes();
				// Each nullable text field is mapped to SQL NULL when it is missing.
				cmd.Parameters.Add("@community", SqliteType.Text, 150).Value = (object)printer.Community ?? DBNull.Value;
				cmd.Parameters.Add("@sysObjectId", SqliteType.Text, 255).Value = (object)printer.SysObjectId ?? DBNull.Value;
				cmd.Parameters.Add("@printerKey", SqliteType.Text, 255).Value = (object)printer.PrinterKey ?? DBNull.Value;
				cmd.Parameters.Add("@name", SqliteType.Text, 127).Value = (object)printer.Name ?? DBNull.Value;
				cmd.Parameters.Add("@manufacturer", SqliteType.Text, 63).Value = (object)printer.Manufacturer ?? DBNull.Value;
				cmd.Parameters.Add("@tech", SqliteType.Integer).Value = printer.Technology;
				// isColor is stored as three states: true becomes 1, false becomes 0, and an
				// unknown value becomes NULL. The materializer reads it back with Get<bool?>.
				cmd.Parameters.Add("@isColor", SqliteType.Integer).Value = printer.IsColor.HasValue ? (object)(printer.IsColor.Value ? 1 : 0) : DBNull.Value;
				cmd.Parameters.Add("@model", SqliteType.Text, 255).Value = (object)printer.Model ?? DBNull.Value;
				cmd.Parameters.Add("@serialNumber", SqliteType.Text, 255).Value = (object)printer.SerialNumber ?? DBNull.Value;
				// MacAddress must be non-null because GetAddressBytes is called on it directly.
				// These bytes are what GetLastPolled compares against when a MAC filter is given.
				cmd.Parameters.Add("@macAddress", SqliteType.Blob, 6).Value = printer.MacAddress.GetAddressBytes();
				// The list is joined with single spaces, and MaterializePrinterPollResult splits
				// on ' ', so an entry that contains a space would come back as several entries. An
				// empty list is stored as "", which reads back as an empty array.
				cmd.Parameters.Add("@macAddresses", SqliteType.Text, 2048).Value = String.Join(" ", printer.MacAddresses);
				cmd.Parameters.Add("@firmware", SqliteType.Text, 255).Value = (object)printer.Firmware ?? DBNull.Value;

				// Every counter is nullable: a counter the printer did not report is stored as
				// NULL rather than 0, and reads back as null.
				cmd.Parameters.Add("@printTotal", SqliteType.Integer).Value = (object)printer.PrintTotal ?? DBNull.Value;
				cmd.Parameters.Add("@bwTotal", SqliteType.Integer).Value = (object)printer.BwTotal ?? DBNull.Value;
				cmd.Parameters.Add("@colorTotal", SqliteType.Integer).Value = (object)printer.ColorTotal ?? DBNull.Value;

				cmd.Parameters.Add("@printColor", SqliteType.Integer).Value = (object)printer.PrintColor ?? DBNull.Value;
				cmd.Parameters.Add("@printBwImpressions", SqliteType.Integer).Value = (object)printer.PrintBwImpressions ?? DBNull.Value;
				cmd.Parameters.Add("@printImpressionsTotal", SqliteType.Integer).Value = (object)printer.PrintImpressionsTotal ?? DBNull.Value;
				cmd.Parameters.Add("@printColorLevel1", SqliteType.Integer).Value = (object)printer.PrintColorLevel1 ?? DBNull.Value;
				cmd.Parameters.Add("@printColorLevel2", SqliteType.Integer).Value = (object)printer.PrintColorLevel2 ?? DBNull.Value;
				cmd.Parameters.Add("@printColorLevel3", SqliteType.Integer).Value = (object)printer.PrintColorLevel3 ?? DBNull.Value;
				cmd.Parameters.Add("@printBw", SqliteType.Integer).Value = (object)printer.PrintBw ?? DBNull.Value;

				cmd.Parameters.Add("@copyTotal", SqliteType.Integer).Value = (object)printer.CopyTotal ?? DBNull.Value;
				cmd.Parameters.Add("@copyColor", SqliteType.Integer).Value = (object)printer.CopyColor ?? DBNull.Value;
				cmd.Parameters.Add("@copyBw", SqliteType.Integer).Value = (object)printer.CopyBw ?? DBNull.Value;

				cmd.Parameters.Add("@faxTotal", SqliteType.Integer).Value = (object)printer.FaxTotal ?? DBNull.Value;
				cmd.Parameters.Add("@faxColor", SqliteType.Integer).Value = (object)printer.FaxColor ?? DBNull.Value;
				// The include-in-totals flags are non-nullable bools bound into Integer
				// parameters. The materializer reads them back with Get<bool>.
				cmd.Parameters.Add("@faxColorIncludeInTotals", SqliteType.Integer).Value = printer.FaxColorIncludedInTotals;
				cmd.Parameters.Add("@faxBw", SqliteType.Integer).Value = (object)printer.FaxBw ?? DBNull.Value;
				cmd.Parameters.Add("@faxBwIncludeInTotals", SqliteType.Integer).Value = printer.FaxBwIncludedInTotals;

				cmd.Parameters.Add("@scanTotal", SqliteType.Integer).Value = (object)printer.ScanTotal ?? DBNull.Value;
				cmd.Parameters.Add("@scanColor", SqliteType.Integer).Value = (object)printer.ScanColor ?? DBNull.Value;
				cmd.Parameters.Add("@scanColorIncludeInTotals", SqliteType.Integer).Value = printer.ScanColorIncludedInTotals;
				cmd.Parameters.Add("@scanBw", SqliteType.Integer).Value = (object)printer.ScanBw ?? DBNull.Value;
				cmd.Parameters.Add("@scanBwIncludeInTotals", SqliteType.Integer).Value = printer.ScanBwIncludedInTotals;

				// Only the reading's Value goes into these numeric columns, and a null Value
				// becomes SQL NULL. The reading's Id is stored separately in the matching *Oid
				// column below.
				cmd.Parameters.Add("@tonerLevelBlack", SqliteType.Integer).Value = (object)printer.TonerLevelBlack.Value ?? DBNull.Value;
				cmd.Parameters.Add("@tonerLevelCyan", SqliteType.Integer).Value = (object)printer.TonerLevelCyan.Value ?? DBNull.Value;
				cmd.Parameters.Add("@tonerLevelMagenta", SqliteType.Integer).Value = (object)printer.TonerLevelMagenta.Value ?? DBNull.Value;
				cmd.Parameters.Add("@tonerLevelYellow", SqliteType.Integer).Value = (object)printer.TonerLevelYellow.Value ?? DBNull.Value;
				cmd.Parameters.Add("@tonerMaxCapacityBlack", SqliteType.Integer).Value = (object)printer.TonerMaxCapacityBlack.Value ?? DBNull.Value;
				cmd.Parameters.Add("@tonerMaxCapacityCyan", SqliteType.Integer).Value = (object)printer.TonerMaxCapacityCyan.Value ?? DBNull.Value;
				cmd.Parameters.Add("@tonerMaxCapacityMagenta", SqliteType.Integer).Value = (object)printer.TonerMaxCapacityMagenta.Value ?? DBNull.Value;
				cmd.Parameters.Add("@tonerMaxCapacityYellow", SqliteType.Integer).Value = (object)printer.TonerMaxCapacityYellow.Value ?? DBNull.Value;
				cmd.Parameters.Add("@tonerRemainingPagesBlack", SqliteType.Integer).Value = (object)printer.TonerRemainingPagesBlack.Value ?? DBNull.Value;
				cmd.Parameters.Add("@tonerRemainingPagesCyan", SqliteType.Integer).Value = (object)printer.TonerRemainingPagesCyan.Value ?? DBNull.Value;
				cmd.Parameters.Add("@tonerRemainingPagesMagenta", SqliteType.Integer).Value = (object)printer.TonerRemainingPagesMagenta.Value ?? DBNull.Value;
				cmd.Parameters.Add("@tonerRemainingPagesYellow", SqliteType.Integer).Value = (object)printer.TonerRemainingPagesYellow.Value ?? DBNull.Value;

				// The text written to each *Oid column is what the materializer passes back as the
				// first MeterReading<int> constructor argument. The value and its OID are
				// re-paired only by column name.
				cmd.Parameters.Add("@tonerLevelBlackOid", SqliteType.Text).Value = printer.TonerLevelBlack.Id.ToParsableString();
				cmd.Parameters.Add("@tonerLevelCyanOid", SqliteType.Text).Value = printer.TonerLevelCyan.Id.ToParsableString();
				cmd.Parameters.Add("@tonerLevelMagentaOid", SqliteType.Text).Value = printer.TonerLevelMagenta.Id.ToParsableString();
				cmd.Parameters.Add("@tonerLevelYellowOid", SqliteType.Text).Value = printer.TonerLevelYellow.Id.ToParsableString();
				cmd.Parameters.Add("@tonerMaxCapacityBlackOid", SqliteType.Text).Value = printer.TonerMaxCapacityBlack.Id.ToParsableString();
				cmd.Parameters.Add("@tonerMaxCapacityCyanOid", SqliteType.Text).Value = printer.TonerMaxCapacityCyan.Id.ToParsableString();
				cmd.Parameters.Add("@tonerMaxCapacityMagentaOid", SqliteType.Text).Value = printer.TonerMaxCapacityMagenta.Id.ToParsableString();
				cmd.Parameters.Add("@tonerMaxCapacityYellowOid", SqliteType.Text).Value = printer.TonerMaxCapacityYellow.Id.ToParsableString();
				cmd.Parameters.Add("@tonerRemainingPagesBlackOid", SqliteType.Text).Value = printer.TonerRemainingPagesBlack.Id.ToParsableString();
				cmd.Parameters.Add("@tonerRemainingPagesCyanOid", SqliteType.Text).Value = printer.TonerRemainingPagesCyan.Id.ToParsableString();
				cmd.Parameters.Add("@tonerRemainingPagesMagentaOid", SqliteType.Text).Value = printer.TonerRemainingPagesMagenta.Id.ToParsableString();
				cmd.Parameters.Add("@tonerRemainingPagesYellowOid", SqliteType.Text).Value = printer.TonerRemainingPagesYellow.Id.ToParsableString();

				// The A4 and A3 life counts are nullable and follow the same NULL-for-missing rule
				// as the other counters.
				cmd.Parameters.Add("@lifeCountA4", SqliteType.Integer).Value = (object)printer.LifeCountA4 ?? DBNull.Value;
				cmd.Parameters.Add("@lifeCountA3", SqliteType.Integer).Value = (object)printer.LifeCountA3 ?? DBNull.Value;

				cmd.Parameters.Add("@duplexTotal", SqliteType.Integer).Value = (object)printer.DuplexTotal ?? DBNull.Value;
				cmd.Parameters.Add("@duplexBw", SqliteType.Integer).Value = (object)printer.DuplexBw ?? DBNull.Value;
				cmd.Parameters.Add("@duplexColor", SqliteType.Integer).Value = (object)printer.DuplexColor ?? DBNull.Value;

				cmd.Parameters.Add("@a3PrintTotal", SqliteType.Integer).Value = (object)printer.A3PrintTotal ?? DBNull.Value;
				cmd.Parameters.Add("@a3PrintBw", SqliteType.Integer).Value = (object)printer.A3PrintBw ?? DBNull.Value;
				// The A3 include-in-totals flags are bound as plain bools, like the fax and scan
				// flags above.
				cmd.Parameters.Add("@a3PrintBwIncludeInTotals", SqliteType.Integer).Value = printer.A3PrintBwIncludedInTotals;
				cmd.Parameters.Add("@a3PrintColor", SqliteType.Integer).Value = (object)printer.A3PrintColor ?? DBNull.Value;
				cmd.Parameters.Add("@a3PrintColorIncludeInTotals", SqliteType.Integer).Value = printer.A3PrintColorIncludedInTotals;

				cmd.Parameters.Add("@a3CopyTotal", SqliteType.Integer).Value = (object)printer.A3CopyTotal ?? DBNull.Value;
				cmd.Parameters.Add("@a3CopyBw", SqliteType.Integer).Value = (object)printer.A3CopyBw ?? DBNull.Value;
				cmd.Parameters.Add("@a3CopyBwIncludeInTotals", SqliteType.Integer).Value = printer.A3CopyBwIncludedInTotals;
				cmd.Parameters.Add("@a3CopyColor", SqliteType.Integer).Value = (object)printer.A3CopyColor ?? DBNull.Value;
				cmd.Parameters.Add("@a3CopyColorIncludeInTotals", SqliteType.Integer).Value = printer.A3CopyColorIncludedInTotals;

				cmd.Parameters.Add("@a5Total", SqliteType.Integer).Value = (object)printer.A5Total ?? DBNull.Value;
				cmd.Parameters.Add("@a5Bw", SqliteType.Integer).Value = (object)printer.A5Bw ?? DBNull.Value;
				cmd.Parameters.Add("@a5Color", SqliteType.Integer).Value = (object)printer.A5Color ?? DBNull.Value;

				// MeterTime is non-nullable and bound as Text, then read back with Get<DateTime>.
				// It follows the same text form as the Poll dates.
				cmd.Parameters.Add("@MeterTime", SqliteType.Text).Value = printer.MeterTime;
				cmd.Parameters.Add("@PageCount", SqliteType.Integer).Value = (object)printer.PageCount ?? DBNull.Value;
				cmd.Parameters.Add("@PowerOnCount", SqliteType.Integer).Value = (object)printer.PowerOnCount ?? DBNull.Value;
				cmd.Parameters.Add("@DeviceStatus", SqliteType.Integer).Value = (object)printer.DeviceStatus ?? DBNull.Value;
				cmd.Parameters.Add("@PrinterStatus", SqliteType.Integer).Value = (object)printer.PrinterStatus ?? DBNull.Value;

				// From here to the end, every extra counter is nullable and maps to a column of
				// the same name. A new counter needs its column named in both the INSERT column
				// list and the VALUES list, and in the materializer.
				cmd.Parameters.Add("@SysUpTime", SqliteType.Integer).Value = (object)printer.SysUptime ?? DBNull.Value;
				cmd.Parameters.Add("@A3FaxBw", SqliteType.Integer).Value = (object)printer.A3FaxBw ?? DBNull.Value;
				cmd.Parameters.Add("@A3FaxColor", SqliteType.Integer).Value = (object)printer.A3FaxColor ?? DBNull.Value;
				cmd.Parameters.Add("@A3FaxMonoOr2Color", SqliteType.Integer).Value = (object)printer.A3FaxMonoOr2Color ?? DBNull.Value;
				cmd.Parameters.Add("@A3ScanBw", SqliteType.Integer).Value = (object)printer.A3ScanBw ?? DBNull.Value;
				cmd.Parameters.Add("@A3ScanColor", SqliteType.Integer).Value = (object)printer.A3ScanColor ?? DBNull.Value;
				cmd.Parameters.Add("@A3ScanMonoOr2Color", SqliteType.Integer).Value = (object)printer.A3ScanMonoOr2Color ?? DBNull.Value;
				cmd.Parameters.Add("@A3CopyMonoOr2Color", SqliteType.Integer).Value = (object)printer.A3CopyMonoOr2Color ?? DBNull.Value;
				cmd.Parameters.Add("@A3PrintMonoOr2Color", SqliteType.Integer).Value = (object)printer.A3PrintMonoOr2Color ?? DBNull.Value;
				cmd.Parameters.Add("@ScanFaxBw", SqliteType.Integer).Value = (object)printer.ScanFaxBw ?? DBNull.Value;
				cmd.Parameters.Add("@ScanFaxColor", SqliteType.Integer).Value = (object)printer.ScanFaxColor ?? DBNull.Value;
				cmd.Parameters.Add("@ScanFaxMonoOr2Color", SqliteType.Integer).Value = (object)printer.ScanFaxMonoOr2Color ?? DBNull.Value;
				cmd.Parameters.Add("@PrintMonoOr2Color", SqliteType.Integer).Value = (object)printer.PrintMonoOr2Color ?? DBNull.Value;
				cmd.Parameters.Add("@CopyMonoOr2Color", SqliteType.Integer).Value = (object)printer.CopyMonoOr2Color ?? DBNull.Value;
				cmd.Parameters.Add("@FaxMonoOr2Color", SqliteType.Integer).Value = (object)printer.FaxMonoOr2Color ?? DBNull.Value;
				cmd.Parameters.Add("@ScanMonoOr2Color", SqliteType.Integer).Value = (object)printer.ScanMonoOr2Color ?? DBNull.Value;
				cmd.Parameters.Add("@Custom1Bw", SqliteType.Integer).Value = (object)printer.Custom1Bw ?? DBNull.Value;
				cmd.Parameters.Add("@Custom12Color", SqliteType.Integer).Value = (object)printer.Custom12Color ?? DBNull.Value;
				cmd.Parameters.Add("@Custom1Color", SqliteType.Integer).Value = (object)printer.Custom1Color ?? DBNull.Value;
				cmd.Parameters.Add("@Custom1Total", SqliteType.Integer).Value = (object)printer.Custom1Total ?? DBNull.Value;
				cmd.Parameters.Add("@Custom2Bw", SqliteType.Integer).Value = (object)printer.Custom2Bw ?? DBNull.Value;
				cmd.Parameters.Add("@Custom22Color", SqliteType.Integer).Value = (object)printer.Custom22Color ?? DBNull.Value;
				cmd.Parameters.Add("@Custom2Color", SqliteType.Integer).Value = (object)printer.Custom2Color ?? DBNull.Value;
				cmd.Parameters.Add("@Custom2Total", SqliteType.Integer).Value = (object)printer.Custom2Total ?? DBNull.Value;
				cmd.Parameters.Add("@A3DuplexBw", SqliteType.Integer).Value = (object)printer.A3DuplexBw ?? DBNull.Value;
				cmd.Parameters.Add("@A3DuplexColor", SqliteType.Integer).Value = (object)printer.A3DuplexColor ?? DBNull.Value;
				cmd.Parameters.Add("@A3SimplexBw", SqliteType.Integer).Value = (object)printer.A3SimplexBw ?? DBNull.Value;
				cmd.Parameters.Add("@A3SimplexColor", SqliteType.Integer).Value = (object)printer.A3SimplexColor ?? DBNull.Value;
				cmd.Parameters.Add("@A4SimplexBw", SqliteType.Integer).Value = (object)printer.A4SimplexBw ?? DBNull.Value;
				cmd.Parameters.Add("@A4SimplexColor", SqliteType.Integer).Value = (object)printer.A4SimplexColor ?? DBNull.Value;
				cmd.Parameters.Add("@A4DuplexBw", SqliteType.Integer).Value = (object)printer.A4DuplexBw ?? DBNull.Value;
				cmd.Parameters.Add("@A4DuplexColor", SqliteType.Integer).Value = (object)printer.A4DuplexColor ?? DBNull.Value;
				cmd.Parameters.Add("@FaxSent", SqliteType.Integer).Value = (object)printer.FaxSent ?? DBNull.Value;
				cmd.Parameters.Add("@PrintedAreaM2", SqliteType.Integer).Value = (object)printer.PrintedAreaM2 ?? DBNull.Value;
				cmd.Parameters.Add("@PrintedAreaIn2", SqliteType.Integer).Value = (object)printer.PrintedAreaIn2 ?? DBNull.Value;
				cmd.Parameters.Add("@EngineLifecount", SqliteType.Integer).Value = (object)printer.EngineLifecount ?? DBNull.Value;
				cmd.Parameters.Add("@EngineBw", SqliteType.Integer).Value = (object)printer.EngineBw ?? DBNull.Value;
				cmd.Parameters.Add("@EngineColor", SqliteType.Integer).Value = (object)printer.EngineColor ?? DBNull.Value;
				// The rowid from the batched SELECT becomes printer.Id. SavePoll and Save both
				// read it immediately afterwards to key the child rows and the log entries.
				printer.Id = Convert.ToInt64(cmd.ExecuteScalar());
			}
		}

		/// <summary>
		/// Loads one poll by its ID through ReadPoll, or returns null when no Poll row has that ID.
		/// </summary>
		public Poll GetPollById(long id)
		{
			lock (_database)
			using (var cmd = _database.Connection.CreateCommand())
			{
				cmd.CommandText = @"select ID, startDate, endDate, reportDate
                                    from Poll
                                    where ID = @ID";
				// Binds the ID for the single-row lookup. At most one row is read.
				cmd.Parameters.Add("@ID", SqliteType.Integer).Value = id;

				using (var rdr = cmd.ExecuteReader())
				{
					return rdr.Read() ? ReadPoll(rdr) : null;
				}
			}
		}

		/// <summary>
		/// The poll must really be a LoggingPoll. Any other IPoll implementation makes the cast
		/// throw InvalidCastException, and a null poll gets through the cast but then throws
		/// NullReferenceException on the call.
		/// </summary>
		private void SavePollingLog(IPoll poll, long printerId, IEnumerable<MeterEvent> meterEvents)
		{
			((LoggingPoll) poll).SavePollingLog(printerId, meterEvents);
		}

		/// <summary>
		/// Records that a poll was reported by setting ReportDate on both the in-memory Poll and
		/// its database row.
		/// </summary>
		public void MarkAsSent(Poll poll)
		{
			lock(_database)
			{
				using(var cmd = _database.Connection.CreateCommand())
				{
					// The local DateTime.Now is assigned before the UPDATE runs. If the statement
					// throws, the object already holds the new date while the row does not.
					poll.ReportDate = DateTime.Now;
					cmd.CommandText = "UPDATE Poll Set ReportDate = @date where ID = @id";
					cmd.Parameters.Add("@id", SqliteType.Integer).Value = poll.Id;
					// The date is bound as Text like the other dates, which is the form ReadPoll
					// reads back as a nullable DateTime.
					cmd.Parameters.Add("@date", SqliteType.Text).Value = poll.ReportDate;
					// The affected-row count is not checked. If no Poll row has this ID, the
					// update changes nothing and no error is raised, although poll.ReportDate was
					// already set.
					cmd.ExecuteNonQuery();
				}
			}
		}
		#endregion
	}
}
