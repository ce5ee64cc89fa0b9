/*
 * Contract that combines IConfigurationStatusTracker and IDisposable with setting a location id,
 * forcing a reload, and exposing the current LocationDto.
 */
using System;
using System.Net.NetworkInformation;

using GartaRa.Data;
using Server.Data.Dto;
using GartaRa.Data.Remote;

namespace GartaRa.SnmpService.Manager
{
    public interface IConfigManager : IConfigurationStatusTracker, IDisposable
    {
        void SetLocation(Guid locationId);
        void ForceReload();
        LocationDto Location { get; }
    }

}
