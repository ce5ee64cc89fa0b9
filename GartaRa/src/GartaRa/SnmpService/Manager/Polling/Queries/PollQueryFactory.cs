/*
 * Maps the type of a poll task definition to the query object that carries out that task.
 */
using System.Reflection;
using Lextm.SharpSnmpLib;
using Server.Data.PollTasks;
using ILog = log4net.ILog;
using LogManager = log4net.LogManager;

namespace GartaRa.SnmpService.Manager.Polling.Queries
{
    public static class PollQueryFactory
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static IPollQuery CreateTaskFor(ISnmpQueryFactory snmpQueryFactory, EventLog eventLog,
            PollTaskDefinition definition, ISnmpChannelFactory snmpChannelFactory)
        {
            // Each type receives only the dependencies it uses: the two meter queries use the SNMP
            // query factory, ForceValue and ModifyValue need no SNMP factory, and FetchOidTree
            // uses the channel factory.
            switch (definition.Type)
            {
                case PollTaskType.MeterFromOid:
                    return new MeterFromOidQuery(snmpQueryFactory, eventLog, definition);
                case PollTaskType.MeterFromMultiOidSum:
                    return new MeterFromMultiOidQuery(snmpQueryFactory, eventLog, definition);
                case PollTaskType.ForceValue:
                    return new MeterFromForceValue(eventLog, definition);
                case PollTaskType.ModifyValue:
                    return new MeterFromModifyValue(eventLog, definition);
                case PollTaskType.FetchOidTree:
                    return new FetchOidTreeQuery(snmpChannelFactory, eventLog, definition);
                default:
                    // An unknown type is logged, and an EmptyQuery is returned instead of null, so
                    // callers can handle every definition the same way.
                    Log.Warn($"Got unknown task, ignoring: {definition.Type}");
                    return new EmptyQuery();
            }
        }
    }
}
