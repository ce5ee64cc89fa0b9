/*
 * Contract that turns SnmpCredentials into a ModelDescriptor.
 */
namespace GartaRa.SnmpService.Manager
{
	public interface IModelDescriptorResolver
	{
		ModelDescriptor Resolve(SnmpCredentials printerCredentials);
	}
}
