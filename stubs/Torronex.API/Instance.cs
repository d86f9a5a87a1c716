// Stand-in for the Torronex server SDK (Torronex.API.Interface.Instance) and the server behind it.
// It works as the server does, in-process, on one data folder per site (the host of the URL) under the
// folder named by the environment variable TORRONEX_SERVER_DATA (by default ./torronex-server):
//   accounts.json  [{"Username": "...", "Password": "..."}]         written by whoever runs it
//   people.json    [{"Id": "1", "Name": "...", "PIN": "...", "Photo": "ann.jpg", "Status": "Visible"}]
//   photos/        the people's photos, named by image id
//   devices.txt    the registered devices, one "id site" a line       written here
//   logs/          each stored log as JSON, with its photo            written here
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Torronex.API.Model;
using Torronex.API.Requests;

namespace Torronex.API.Interface
{
    public static class Instance
    {
        private static readonly JsonSerializerOptions json = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };

        private static string url;

        public static void Initialize(string apiKey, string url)
        {
            Instance.url = url;
        }

        private static string Site
        {
            get
            {
                var data = Environment.GetEnvironmentVariable("TORRONEX_SERVER_DATA");
                return Path.Combine(string.IsNullOrEmpty(data) ? "torronex-server" : data, new Uri(url).Host);
            }
        }

        private static T Read<T>(string name)
        {
            return JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(Site, name)), json);
        }

        private static bool IsRegistered(string deviceId)
        {
            var devices = Path.Combine(Site, "devices.txt");
            return File.Exists(devices) && File.ReadLines(devices).Any(l => l.Split(' ')[0] == deviceId);
        }

        /// <summary>Registers the device for a listed account; returns its id and the site's API URL, or null.</summary>
        public static string Register(string username, string password, string mobileNumber, DeviceType deviceType, ref string url, string siteName)
        {
            var accounts = Path.Combine(Site, "accounts.json");
            if (!File.Exists(accounts) || !Read<List<Dictionary<string, string>>>("accounts.json")
                .Any(a => a["Username"] == username && a["Password"] == password))
                return null;
            var deviceId = Guid.NewGuid().ToString("N");
            File.AppendAllLines(Path.Combine(Site, "devices.txt"), new[] { deviceId + " " + siteName });
            url = Instance.url.TrimEnd('/') + "/";
            return deviceId;
        }

        /// <summary>The site's people; their photos' bytes only when refresh is asked.</summary>
        public static List<Person> GetPeople(string deviceId, bool refresh)
        {
            if (!IsRegistered(deviceId))
                return null;
            var people = Read<List<Person>>("people.json");
            if (refresh)
                foreach (var person in people)
                    person.ImageData = GetImage(deviceId, person.Photo);
            return people;
        }

        public static byte[] GetImage(string deviceId, string imageId)
        {
            var file = Path.Combine(Site, "photos", imageId ?? string.Empty);
            return IsRegistered(deviceId) && File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        /// <summary>Stores the log, with its photo, in the site's logs.</summary>
        public static bool PutLog(string deviceId, LogEvent log)
        {
            if (!IsRegistered(deviceId))
                return false;
            var logs = Directory.CreateDirectory(Path.Combine(Site, "logs")).FullName;
            var name = Path.Combine(logs, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "-" + Guid.NewGuid().ToString("N"));
            if (log.Image != null)
                File.WriteAllBytes(name + ".jpg", log.Image);
            File.WriteAllText(name + ".json", JsonSerializer.Serialize(new { log.EventType, log.EmployeeIdentifier, log.LogDateTime, log.GPS }, json));
            return true;
        }
    }
}
