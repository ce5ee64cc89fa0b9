namespace GartaRa.SnmpService.Manager
{
	public interface IPollingSchedulerContainer
	{
		IPollingScheduler GetCurrent();
	}
}
