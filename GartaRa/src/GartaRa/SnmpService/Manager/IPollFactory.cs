/*
 * Contract that returns an IPoll from a parameterless CreatePoll call.
 */
using GartaRa.Data.CollectedData;

namespace GartaRa.SnmpService.Manager
{
	public interface IPollFactory
	{
		IPoll CreatePoll();
	}
}
