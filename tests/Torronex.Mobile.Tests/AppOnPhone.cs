using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android;
using BradaLix.API.Interfaces;
using Cirrious.CrossCore;
using Torronex.Mobile.Core.Sync;
using Torronex.Mobile.Droid;

namespace Torronex.Mobile.Tests
{
    /// <summary>The app started on the stand-in phone through its SplashScreen and Setup, with a site on the server stand-in.</summary>
    public class AppOnPhone : System.IDisposable
    {
        public readonly Site Site = new Site();
        private readonly bool camera;
        private readonly bool fingerprint;

        public AppOnPhone(bool camera = true, bool fingerprint = false)
        {
            this.camera = camera;
            this.fingerprint = fingerprint;
            Start();
        }

        public Phone Phone { get; private set; }

        public IRepository Data
        {
            get { return Mvx.Resolve<IRepository>(); }
        }

        public void Start()
        {
            Phone = new Phone(Path.Combine(Site.Folder, "phone"), camera, fingerprint);
            Phone.Launch(typeof(Setup).Assembly);
        }

        public string Restart()
        {
            Dispose();
            Start();
            return Phone.Screen();
        }

        public string Do(params string[] actions)
        {
            var screen = Phone.Screen();
            foreach (var action in actions)
                screen = Phone.Do(action);
            return screen;
        }

        /// <summary>Lets the phone run, a tenth of a second at a time, until the condition holds.</summary>
        public void WaitUntil(System.Func<bool> condition, string what)
        {
            // Allows at most 100 waits of 0.1 s, so about ten seconds. The condition is tested
            // once more after the loop, so a hit on the last wait still passes.
            for (var i = 0; i < 100 && !condition(); i++)
                Phone.Do("wait 0.1");
            if (!condition())
                throw new Xunit.Sdk.XunitException("never " + what + ":\n" + Phone.Screen());
        }

        public string WaitFor(string text)
        {
            WaitUntil(() => Phone.Screen().Contains(text), "showed " + text);
            return Phone.Screen();
        }

        /// <summary>Registers with the site's account, then goes on from the Success screen to Home.</summary>
        public string Register()
        {
            Do("type Username boss", "type Password secret", "type SiteName Main", "type Company acme", "tap Register");
            WaitFor("== SuccessView");
            return Do("tap OK");
        }

        public List<T> All<T>() where T : new()
        {
            using (var context = Data.CreateContext())
            {
                return Data.Query<T>(context).ToList();
            }
        }

        public void Dispose()
        {
            ISynchroniser synchroniser;
            if (Mvx.TryResolve(out synchroniser))
                synchroniser.Stop();
            Data.Close();
        }
    }
}
