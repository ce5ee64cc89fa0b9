/*
 * Poll query that sends nothing, leaves the printer result unchanged and always returns true.
 */
using GartaRa.Data.CollectedData;

namespace GartaRa.SnmpService.Manager.Polling.Queries
{
    public class EmptyQuery : IPollQuery
    {
        public bool Update(PrinterPollResult printer, SnmpCredentials printerCredentials)
        {
            return true;
        }
    }
}
