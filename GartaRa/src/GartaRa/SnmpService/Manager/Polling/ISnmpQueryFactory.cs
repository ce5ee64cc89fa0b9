/*
 * Makes an SNMP query for given credentials; timeout defaults to 2500.
 */
namespace GartaRa.SnmpService.Manager.Polling
{
	public interface ISnmpQueryFactory
	{
		ISnmpQuery Create(SnmpCredentials printerCredentials, int timeout = 2500);
	}
}
