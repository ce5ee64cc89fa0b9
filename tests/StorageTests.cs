/*
 * Exercises the agent's discovery and polling storages against a database opened in a fresh
 * temporary directory. Each test instance opens the database and saves one printer at a fixed
 * loopback address before the test runs. The tests check that data survives a close and reopen,
 * which poll counts as the latest for an address, and that reads succeed while saves run on
 * another thread.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using GartaRa.Data.CollectedData;
using GartaRa.SnmpService.Manager;
using Xunit;
using MeterEvent = GartaRa.Data.Remote.MeterEvent;

namespace GartaRa.Tests
{
    /// <summary>
    /// The agent's storages on poll.db in a new data directory, holding one discovered printer.
    /// </summary>
    public class StorageTests
    {
        private static readonly IPAddress Ip = IPAddress.Parse("127.0.0.11");

        /// <summary>
        /// Each instance gets its own new subdirectory, so tests never see each other's rows.
        /// </summary>
        private readonly Database _database = new Database(Directory.CreateTempSubdirectory("gartara-storage").FullName);
        private readonly SqlLiteDiscoveriesStorage _discoveries;
        private readonly DiscoveredPrinter _printer = new DiscoveredPrinter(null, Ip, "public") { MacAddressData = new byte[6], DiscoveryTime = DateTime.Now, SysObjectId = "", Description = "", PrinterKey = "", SnmpVersion = 2 };

        public StorageTests()
        {
            _database.Open();
            _discoveries = new SqlLiteDiscoveriesStorage(_database);
            // The tests below rely on this save: they read _printer.Id and look the printer up by
            // Ip.
            _discoveries.Save(_printer, new DefaultDiscoveryFactory(_database).Create());
        }

        [Fact]
        public void ReopeningTheDatabaseKeepsWhatItHolds()
        {
            // The storage built before closing is reused after reopening.
            _database.Close();
            _database.Open();

            Assert.Single(_discoveries.GetAllPrinters());
        }

        [Fact]
        public void TheLastPollOfAnAddressIsItsNewestAndAnUnknownColourModeStaysUnknown()
        {
            var storage = new SqlLitePollingStorage(_database);
            var polls = new DefaultPollFactory(_database);
            // Two polls: the first is colour with a total of 100, the second has an unknown colour
            // with a total of 200, so the second should come back.
            foreach (var (isColor, total) in new[] { ((bool?)true, 100L), (null, 200L) })
            {
                var poll = polls.CreatePoll();
                storage.Save(poll, new PrinterPollResult(poll.Id.Value, _printer.Id.Value, Ip, "public") { MeterTime = DateTime.Now, SysObjectId = "", PrinterKey = "", Name = "", MacAddress = PhysicalAddress.None, MacAddresses = new string[0], IsColor = isColor, PrintTotal = total }, new MeterEvent[0]);
            }

            // The address alone: no MAC to match.
            var last = storage.GetLastPolled(Ip);

            Assert.Equal(200, last.PrintTotal);
            Assert.Null(last.IsColor);
            // Looking the poll up by its id must return the same row.
            Assert.Equal(200, storage.GetPolledPrinterById(last.Id.Value).PrintTotal);
        }

        [Fact]
        public void ReadsOnAnotherThreadWhileADiscoverySaveHoldsItsTransaction()
        {
            var saves = Task.Run(() =>
            {
                for (int i = 0; i < 300; i++)
                {
                    // The same printer is saved 300 times.
                    _discoveries.Save(_printer);
                }
            });
            // Every read made while the saves run must still find the printer.
            while (!saves.IsCompleted)
            {
                Assert.NotNull(_discoveries.GetPrinter(Ip));
            }
            // Wait rethrows any exception from the saving task.
            saves.Wait();
        }
    }
}
