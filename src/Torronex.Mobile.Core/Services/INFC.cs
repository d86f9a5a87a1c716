/*
 * Contract for NFC reading between Start and Stop, with each tag delivered as a string through
 * OnReadTag.
 */
namespace Torronex.Mobile.Core.Services
{
    public delegate void NFCTagRead(string tag);

	public interface INFC
	{
		void Start ();

		void Stop ();

	    event NFCTagRead OnReadTag;
	}
}
