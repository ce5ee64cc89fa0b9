/*
 * Contract for fetching one location's settings by its identifier.
 */
using System;

using Server.Data.Dto;

namespace GartaRa.SnmpService.Remote
{
	public interface ICloudMibwalkApi
	{
		LocationDto GetLocationSettings(Guid locationId);
	}
}
