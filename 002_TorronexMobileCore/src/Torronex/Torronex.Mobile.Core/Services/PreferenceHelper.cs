using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Cirrious.CrossCore.Plugins;

namespace Torronex.Mobile.Core.Services
{
	interface ISettings
	{
		string GetSetting(string name);
		bool GetSettingAsBool(string name);
	}
}
