namespace Garderio.Emulators.PrintServerEmulators
{
	/// <summary>
	/// Event fired by an emulator when a job has completed.
	/// </summary>
	public delegate void PrintServerJobCompleteEventHandler(object sender, PrintServerJobCompleteEventArgs e);
}
