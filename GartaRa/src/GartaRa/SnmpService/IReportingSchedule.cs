/*
 * Contract that computes the next DateTime from the last successful and last failed times, either
 * of which may be null.
 */
using System;

namespace GartaRa.SnmpService
{
	public interface IReportingSchedule
	{
		DateTime GetNext(DateTime? lastSuccessfulReportAt, DateTime? lastFailedReportAt);
	}
}
