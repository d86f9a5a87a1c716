// Stand-in for the phone's screen and its user: starts the app's launcher activity on the stand-in phone,
// then reads the user's actions from standard input, one a line, and prints the screen after each.
// Options: --files DIR (the app's files, default phone-files), --server DIR (the server stand-in's data),
// --no-camera, --fingerprint.
using System;
using System.Linq;
using Android;

var files = "phone-files";
var camera = !args.Contains("--no-camera");
var fingerprint = args.Contains("--fingerprint");
for (var i = 0; i < args.Length - 1; i++)
{
    if (args[i] == "--files")
        files = args[i + 1];
    if (args[i] == "--server")
        Environment.SetEnvironmentVariable("TORRONEX_SERVER_DATA", args[i + 1]);
}

var phone = new Phone(files, camera, fingerprint);
phone.Output += text => Console.WriteLine("* " + text);
phone.Launch(typeof(Torronex.Mobile.Droid.Setup).Assembly);
Console.WriteLine(phone.Screen());

string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    try
    {
        Console.WriteLine(phone.Do(line));
    }
    catch (Exception e)
    {
        Console.WriteLine("! " + e.Message);
    }
}
