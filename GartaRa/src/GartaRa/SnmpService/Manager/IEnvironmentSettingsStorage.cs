/*
 * Persistence contract for the data-collector id, AgentSettings and the configured flag; each has
 * a read method and a write or reset method.
 */
using System;
using GartaRa.Data.Remote;

namespace GartaRa.SnmpService.Manager
{
    public interface IEnvironmentSettingsStorage
    {
        Guid GetDataCollectorId();
        void ResetDataCollectorId();

        AgentSettings LoadSettings();
        void SaveSettings(AgentSettings settings);

        Boolean GetIsConfigured();
        void SetIsConfigured(Boolean value);
    }
}
