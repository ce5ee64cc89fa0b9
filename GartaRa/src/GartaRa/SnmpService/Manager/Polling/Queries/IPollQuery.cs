/*
 * Updates a printer's poll result given its credentials, returning a flag.
 */
using GartaRa.Data.CollectedData;

namespace GartaRa.SnmpService.Manager.Polling.Queries
{
	public interface IPollQuery
	{
		bool Update(PrinterPollResult printer, SnmpCredentials printerCredentials);
	}
}
