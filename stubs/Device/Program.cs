/*
 * The device console of the Android stand-in: it boots the app as Android does (the Application
 * class, then the MainLauncher activity), then reads one command a line from standard input and
 * prints the screen once the main thread is idle.
 *   dotnet stubs/Device/bin/Debug/net10.0/Device.dll [--data DIR] [--lang LANG] [--no-camera] [--basic-camera]
 * --data is the app's private folder (default: ./device-data); --lang the device language
 * (default: the process culture, "fr" when it has none); --no-camera a device without camera;
 * --basic-camera a back camera with neither flash nor continuous focus.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Android.Host;

var data = Path.GetFullPath("device-data");
var lang = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
if (lang == "iv")
    lang = "fr";
for (var i = 0; i < args.Length; i++)
{
    switch (args[i])
    {
        case "--data": data = Path.GetFullPath(args[++i]); break;
        case "--lang": lang = args[++i]; break;
        case "--no-camera": Device.CameraCount = 0; break;
        case "--basic-camera": Device.BasicCamera = true; break;
        default:
            Console.Error.WriteLine("usage: Device [--data DIR] [--lang LANG] [--no-camera] [--basic-camera]");
            return 2;
    }
}

// The app's private files: what Android calls Personal, and .NET here the documents folder.
Directory.CreateDirectory(data);
Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", data);
Java.Util.Locale.Default = Java.Util.Locale.ForLanguageTag(lang);

Device.Boot(Assembly.Load("BELRAVIO.Droid"));
Device.WaitIdle();
Console.WriteLine(Device.Screen());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
    Console.WriteLine(Device.Execute(line));
return 0;
