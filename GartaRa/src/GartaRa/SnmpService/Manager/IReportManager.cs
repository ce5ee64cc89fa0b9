/*
 * Contract that builds a _valrevel.SnmpReportDto.Report for a location up to a given Poll, taking
 * DeviceReportDataFilter flags for sensitive data.
 */
using System;

using GartaRa.Data.CollectedData;

using _valrevel.SnmpReportDto;
using GartaRa.SnmpService.Manager.Polling;

namespace GartaRa.SnmpService.Manager
{
	public interface IReportManager
	{
		_valrevel.SnmpReportDto.Report GenerateDtoReportUntil(Guid locationId, Poll pollTo, DeviceReportDataFilter sensitiveDataFilter);
	}
}
