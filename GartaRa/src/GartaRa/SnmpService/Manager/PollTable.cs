/*
 * Holds one printer key and a fixed array of poll task definitions, then offers views over that
 * array filtered by task type.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Server.Data.PollTasks;

namespace GartaRa.SnmpService.Manager
{
    public class PollTable : IEnumerable<PollTaskDefinition>
    {
        private readonly PollTaskDefinition[] _fieldsToPoll;

        public PollTable(string printerKey, IEnumerable<PollTaskDefinition> fieldsToPoll)
        {
            PrinterKey = printerKey;
            // ToArray takes a snapshot, so later changes to the caller's collection do not change
            // the table, and each view below filters this same array again every time it is
            // enumerated.
            _fieldsToPoll = fieldsToPoll.ToArray();
        }

        public string PrinterKey { get; private set; }

        public IEnumerator<PollTaskDefinition> GetEnumerator()
        {
            return _fieldsToPoll.AsEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// These are the tasks that are neither ForceValue nor ModifyValue, so together with the
        /// next two views every task appears in exactly one of the three.
        /// </summary>
        public IEnumerable<PollTaskDefinition> UserTasks
        {
            get { return _fieldsToPoll.Where(d => d.Type != PollTaskType.ForceValue && d.Type != PollTaskType.ModifyValue); }
        }

        public IEnumerable<PollTaskDefinition> ForceTasks
        {
            get { return _fieldsToPoll.Where(d => d.Type == PollTaskType.ForceValue); }
        }

        public IEnumerable<PollTaskDefinition> ModifyValueTasks
        {
            get { return _fieldsToPoll.Where(d => d.Type == PollTaskType.ModifyValue); }
        }

        public int Count
        {
            // Count is the size of the whole table, not of any single view.
            get { return _fieldsToPoll.Length; }
        }
    }
}
