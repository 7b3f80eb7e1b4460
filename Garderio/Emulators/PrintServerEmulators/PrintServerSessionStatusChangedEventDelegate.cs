namespace Garderio.Emulators.PrintServerEmulators
{
	/// <summary>
	/// Event fired by an emulator when its session status has changed.
	/// </summary>
	public delegate void PrintServerSessionStatusChangedEventHandler(object sender, PrintServerSessionStatusChangedEventArgs e);
}
