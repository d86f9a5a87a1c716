/*
 * Sets up the MvvmCross application at startup: it registers services, adds any missing default
 * rows to the repository, registers a Synchroniser and picks the first view model from stored
 * settings. The repository must already be registered with Mvx, because it is resolved here and
 * used at once. Each default is inserted only when no row with that name exists, so values changed
 * later survive restarts. The App also serves as the ISettings singleton and answers from an
 * in-memory dictionary.
 */
using Torronex.Mobile.Core.Model;
using Torronex.Mobile.Core.Services;
using Torronex.Mobile.Core.Sync;
using Torronex.Mobile.Core.ViewModels;
using BradaLix.API.Interfaces;
using Cirrious.CrossCore;
using Cirrious.CrossCore.IoC;
using Cirrious.MvvmCross.ViewModels;
using System.Collections.Generic;
using BradaLix.API.Mobile.SQLite;
using Cirrious.MvvmCross.Community.Plugins.Sqlite;
using Torronex.API.Interface;

namespace Torronex.Mobile.Core
{
    public class App : MvxApplication, ISettings
    {
        public override void Initialize()
        {
            // Every creatable type whose name ends in Service is registered against its interfaces
            // and is built only when first resolved.
            CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            Mvx.RegisterSingleton<ISettings>(this);

            var repo = Mvx.Resolve<IRepository>();
            // Settings are looked up by Name, and booleans are stored through ToString as "True"
            // or "False", which is the form bool.Parse reads back below.
            if (repo.Get<Setting>(x => x.Name == "CatpureGPS") == null)
            {
                var settingGPS = new Model.Setting
                {
                    Name = "CatpureGPS",
                    Value = true.ToString(),
                };

                repo.Insert<Setting>(settingGPS);
            }

            if (repo.Get<Setting>(x => x.Name == "Zoom") == null)
            {
                //default zoom level
                 var settingZoom = new Model.Setting
                {
                    Name = "Zoom",
                    Value = 10.ToString(),
                };

                repo.Insert<Setting>(settingZoom);
            }
            
            // Both event types are inserted together, based only on whether the row with Id 1
            // exists; their Ids are given explicitly because EventType has no auto-increment.
            var eventInType = repo.Get<EventType>(1);
            
            if (eventInType == null)
            {
                repo.Insert<EventType>(new EventType
                {
                    Id = 1,
                    Code = "IN",
                    Description = "In",
                });

                repo.Insert<EventType>(new EventType
                {
                    Id = 2,
                    Code = "OUT",
                    Description = "Out",
                });
            }

            if (repo.Get<Setting>(x => x.Name == "Kiosk") == null)
            {
                var settingKiosk = new Model.Setting
                {
                    Name = "Kiosk",
                    Value = false.ToString(),
                };

                repo.Insert<Setting>(settingKiosk);
            }

            if (repo.Get<Setting>(x=>x.Name == "CameraRotation") == null)
            {
                repo.Insert<Setting>(new Setting
                {
                    Name = "CameraRotation",
                    Value = "180",
                });
            }

            if (repo.Get<Setting>(x => x.Name == "SingleSignIn") == null)
            {
                var settingsinglesignin = new Model.Setting
                {
                    Name = "SingleSignIn",
                    Value = true.ToString(),
                };

                repo.Insert<Setting>(settingsinglesignin);
            }

            // The synchroniser is registered on every path, but Start is called only on the kiosk
            // path.
            var synchroniser = new Synchroniser(repo);
            
            Mvx.RegisterSingleton<ISynchroniser>(synchroniser);

            var check = repo.Get<Setting>(x => x.Name == "DeviceId");
            
            // A missing or empty DeviceId sends the user to registration first.
            if (check == null || string.IsNullOrEmpty(check.Value))
            {
                RegisterAppStart<RegisterViewModel>();
            }
            else
            {
                var url = repo.Get<Setting>(x => x.Name == "Url");

                // Instance is initialised only when a non-empty Url setting exists; otherwise
                // startup continues without it.
                if (url != null && !string.IsNullOrEmpty(url.Value))
                {
                    Instance.Initialize(Synchroniser.apikey, url.Value);
                }
                var kiosk = repo.Get<Setting>(x => x.Name == "Kiosk");

                // Kiosk was inserted above if it was absent, so this lookup finds a row. "True"
                // starts syncing and opens PIN entry, and "False" opens Home.
                if (bool.Parse(kiosk.Value))
                {
                    synchroniser.Start();
                    RegisterAppStart<EnterPinViewModel>();
                }
                else
                {
                    RegisterAppStart<HomeViewModel>();
                }
            }
        }

        /// <summary>
        /// Backs the ISettings getters; entries are cast on read, so a value stored as the other
        /// type throws InvalidCastException.
        /// </summary>
        Dictionary<string, object> settings = new Dictionary<string, object>();

        public string GetSetting(string name)
        {
            // A missing name yields an empty string rather than throwing.
            if (!settings.ContainsKey(name))
                return string.Empty;
            return (string)settings[name];
        }

        public bool GetSettingAsBool(string name)
        {
            // A missing name reads as false.
            if (!settings.ContainsKey(name))
                return false;
            return (bool)settings[name];
        }
    }
}
