/*
 * Names the print session states as integer values, starting at zero.
 */
namespace Garderio.Emulators.PrintServerEmulators
{
	public enum PrintServerSessionStatusType : int
	{
		/// <summary>
		/// Later members count up implicitly from here, so jobcanceled equals 9.
		/// </summary>
		idle = 0,
		queued,
		opening,
		waiting,
		printing,
		blocked,
		closing,
		jobsent,
		jobprinted,
		jobcanceled,
	}
}
