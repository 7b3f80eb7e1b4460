/*
 * Routes all pipe trace output through one TraceSource named CommunicationPipe, at a level that
 * defaults to Verbose. Setting Level affects only the next message, because TraceInfo logs at the
 * current level and then resets it. For example, after Level = Error the next call logs an Error
 * entry and the one after it is Verbose again.
 */
namespace Garderio.Emulators.CommunicationsPipe
{
	using System.Diagnostics;
	
	internal static class CCommunicationPipeTrace
	{
		//=============================================================================================================
		// Trace Logging
		//-------------------------------------------------------------------------------------------------------------
		static private TraceSource ts = new TraceSource("CommunicationPipe");
		
		//=============================================================================================================
		// Trace Levels
		//-------------------------------------------------------------------------------------------------------------
		const TraceEventType m_levelDefault = TraceEventType.Verbose;
		static private TraceEventType m_level = m_levelDefault;
		
		//=============================================================================================================
		// TraceInfo
		//-------------------------------------------------------------------------------------------------------------
		static public void TraceInfo(string message)
		{
			// Passes an empty argument array so that the plain message goes through the same
			// format overload.
			TraceInfo(message, new object[0]);
		}
		
		//=============================================================================================================
		// TraceInfo
		//-------------------------------------------------------------------------------------------------------------
		static public void TraceInfo(string format, params object[] args)
		{
			ts.TraceEvent(m_level, 0, format, args);
			// This reset is what makes a Level assignment apply to a single message.
			m_level = m_levelDefault;
		}
		
		//=============================================================================================================
		// Level
		//-------------------------------------------------------------------------------------------------------------
		static public TraceEventType Level
		{
			set
			{
				m_level = value;
			}
		}
	}
}
