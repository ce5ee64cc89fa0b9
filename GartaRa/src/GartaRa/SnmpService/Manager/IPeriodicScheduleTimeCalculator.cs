/*
 * Contract that gives a nullable next time for an IPeriodicScheduleConfig, counted from an
 * optional start.
 */
using System;

using Server.Data;

namespace GartaRa.SnmpService.Manager
{
	public interface IPeriodicScheduleTimeCalculator
	{
		DateTime? GetNextTime(IPeriodicScheduleConfig config, DateTime? dateFrom);
	}
}
