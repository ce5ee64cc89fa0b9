using System.Threading.Tasks;

namespace GartaRa.SnmpService
{
    public static class TaskExtentions
    {
        /// <summary>
        /// Completes like the given task. Awaiting it rethrows the first inner exception with its
        /// original stack trace, not the AggregateException the task holds.
        /// </summary>
        public static async Task<T> PreserveStackTrace<T>(Task<T> task)
        {
            return await task.ConfigureAwait(false);
        }
    }
}
