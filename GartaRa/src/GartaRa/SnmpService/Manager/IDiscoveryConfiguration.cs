/*
 * Extends IConfigurationBase with the discovery IP pool, community strings built from a
 * local-communities string, and the LocationDto.
 */
using System;

using Server.Data;
using Server.Data.Dto;

namespace GartaRa.SnmpService.Manager
{
	public interface IDiscoveryConfiguration : IConfigurationBase
	{
		DiscoveryIpPool GetDiscoveryIps();
		String[] GetCommunities(String localCommunities);

		LocationDto Location { get; }
	}
}
