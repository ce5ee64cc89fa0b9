using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GartaRa.SnmpService.Manager.Tasks
{
    /// <summary>
    /// The work list ThreadedTasklist runs: its items and the callbacks for each item, the end of
    /// the list and termination.
    /// </summary>
    public class Tasklist
    {
        public IEnumerable<object> WorkObjects { get; set; }

        public Func<object, Task> OnItemArrived { get; set; }

        public Action OnListFinished { get; set; }

        public Action OnListTerminated { get; set; }
    }
}
