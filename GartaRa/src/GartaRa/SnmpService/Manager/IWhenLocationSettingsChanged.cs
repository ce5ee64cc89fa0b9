/*
 * Callback contract that receives a LocationDto through LocationSettingsChanged.
 */
using Server.Data.Dto;

namespace GartaRa.SnmpService.Manager
{
	public interface IWhenLocationSettingsChanged
	{
        void LocationSettingsChanged(LocationDto location);
	}
}
