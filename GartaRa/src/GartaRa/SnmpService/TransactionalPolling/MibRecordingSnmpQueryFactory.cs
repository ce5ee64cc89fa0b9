/*
 * Creates a MibRecordingPrinterSnmpQuery on each call and gives it the same public Result list,
 * the statistics object received at construction and the requested timeout, 32000 by default.
 */
using GartaRa.SnmpService.Manager;
using GartaRa.SnmpService.Manager.Polling;
using Lextm.SharpSnmpLib.Messaging;
using System.Collections.Generic;

namespace GartaRa.SnmpService.TransactionalPolling
{
    public class MibRecordingSnmpQueryFactory : ISnmpQueryFactory
    {
        private readonly IQueryStatistics _queryStatistics;

        /// <summary>
        /// Shared by every query this factory creates.
        /// </summary>
        public List<ISnmpMessage> Result = new List<ISnmpMessage>();

        public MibRecordingSnmpQueryFactory(IQueryStatistics queryStatistics)
        {
            _queryStatistics = queryStatistics;
        }

        public ISnmpQuery Create(SnmpCredentials printerCredentials, int timeout = 32000)
        {
            return new MibRecordingPrinterSnmpQuery(Result, printerCredentials, timeout, _queryStatistics);
        }
    }
}
