/*
 * Produces a location's report up to a given poll by handing the location id, the poll and the
 * sensitive-data filter unchanged to the viewer report builder.
 */
using System;
using _valrevel.SnmpReportDto;
using GartaRa.Data.CollectedData;
using GartaRa.SnmpService.Manager.Profiler;

namespace GartaRa.SnmpService.Manager
{
    public sealed class ReportManager : IReportManager
    {
        private readonly ViewerReportBuilder _viewerReportBuilder;
        private readonly IProfiler _profiler;

        public ReportManager(ViewerReportBuilder viewerReportBuilder, IProfiler profiler)
        {
            _viewerReportBuilder = viewerReportBuilder;
            _profiler = profiler;
        }

        /// <summary>
        /// The filter is passed on as it is, and this class applies none of it itself.
        /// </summary>
        public Report GenerateDtoReportUntil(Guid locationId, Poll to, DeviceReportDataFilter sensitiveDataFilter)
        {
            return _viewerReportBuilder.GenerateReport(locationId, to, sensitiveDataFilter);
        }
    }
}
