/*
 * Kinds of poll task, which PollTaskDefinition.ToString formats differently.
 */
namespace Server.Data.PollTasks
{
    public enum PollTaskType
    {
        Dummy,
        IgnoreMeter,
        MeterFromOid,
        ForceValue,
        ModifyValue,
        IgnoreMeterV2,
        MeterFromMultiOidSum,
        FetchOidTree
    }
}
