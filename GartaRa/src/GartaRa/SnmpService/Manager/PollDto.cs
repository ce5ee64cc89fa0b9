/*
 * A Poll subtype whose Complete and Cancel both throw NotSupportedException, so instances cannot
 * be finished.
 */
using System;
using GartaRa.Data.CollectedData;

namespace GartaRa.SnmpService.Manager
{
    public class PollDto : Poll
    {
        public override void Complete()
        {
            throw new NotSupportedException();
        }

        public override void Cancel()
        {
            throw new NotSupportedException();
        }
    }
}
