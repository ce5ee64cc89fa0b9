/*
 * Creates a new SnmpChannel on each call for the given credentials, always passing the fixed
 * second argument 2500.
 */
namespace GartaRa.SnmpService.Manager
{
    public class SnmpChannelFactory : ISnmpChannelFactory
    {
        public ISnmpChannel Create(SnmpCredentials printerCredentials)
        {
            return new SnmpChannel(printerCredentials, 2500);
        }
    }
}
