/*
 * Builds a server data tree in a temporary folder and sets TORRONEX_SERVER_DATA to its "server"
 * subfolder, under which Data names the folder the files go in. The constructor writes one
 * account, two people and a photo for each, and People and Photo can overwrite these later.
 * RegisterDevice initializes the API interface and registers with that account. Logs lists
 * whatever log files appear under the data folder.
 */
using System;
using System.IO;
using System.Linq;
using SkiaSharp;

namespace Torronex.Mobile.Tests
{
    /// <summary>A site of the server stand-in in a folder of its own: an account (boss/secret) and two people.</summary>
    public class Site
    {
        public readonly string Folder = Directory.CreateTempSubdirectory().FullName;

        public Site()
        {
            Environment.SetEnvironmentVariable("TORRONEX_SERVER_DATA", Path.Combine(Folder, "server"));
            // Creating the photos folder also creates Data itself, which the writes below need
            // because File.WriteAllText does not create folders.
            Directory.CreateDirectory(Path.Combine(Data, "photos"));
            File.WriteAllText(Path.Combine(Data, "accounts.json"), "[{\"Username\": \"boss\", \"Password\": \"secret\"}]");
            People("{\"Id\": \"1\", \"Name\": \"Ann\", \"PIN\": \"1234\", \"Photo\": \"ann.png\", \"Status\": \"Visible\"}",
                "{\"Id\": \"2\", \"Name\": \"Bob\", \"PIN\": \"5678\", \"Photo\": \"bob.png\", \"Status\": \"Visible\"}");
            Photo("ann.png", Picture(SKColors.Red, SKColors.Blue));
            Photo("bob.png", Picture(SKColors.Green, SKColors.Green));
        }

        public string Data
        {
            get { return Path.Combine(Folder, "server", "acme.timeclock.example"); }
        }

        /// <summary>
        /// Replaces people.json with a JSON array made by joining the given object strings with
        /// commas, so no arguments gives "[]".
        /// </summary>
        public void People(params string[] people)
        {
            File.WriteAllText(Path.Combine(Data, "people.json"), "[" + string.Join(",", people) + "]");
        }

        public void Photo(string name, byte[] data)
        {
            File.WriteAllBytes(Path.Combine(Data, "photos", name), data);
        }

        /// <summary>A picture of 16x8 pixels: its left half in one colour, its right half in another.</summary>
        public static byte[] Picture(SKColor left, SKColor right)
        {
            using (var bitmap = new SKBitmap(16, 8))
            using (var canvas = new SKCanvas(bitmap))
            {
                // Clearing with the right colour fills the whole 16x8 bitmap, and the 8x8
                // rectangle from x 0 to 8 then repaints the left half, so Bob's green and green
                // gives one plain colour.
                canvas.Clear(right);
                canvas.DrawRect(0, 0, 8, 8, new SKPaint { Color = left });
                return SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100).ToArray();
            }
        }

        public string RegisterDevice()
        {
            // Register takes url by ref, and whatever it holds afterwards is not returned.
            var url = string.Empty;
            Torronex.API.Interface.Instance.Initialize("1234", "https://acme.timeclock.example/api");
            return Torronex.API.Interface.Instance.Register("boss", "secret", "", Torronex.API.Requests.DeviceType.Android, ref url, "Main");
        }

        public string[] Logs(string extension)
        {
            var logs = Path.Combine(Data, "logs");
            // Gives the file paths sorted by name, or an empty array when no logs folder exists
            // yet.
            return Directory.Exists(logs) ? Directory.GetFiles(logs, "*" + extension).OrderBy(f => f).ToArray() : new string[0];
        }
    }
}
