/*
 * Long-backed flags that combine with OR; for example, DeviceIp|DeviceLocation equals 5.
 */
using System;

namespace GartaRa.SnmpService.Manager
{
	[Flags]
	public enum DeviceReportDataFilter : long
	{
		None = 0,
		DeviceIp = 1,
		DeviceName = 2,
		DeviceLocation = 4
	}
}
