/*
 * Internal contract for reading named settings as raw strings or as booleans.
 */
using Cirrious.CrossCore;

namespace Torronex.Mobile.Core.Services
{
	interface ISettings
	{
		string GetSetting(string name);
		bool GetSettingAsBool(string name);
	}
}
