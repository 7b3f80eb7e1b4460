/*
 * Immutable pair of a drive's serial-number text and a flag, both set once by the constructor;
 * checkDrivesOnLine sets the flag from the numeric-serial bit.
 */
namespace SurID_USB_interface{
	public class drivesAttachedInfo{
	    private string	    m_serialNumber;
        private bool	    m_isAttached;
	
	    public string serialNumber {
            get { return m_serialNumber; }
        }

        public bool isAttached {
            get { return m_isAttached; }
        }

	    public drivesAttachedInfo(string inSerialNumber, bool inIsAttached){
	        m_serialNumber =inSerialNumber;
	        m_isAttached = inIsAttached;
        }
    }
}
