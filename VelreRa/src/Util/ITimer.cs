/*
 * Starts and stops a timer.
 */
namespace VelreRa.Util
{
	public interface ITimer
	{
		void Start();
		void Stop();
	}
}
