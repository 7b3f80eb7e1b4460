namespace Garderio.Emulators.PrintServerEmulators
{
	/// <summary>
	/// Event fired by an emulator when its queue position has changed.
	/// </summary>
	public delegate void PrintServerQueuePositionChangedEventHandler(object sender, PrintServerQueuePositionChangedEventArgs e);
}
