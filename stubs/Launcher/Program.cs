// Stands in for the phone's launcher and touch screen: starts the app on the device runtime, prints the screen as
// text and reads commands, one a line, from standard input (see the README). An optional argument names another app
// assembly to start.
using System;
using System.IO;
using System.Reflection;
using Android.Runtime;

var app = args.Length > 0 ? Assembly.LoadFrom(Path.GetFullPath(args[0])) : Assembly.Load("EDGE4App.Droid");
Device.Start(app);
Show();
string line;
while ((line = Console.ReadLine()) != null)
{
    var p = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    if (p.Length == 0 || p[0].StartsWith("#"))
    {
        continue;
    }
    Console.WriteLine("> " + line.Trim());
    try
    {
        switch (p[0])
        {
            case "quit":
                return;
            case "show":
                break;
            case "tap":
                Device.Tap(Id(p[1]), Nth(p[1]));
                break;
            case "longtap":
                Device.LongTap(Id(p[1]), Nth(p[1]));
                break;
            case "type":
                Device.Type(Id(p[1]), p.Length > 2 ? p[2] : "", Nth(p[1]));
                break;
            case "select":
                Device.Select(Id(p[1]), p[2], Nth(p[1]));
                break;
            case "item":
                Device.Item(Id(p[1]), int.Parse(p[2]), Nth(p[1]));
                break;
            case "drag":
                Device.Drag(Id(p[1]), Id(p[2]), Nth(p[1]), Nth(p[2]));
                break;
            case "back":
                Device.Back();
                break;
            case "offline":
                Device.Offline = p[1] == "on";
                break;
            case "start":
                Device.StartActivity(p[1]);
                break;
            default:
                Console.WriteLine("?? commands: tap|longtap <id>, type <id> <text>, select <id> <row|text>, item <id> <row>, drag <id> <id>, back, offline on|off, start <Activity>, show, quit");
                continue;
        }
    }
    catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException || e is InvalidCastException)
    {
        Console.WriteLine("?? " + e.Message);
        continue;
    }
    Show();
}

// "<id>#n" names the n-th view with that id.
static string Id(string s) => s.Split('#')[0];

static int Nth(string s) => s.Contains('#') ? int.Parse(s.Split('#')[1]) : 1;

static void Show()
{
    if (!Device.Drain())
    {
        Console.WriteLine("(still busy)");
    }
    Console.Write(Device.Screen());
}
