/*
 * Location-bound polling settings that pass reader and vendor lookups on to the agent config
 * service and turn the location's polling schedule into the next run time. GetNextRunAt never
 * returns null: it gives DateTime.MaxValue when automatic polling is off or when the calculator
 * finds no time.
 */
using System;
using System.Collections.Generic;
using Server.Data;
using Server.Data.Dto;
using Server.Data.PollTasks;

namespace GartaRa.SnmpService.Manager
{
    public class PollingConfiguration : ConfigurationBase, IPollingConfiguration
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IAgentConfigService _agentConfigService;
        private readonly bool _enableAutomaticPolling;
        private readonly IPeriodicScheduleTimeCalculator _scheduleTimeCalculator;

        public PollingConfiguration(LocationDto location, IAgentConfigService agentConfigService, bool enableAutomaticPolling, IPeriodicScheduleTimeCalculator scheduleTimeCalculator)
            : base(location)
        {
            _agentConfigService = agentConfigService;
            _enableAutomaticPolling = enableAutomaticPolling;
            _scheduleTimeCalculator = scheduleTimeCalculator;
        }

        /// <summary>
        /// A failing lookup is logged and yields an empty list, so callers cannot tell a failure
        /// from a model with no readers.
        /// </summary>
        public List<PollTaskDefinition> GetReadersFor(string printerKey, string sysObjectId, string agentVersion, Guid dataCollectorId)
        {
            var result = new List<PollTaskDefinition>();
            try
            {
                result = _agentConfigService.GetReadersFor(printerKey, sysObjectId, agentVersion, dataCollectorId);
            }
            catch (Exception e)
            {
                Log.Error($"Error occured while getting readers for {printerKey}. Details: {e}");
            }
            return result;
        }

        public override DateTime GetNextRunAt(DateTime? lastRunAt)
        {
            if (_enableAutomaticPolling)
            {
                // Pooling is the location's schedule. The shown calculator returns null when no
                // weekday is enabled or the frequency is zero, and that null becomes MaxValue
                // here.
                return _scheduleTimeCalculator.GetNextTime(LocationConfig.Pooling, lastRunAt) ?? DateTime.MaxValue;
            }
            return DateTime.MaxValue;
        }

        /// <summary>
        /// Unlike GetReadersFor, this does not catch exceptions from the service.
        /// </summary>
        public Dictionary<string, string> GetVendors()
        {
            return _agentConfigService.GetVendors();
        }

        public LocationDto LocationConfig
        {
            // location is the field the base class keeps from the constructor argument.
            get { return location; }
        }
    }
}
