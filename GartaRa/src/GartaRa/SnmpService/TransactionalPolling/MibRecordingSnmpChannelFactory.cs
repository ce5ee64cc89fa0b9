/*
 * Creates recording channels that all append to the one public Result list, each with a fixed
 * 32000 timeout.
 */
using GartaRa.SnmpService.Manager;
using Lextm.SharpSnmpLib.Messaging;
using System.Collections.Generic;

namespace GartaRa.SnmpService.TransactionalPolling
{
    public class MibRecordingSnmpChannelFactory : ISnmpChannelFactory
    {
        public List<ISnmpMessage> Result = new List<ISnmpMessage>();

        public ISnmpChannel Create(SnmpCredentials printerCredentials)
        {
            return new MibRecordingSnmpChannel(Result, printerCredentials, 32000);
        }
    }
}
