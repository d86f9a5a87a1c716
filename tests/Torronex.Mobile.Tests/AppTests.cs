using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BradaLix.API.Interfaces;
using BradaLix.API.Mobile.SQLite;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Community.Plugins.Sqlite;
using Cirrious.MvvmCross.ViewModels;
using Torronex.Mobile.Core;
using Torronex.Mobile.Core.Model;
using Torronex.Mobile.Core.ViewModels;
using Xunit;

namespace Torronex.Mobile.Tests
{
    public class AppTests : IDisposable
    {
        private readonly Site site = new Site();
        private readonly Repository repo = new Repository();

        public AppTests()
        {
            Mvx.Initialize();
            Mvx.RegisterSingleton<ISQLiteConnectionFactory>(new MvxSQLiteConnectionFactory());
            repo.Initialize(Path.Combine(site.Folder, "app.db"), new[] { typeof(Person), typeof(Setting), typeof(LogEvent), typeof(EventType) });
            Mvx.RegisterSingleton<IRepository>(repo);
        }

        public void Dispose()
        {
            repo.Dispose();
        }

        [Fact]
        public void SeedsSettingsAndEventTypesOnceAndStartsOnRegister()
        {
            new App().Initialize();
            new App().Initialize();

            using (var ctx = repo.CreateContext())
            {
                Assert.Equal(new[] { "CameraRotation=180", "CatpureGPS=True", "Kiosk=False", "SingleSignIn=True", "Zoom=10" },
                    repo.Query<Setting>(ctx).Select(s => s.Name + "=" + s.Value).OrderBy(s => s).ToArray());
                Assert.Equal(new[] { "IN", "OUT" }, repo.Query<EventType>(ctx).Select(e => e.Code).ToArray());
            }
            Assert.IsType<MvxAppStart<RegisterViewModel>>(Mvx.Resolve<IMvxAppStart>());
        }

        [Fact]
        public void ARegisteredDeviceInitialisesTheSdkWithItsUrlAndStartsOnHome()
        {
            var deviceId = site.RegisterDevice();
            repo.Insert(new Setting { Name = "DeviceId", Value = deviceId });
            repo.Insert(new Setting { Name = "Url", Value = "https://acme.timeclock.example/api/" });

            new App().Initialize();

            Assert.Equal(new[] { "Ann", "Bob" }, Torronex.API.Interface.Instance.GetPeople(deviceId, false).Select(p => p.Name).ToArray());
            Assert.IsType<MvxAppStart<HomeViewModel>>(Mvx.Resolve<IMvxAppStart>());
        }
    }
}
