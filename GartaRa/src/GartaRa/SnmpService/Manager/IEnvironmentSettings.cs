/*
 * Contract holding the data-collector and account ids, a configured flag and AgentSettings, with
 * an asynchronous way to change the settings. SettingsChanged and LocationChanged are Func<Task>
 * events, so each handler returns a task the raiser can await.
 */
using System;

using GartaRa.Data.Remote;
using System.Threading.Tasks;

namespace GartaRa.SnmpService.Manager
{
    public interface IEnvironmentSettings
    {
        Guid DataCollectorId { get; }
        Guid AccountId { get; }
        Boolean IsConfigured { get; }
        void MarkAsConfigured();
        AgentSettings Settings { get; }
        Task TryChangeSettings(AgentSettings settings);

        event Func<Task> SettingsChanged;
        event Func<Task> LocationChanged;

        void Invalidate();
    }
}
