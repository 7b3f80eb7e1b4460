using System;

namespace Garderio.Emulators.PrintJobDataParsers
{
	/// <summary>   Arguments for the last request event. </summary>
	/// <remarks>   4/9/2005. </remarks>
	public class LastRequestFromParserEventArgs : EventArgs
	{
		/// <summary>
		/// Set only in the constructor and exposed without a setter, so one handler cannot change
		/// the value other subscribers see.
		/// </summary>
		private int m_lastRequestThisPacket;

		/// <summary>   ctor. </summary>
		/// <remarks>   4/9/2005. </remarks>
		/// <param name="lastRequestThisPacket">    The last request this packet. </param>
		public LastRequestFromParserEventArgs(int lastRequestThisPacket)
		{
			m_lastRequestThisPacket = lastRequestThisPacket;
		}

		/// <summary>   Gets the last request this packet. </summary>
		/// <value> The last request this packet. </value>
		public int LastRequestThisPacket
		{
			get { return m_lastRequestThisPacket; }
		}
	}
}
