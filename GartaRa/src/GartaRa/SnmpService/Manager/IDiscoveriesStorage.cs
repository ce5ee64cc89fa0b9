/*
 * Storage contract for DiscoveredPrinter records. Records are looked up by IP or id, saved with or
 * without an IDiscovery, and listed whole, visible only, or paged with poll data. The Hide methods
 * narrow the visible set, either by age or by an address pool.
 */
using System.Collections.Generic;
using System.Net;

using GartaRa.Data.CollectedData;

namespace GartaRa.SnmpService.Manager
{
	public interface IDiscoveriesStorage
	{
		DiscoveredPrinter GetPrinter(IPAddress ip);

		void Save(DiscoveredPrinter printer);
		void Save(DiscoveredPrinter printer, IDiscovery discovery);

		int GetAllDiscoveredPrintersCount();
		/// <summary>
		/// skip and take page the results; GetAllDiscoveredPrintersCount gives the total to page
		/// against.
		/// </summary>
		List<DiscoveredPrinterWithPoll> GetDiscoveriesWithPollData(int skip, int take);
		List<DiscoveredPrinter> GetAllPrinters();
		List<DiscoveredPrinter> GetVisibleDiscoveries();

		DiscoveredPrinter GetPrinterById(long printerId);

		void HideOldDiscoveries();
		void HideOutOfRangePrinters(DiscoveryIpPool addresses);
	}

}
