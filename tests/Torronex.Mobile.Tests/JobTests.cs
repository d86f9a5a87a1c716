using System.IO;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using SkiaSharp;
using Torronex.Mobile.Core.Model;
using Torronex.Mobile.Core.ViewModels;
using Xunit;

namespace Torronex.Mobile.Tests
{
    /// <summary>Each job done on the phone, as its user does it.</summary>
    public class JobTests
    {
        private const string Ann = "{\"Id\": \"1\", \"Name\": \"Anne\", \"PIN\": \"4321\", \"Photo\": \"bob.png\", \"Status\": \"Visible\"}";
        /// <summary>
        /// Hidden status: SyncOnHome expects this person gone from the phone after a sync, and
        /// SyncKeeps expects them kept only until their log is uploaded.
        /// </summary>
        private const string BobHidden = "{\"Id\": \"2\", \"Name\": \"Bob\", \"PIN\": \"5678\", \"Photo\": \"bob.png\", \"Status\": \"Hidden\"}";
        private const string Cy = "{\"Id\": \"3\", \"Name\": \"Cy\", \"PIN\": \"9999\", \"Photo\": \"ann.png\", \"Status\": \"Visible\"}";

        /// <summary>
        /// Changes a setting directly in the app's database, not through the Settings screen. The
        /// callers then show a new screen or restart, so the app reads it again.
        /// </summary>
        private static void SetSetting(AppOnPhone app, string name, string value)
        {
            var setting = app.Data.Get<Setting>(s => s.Name == name);
            setting.Value = value;
            app.Data.Update(setting);
        }

        [Fact]
        public void FirstStartSeedsTheSettingsOnceAndShowsRegister()
        {
            using (var app = new AppOnPhone())
            {
                Assert.StartsWith("== RegisterView", app.Phone.Screen());
                // A second start must not seed again; duplicated rows would show as repeated names
                // in the list checked next.
                Assert.StartsWith("== RegisterView", app.Restart());
                // The seeded settings, sorted by name so the check does not depend on the order
                // the repository returns them in.
                Assert.Equal(new[] { "CameraRotation=180", "CatpureGPS=True", "Kiosk=False", "SingleSignIn=True", "Zoom=10" },
                    app.All<Setting>().Select(s => s.Name + "=" + s.Value).OrderBy(s => s));
                Assert.Equal(new[] { "IN", "OUT" }, app.All<EventType>().Select(e => e.Code));
            }
        }

        [Fact]
        public void RegisterSavesTheDeviceAndDownloadsThePeopleWithTheirPhotos()
        {
            using (var app = new AppOnPhone())
            {
                var home = app.Register();

                Assert.StartsWith("== HomeView", home);
                Assert.Contains("\"2\" {Text Employees}", home);
                Assert.Equal("https://acme.timeclock.example/api/", app.Data.Get<Setting>(s => s.Name == "Url").Value);
                Assert.Contains(app.Data.Get<Setting>(s => s.Name == "DeviceId").Value, File.ReadAllText(Path.Combine(app.Site.Data, "devices.txt")));
                // Each PhotoPath is relative to the phone's files folder, and the photo it names
                // must exist there after registering.
                Assert.All(app.All<Person>(), p => Assert.True(File.Exists(Path.Combine(app.Site.Folder, "phone", p.PhotoPath))));

                var deviceId = app.Data.Get<Setting>(s => s.Name == "DeviceId").Value;
                Torronex.API.Interface.Instance.Initialize("1234", "https://elsewhere.example/api/");
                Assert.StartsWith("== HomeView", app.Restart());
                Assert.Equal(2, Torronex.API.Interface.Instance.GetPeople(deviceId, false).Count);
            }
        }

        [Fact]
        public void RegisterWaitsForEveryFieldAndRefusesAnUnknownAccount()
        {
            using (var app = new AppOnPhone())
            {
                // SiteName is still empty, so this tap must not leave the Register button disabled
                // once 0.3 s of posted work has run.
                app.Do("type Username boss", "type Password secret", "type Company acme", "tap Register");
                Assert.DoesNotContain("(disabled)", app.Do("wait 0.3"));
                // "type Company" has only two words, so the field gets an empty string and Status
                // shows empty text.
                var withoutCompany = app.Do("type SiteName Main", "type Company", "tap Register");
                Assert.DoesNotContain("(disabled)", withoutCompany);
                Assert.Contains("\"\" {Text Status}", withoutCompany);

                // Do splits into at most three parts, so words[2] is "ac me" with its space. The
                // registration then fails with an Invalid URI message, and the button must come
                // back enabled.
                app.Do("type SiteName Main", "type Company ac me", "tap Register");
                app.WaitUntil(() => app.Phone.Screen().Contains("\"Invalid URI") && !app.Phone.Screen().Contains("(disabled)"), "let a registration that threw be tried again");

                app.Do("type Company acme", "type Password wrong", "tap Register");
                app.WaitFor("== FailedView");
                Assert.Null(app.Data.Get<Setting>(s => s.Name == "DeviceId"));
            }
        }

        [Fact]
        public void HomeHidesTheMenuInKioskAndGroupSignInWithoutSingleSignIn()
        {
            using (var app = new AppOnPhone())
            {
                var home = app.Register();
                Assert.Contains("{Click ShowSettings}", home);
                Assert.Contains("#inout", home);

                SetSetting(app, "Kiosk", "True");
                SetSetting(app, "SingleSignIn", "False");
                // Shows a new Home through the app's dispatcher so the changed settings are read.
                // The test thread built the phone, so it is the main thread, and the presenter
                // starts the activity at once.
                Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(new MvxViewModelRequest(typeof(HomeViewModel), null));
                home = app.Do("screen");
                Assert.DoesNotContain("ShowSettings", home);
                Assert.DoesNotContain("#inout", home);
            }
        }

        [Fact]
        public void EnterPinByKeypadOrKeysFindsThePersonOrGivesInvalidPinOrSettings()
        {
            using (var app = new AppOnPhone())
            {
                app.Register();
                // Keypad trace: 1, 2, 3 and 5 give 1235, Delete removes the 5, and 4 makes 1234.
                Assert.Contains("\"1234\" {Text Pin}", app.Do("tap EnterPin", "tap 1", "tap 2", "tap 3", "tap 5", "tap Delete", "tap 4"));
                Assert.StartsWith("== GrabPhotoView", app.Do("tap Go"));
                // "key 9" sends Keycode.Num0 plus 9 through OnKeyDown. After 9, 1 and Del the app
                // shows InvalidPinView.
                Assert.StartsWith("== InvalidPinView", app.Do("back", "tap EnterPin", "key 9", "key 1", "key del"));
                // The NFC tag id is given in hex, so this id is seven bytes. This tag opens
                // Settings from Enter PIN, and exactly one SettingsView may then be on the stack.
                Assert.StartsWith("== SettingsView", app.Do("tap OK", "tap EnterPin", "nfc 17290000000000"));
                Assert.Single(app.Phone.Activities.OfType<Droid.Views.SettingsView>());
            }
        }

        [Fact]
        public void EnterPinByNfcTagOrBarcode()
        {
            using (var app = new AppOnPhone())
            {
                app.Register();
                // "nfc 1234" becomes the two bytes 0x12 0x34. The phone hands the tag only to the
                // top activity, and only while that activity holds foreground dispatch.
                Assert.StartsWith("== GrabPhotoView", app.Do("tap EnterPin", "nfc 1234"));
                // Tapping scan sets the phone's Scanner, so the screen title gains "(scanning)".
                // The barcode action then finishes that scan with a QR result carrying 5678.
                Assert.StartsWith("== EnterPinView (scanning)", app.Do("back", "tap EnterPin", "tap scan"));
                Assert.StartsWith("== GrabPhotoView", app.Do("barcode 5678"));

                // A screen left by Back reads no later tag
                app.Do("back", "tap EnterPin", "back", "tap EnterPin", "nfc 1234");
                // Back twice and a new Enter PIN, then one tag, must leave exactly one
                // GrabPhotoView on the stack.
                Assert.Single(app.Phone.Activities.OfType<Droid.Views.GrabPhotoView>());
            }
        }

        [Fact]
        public void AFingerprintMatchGoesOnToThePhotoAndAMismatchFails()
        {
            // With a fingerprint reader the phone has a FingerprintManager, so a matched PIN goes
            // to BiometricView before the photo.
            using (var app = new AppOnPhone(fingerprint: true))
            {
                app.Register();
                var biometric = app.Do("tap EnterPin", "nfc 1234");
                Assert.StartsWith("== BiometricView", biometric);
                // The default site names the person with PIN 1234 Ann. Only the test's Ann row
                // changes that name.
                Assert.Contains("\"Ann\"", biometric);
                Assert.StartsWith("== GrabPhotoView", app.Do("finger ok"));
                // A failed finger on the person with PIN 5678 ends on FailedView instead of the
                // photo.
                Assert.StartsWith("== FailedView", app.Do("back", "tap EnterPin", "nfc 5678", "finger fail"));

                // A check left by Back takes no later finger
                app.Do("back", "tap EnterPin", "nfc 1234", "back", "tap EnterPin", "nfc 1234", "finger ok");
                Assert.Single(app.Phone.Activities.OfType<Droid.Views.GrabPhotoView>());
            }
        }

        [Fact]
        public void ThePhotoIsTurnedAndSavedOrSkippedWithoutACamera()
        {
            using (var app = new AppOnPhone())
            {
                app.Register();
                var picture = Path.Combine(app.Site.Folder, "picture.png");
                File.WriteAllBytes(picture, Site.Picture(SKColors.Red, SKColors.Blue));
                // The picture action loads the file's bytes as the phone's next picture, which
                // tapping take then uses.
                Assert.StartsWith("== InOutView", app.Do("tap EnterPin", "nfc 1234", "picture " + picture, "tap take"));
                app.Do("tap In");
                using (var saved = SKBitmap.Decode(Path.Combine(app.Site.Folder, "phone", app.All<LogEvent>().Single().Photo)))
                {
                    // With the seeded CameraRotation of 180 the saved photo is turned over. The
                    // colours given to Site.Picture as red then blue come out blue at x 2 and red
                    // at x 13.
                    Assert.True(saved.GetPixel(2, 4).Blue > 200 && saved.GetPixel(13, 4).Red > 200);
                }
                // A touch on the photo screen also goes on to InOutView.
                Assert.StartsWith("== InOutView", app.Do("tap OK", "tap EnterPin", "nfc 5678", "touch"));
            }
            using (var app = new AppOnPhone(camera: false))
            {
                app.Register();
                // Without a camera the photo screen is skipped, and the log's Photo is stored as
                // None.
                Assert.StartsWith("== InOutView", app.Do("tap EnterPin", "nfc 1234"));
                app.Do("tap In");
                Assert.Equal("None", app.All<LogEvent>().Single().Photo);
            }
        }

        [Fact]
        public void ClockingInStoresALogAtTheFixAndGoesHome()
        {
            using (var app = new AppOnPhone())
            {
                app.Register();
                // The fix is given before the tag, so the map screen finds it already there. The
                // marker line in the phone's log is awaited, not checked at once.
                app.Do("tap EnterPin", "gps 51.5 -0.25", "nfc 1234", "tap take");
                app.WaitUntil(() => app.Phone.Log.Contains("map marker 51.5,-0.25"), "marked the fix on the map");

                var done = app.Do("tap Out");
                Assert.StartsWith("== LogEventSuccessView", done);
                Assert.Contains("\"Ann\"", done);
                // The screen shows longitude first (-0.25,51.5), while the stored GPS is latitude
                // first (51.5,-0.25), as checked below.
                Assert.Contains("\"-0.25,51.5\"", done);
                var log = app.All<LogEvent>().Single();
                // OnServer is still False: the log has not been uploaded. Home then counts it
                // among PendingLogs.
                Assert.Equal("OUT 1 51.5,-0.25 False", log.EventCode + " " + log.PersonId + " " + log.GPS + " " + log.OnServer);
                Assert.Contains("\"1\" {Text PendingLogs}", app.Do("tap OK"));

                // A map left before its fix waits no more for it
                app.Do("tap EnterPin", "nfc 1234", "tap take", "back", "wait 0.3", "tap EnterPin", "gps 1.5 2.5", "wait 0.3");
                Assert.DoesNotContain("map marker 1.5,2.5", app.Phone.Log);
            }
        }

        [Fact]
        public void GroupClockInLogsEveryPersonAddedAtTheFirstFix()
        {
            using (var app = new AppOnPhone())
            {
                app.Register();
                // In stays disabled until a fix arrives.
                Assert.Contains("{Click In} (disabled)", app.Do("tap GroupSignIn"));
                Assert.DoesNotContain("(disabled)", app.Do("gps 10.5 20.25"));
                app.Do("wait 0.3");
                // Exactly one marker for the fix, even after the extra wait.
                Assert.Single(app.Phone.Log, "map marker 10.5,20.25");

                // The keypad adds 1234 and the first tag adds 5678. Each sounds add and toasts the
                // person. The repeated 5678 and the scanned 9999, which the default site does not
                // hold, each sound pinerror.
                app.Do("tap In", "tap 1", "tap 2", "tap 3", "tap 4", "tap Add", "nfc 5678", "nfc 5678", "tap scan", "barcode 9999");
                Assert.Equal(new[]
                {
                    "sound add", "toast: ImageView #image (picture 16x8); TextView #name \"Ann\"; TextView #pin \"1234\"",
                    "sound add", "toast: ImageView #image (picture 16x8); TextView #name \"Bob\"; TextView #pin \"5678\"",
                    "sound pinerror", "sound pinerror",
                }, app.Phone.Log.Where(l => l.StartsWith("sound") || l.StartsWith("toast")));
                // Switching from scan back to keypad keeps the group of two.
                Assert.Contains("\"2\" {Text Count}", app.Do("tap scan", "tap keypad"));

                Assert.StartsWith("== SuccessView", app.Do("tap Go"));
                // Both logs carry the first fix, 10.5,20.25, in the order the people were added.
                Assert.Equal(new[] { "1 IN 10.5,20.25", "2 IN 10.5,20.25" }, app.All<LogEvent>().Select(l => l.PersonId + " " + l.EventCode + " " + l.GPS));

                // A group left by Back adds no one from the next Enter PIN screen
                var sounds = app.Phone.Log.Count(l => l.StartsWith("sound"));
                // Sounds are counted before and after, so any add or error sound from the later
                // Enter PIN fails the check.
                app.Do("tap OK", "tap GroupSignIn", "gps 1 2", "tap In", "back", "tap EnterPin", "nfc 1234");
                Assert.Equal(sounds, app.Phone.Log.Count(l => l.StartsWith("sound")));
            }
        }

        [Fact]
        public void SettingsUnlockWithTheMasterPinAndAreKeptOrResetEverything()
        {
            using (var app = new AppOnPhone())
            {
                app.Register();
                // A wrong master PIN leaves the settings locked, with no Save on screen.
                Assert.DoesNotContain("Save", app.Do("tap ShowSettings", "type PIN 1111", "tap Authenticate"));
                app.Do("type PIN 1729", "tap Authenticate", "check CatpureGPS off", "type Zoom 15", "check Kiosk on", "check SignSignIn off", "type CameraRotation 90");
                Assert.StartsWith("== SuccessView", app.Do("tap Save"));

                // Kiosk was saved on, so a restart opens on Enter PIN.
                Assert.StartsWith("== EnterPinView", app.Restart());
                // From Enter PIN the settings tag opens Settings, which the master PIN then
                // unlocks. The screen then shows the values saved before the restart.
                var settings = app.Do("nfc 17290000000000", "type PIN 1729", "tap Authenticate");
                Assert.Contains("[ ] \"Capture GPS\"", settings);
                Assert.Contains("[x] \"Kiosk\"", settings);
                Assert.Contains("[ ] \"Single sign-in\"", settings);
                Assert.Contains("\"15\" {Text Zoom}", settings);
                Assert.Contains("\"90\" {Text CameraRotation}", settings);

                // Reset clears the people and the DeviceId setting, so the next start goes back to
                // Register.
                Assert.StartsWith("== SuccessView", app.Do("tap Reset"));
                Assert.Empty(app.All<Person>());
                Assert.Null(app.Data.Get<Setting>(s => s.Name == "DeviceId"));
                Assert.StartsWith("== RegisterView", app.Restart());
            }
        }

        [Fact]
        public void AScannedCompetenceCardOpensInTheBrowserAndACancelledScanGoesHome()
        {
            using (var app = new AppOnPhone())
            {
                app.Register();
                Assert.StartsWith("== ViewCompetenceView (scanning)", app.Do("tap ViewCompetence"));
                // A scanned address is opened by the phone, which logs it, and the app returns
                // Home.
                Assert.StartsWith("== HomeView", app.Do("barcode https://acme.timeclock.example/card/7"));
                Assert.StartsWith("== HomeView", app.Do("tap ViewCompetence", "back"));
                // Cancelling the second scan with Back opens nothing, so the log holds exactly one
                // opened address.
                Assert.Equal(new[] { "opened URL https://acme.timeclock.example/card/7" }, app.Phone.Log.Where(l => l.StartsWith("opened")));
            }
        }

        [Fact]
        public void SyncOnHomeUploadsLogsWithPhotosAndUpdatesPeopleAndPhotos()
        {
            using (var app = new AppOnPhone())
            {
                app.Register();
                app.Site.People(Ann, BobHidden, Cy);
                // The clock-in ends on OK, which returns Home, where the sync runs.
                app.Do("tap EnterPin", "nfc 1234", "tap take", "tap In", "tap OK");

                app.WaitFor("\"0\" {Text PendingLogs}");
                Assert.Contains("\"2\" {Text Employees}", app.WaitFor("\"2\" {Text Employees}"));
                Assert.True(app.All<LogEvent>().Single().OnServer);
                // The uploaded log names the person by PIN 1234, not by id 1.
                Assert.Contains("\"EmployeeIdentifier\":\"1234\"", File.ReadAllText(app.Site.Logs(".json").Single()));
                Assert.Single(app.Site.Logs(".jpg"));

                // A PhotoPath stays empty until the photo is fetched, so this waits for every
                // person's photo.
                app.WaitUntil(() => app.All<Person>().All(p => p.PhotoPath != string.Empty), "fetched the photos");
                // The hidden person is dropped, and the Ann row's new name and PIN replace the old
                // ones.
                Assert.Equal(new[] { "Anne 4321", "Cy 9999" }, app.All<Person>().Select(p => p.Name + " " + p.Pin));
                var anne = app.Data.Get<Person>(1);
                Assert.Equal(File.ReadAllBytes(Path.Combine(app.Site.Data, "photos", "bob.png")), File.ReadAllBytes(Path.Combine(app.Site.Folder, "phone", anne.PhotoPath)));

                // Saved photos are kept, and ten the server has not got hold back no one else's
                var saved = app.All<Person>().Select(p => p.PhotoPath).ToList();
                app.Site.People(Enumerable.Range(10, 10).Select(i => "{\"Id\": \"" + i + "\", \"Name\": \"P\", \"PIN\": \"" + i + "\", \"Photo\": \"none.png\", \"Status\": \"Visible\"}")
                    .Concat(new[] { Ann, Cy, "{\"Id\": \"20\", \"Name\": \"Dee\", \"PIN\": \"2020\", \"Photo\": \"ann.png\", \"Status\": \"Visible\"}" }).ToArray());
                // Going to Enter PIN and back returns Home, which runs another sync.
                app.Do("tap EnterPin", "back");
                app.WaitFor("\"13\" {Text Employees}");
                app.Do("tap EnterPin", "back");
                app.WaitUntil(() => app.Data.Get<Person>(20).PhotoPath != string.Empty, "fetched the photo behind ten missing");
                // Ids 1 and 3 are the only ones under 10 left after the first sync. Their paths
                // must match those saved before.
                Assert.Equal(saved, app.All<Person>().Where(p => p.Id < 10).Select(p => p.PhotoPath));
            }
        }

        [Fact]
        public void SyncKeepsAHiddenPersonUntilTheirLogsAreUploaded()
        {
            using (var app = new AppOnPhone())
            {
                app.Register();
                app.Do("tap EnterPin");
                for (var i = 0; i < 10; i++)
                    app.Data.Insert(new LogEvent { PersonId = 1, EventCode = "IN", Photo = "None" });
                app.Site.People(Ann, BobHidden);
                app.Do("nfc 5678", "tap take", "tap In", "tap OK");

                // After the first sync one log is still pending, and the person hidden on the
                // server is still on the phone.
                app.WaitFor("\"1\" {Text PendingLogs}");
                app.Do("tap EnterPin", "back");
                app.WaitFor("\"0\" {Text PendingLogs}");
                // Only after the second sync has left no log pending does Employees drop to 1, and
                // the last stored log is the one with PIN 5678.
                app.WaitFor("\"1\" {Text Employees}");
                Assert.Contains("\"EmployeeIdentifier\":\"5678\"", File.ReadAllText(app.Site.Logs(".json").Last()));
            }
        }

        [Fact]
        public void AKioskStartsOnEnterPinWithSyncAndComesBackToItWithTheGps()
        {
            using (var app = new AppOnPhone())
            {
                app.Register();
                SetSetting(app, "Kiosk", "True");
                app.Site.People(Ann, BobHidden, Cy);
                Assert.StartsWith("== EnterPinView", app.Restart());
                // Kiosk start syncs on its own: the hidden person goes and id 3 arrives.
                app.WaitUntil(() => app.All<Person>().Count == 2 && app.Data.Get<Person>(3) != null, "synchronised");

                // In kiosk mode OK on InvalidPinView returns to Enter PIN, not Home.
                Assert.StartsWith("== EnterPinView", app.Do("key 9", "key del", "tap OK"));
                // 4321 is the Ann row's PIN, so this works only after the sync.
                app.Do("gps 1.5 2.5", "nfc 4321", "tap take");
                Assert.Contains("\"2.5,1.5\"", app.Do("tap In"));
                Assert.StartsWith("== EnterPinView", app.Do("tap OK"));
                // Back on Enter PIN stays there in kiosk mode.
                Assert.StartsWith("== EnterPinView", app.Do("back"));
            }
        }

        [Fact]
        public void SuccessFailedAndInvalidPinGoHomeOnOkOrBack()
        {
            using (var app = new AppOnPhone())
            {
                app.Do("type Username boss", "type Password wrong", "type SiteName Main", "type Company acme", "tap Register");
                app.WaitFor("== FailedView");
                // A failed registration still goes Home on OK.
                Assert.StartsWith("== HomeView", app.Do("tap OK"));
                Assert.StartsWith("== HomeView", app.Do("tap EnterPin", "key 9", "key del", "back"));
                Assert.StartsWith("== HomeView", app.Do("tap EnterPin", "key 9", "key del", "tap OK"));
                Assert.StartsWith("== HomeView", app.Do("tap ShowSettings", "type PIN 1729", "tap Authenticate", "tap Save", "back"));
                // Back on Home finishes the last activity, and the phone reports that no app is
                // running.
                Assert.Equal("(no app running)", app.Do("back"));
            }
        }
    }
}
