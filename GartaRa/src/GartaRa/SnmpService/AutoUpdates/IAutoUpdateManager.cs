/*
 * Contract for a component that can be started, stopped, and asked whether it is running.
 */
namespace GartaRa.SnmpService.AutoUpdates
{
	public interface IAutoUpdateManager
	{
        void Start();
        void Stop();
		bool IsRunning { get; }
	}
}
