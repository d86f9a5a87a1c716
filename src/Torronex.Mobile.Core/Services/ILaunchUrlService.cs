/*
 * Contract for handing an address, given as a Uri, to something outside the app.
 */
using System;

namespace Torronex.Mobile.Core.Services
{
	public interface ILaunchUrlService
	{
		void Launch (Uri url);
	}
}
