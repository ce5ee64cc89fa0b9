/*
 * Contract that creates an ISnmpChannel, which is IDisposable, from SnmpCredentials.
 */
namespace GartaRa.SnmpService.Manager
{
	public interface ISnmpChannelFactory
	{
		ISnmpChannel Create(SnmpCredentials printerCredentials);
	}
}
