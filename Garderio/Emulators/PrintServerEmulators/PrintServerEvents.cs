/*
 * Event-argument types that carry payloads between the emulator parts: a raw byte buffer from the
 * port monitor, the list of buffers of a finished job, and the session whose status or queue
 * position changed. Each type stores one reference at construction and exposes it through a
 * read-only property.
 */
using System;
using System.Collections;
using Garderio.Emulators.PrinterInstanceConfiguration;



namespace Garderio.Emulators.PrintServerEmulators
{
    #region Port Monitor Events

    public class DataPacketFromPortMonitorEventArgs : EventArgs
    {
        byte[] m_buffer;

        public DataPacketFromPortMonitorEventArgs(byte[] buffer)
        {
            // Only the array reference is kept, so the handler and the caller share the same
            // bytes. CDataConnection builds a new array for each received packet.
            m_buffer = buffer;
        }

        public byte[] Buffer
        {
            get { return m_buffer; }
        }
    }

    #endregion

    #region Listener Events

    public class PrintServerJobCompleteEventArgs : EventArgs
    {
        ArrayList m_buffers;

        public PrintServerJobCompleteEventArgs(ArrayList buffers)
        {
            m_buffers = buffers;
        }

        public ArrayList Buffers
        {
            get { return m_buffers; }
        }
    }


    #endregion

    public class PrintServerSessionStatusChangedEventArgs : EventArgs
    {
        IPrintServerSessionInternal m_session;

        /// <summary>
        /// The constructor and the Session property are internal, so only code in this assembly can
        /// create these args or read the session.
        /// </summary>
        internal PrintServerSessionStatusChangedEventArgs( IPrintServerSessionInternal session )
        {
            m_session = session;
        }

        internal IPrintServerSessionInternal Session
        {
            get
            {
                return m_session;
            }
        }
    }

    public class PrintServerQueuePositionChangedEventArgs : EventArgs
    {
        IPrintServerSessionInternal m_session;

        /// <summary>
        /// A CPrintServerSession is accepted but stored as IPrintServerSessionInternal, which means
        /// the concrete session converts to that interface.
        /// </summary>
        internal PrintServerQueuePositionChangedEventArgs(CPrintServerSession session)
        {
            m_session = session;
        }

        internal IPrintServerSessionInternal Session
        {
            get
            {
                return m_session;
            }
        }
    }

}
