// Stand-in for the Android host's part: makes the device on the folder given (default "device"),
// starts the app's MainLauncher activity and feeds it standard input until quit, end of input, or
// the app ends. The screen is printed after each command.
using System;
using AndroidStub;

var device = new Device(args.Length > 0 ? args[0] : "device", typeof(MisaRen.MainApp).Assembly);
Console.Write(device.Start());
string line;
while (!device.Ended && (line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    if (line.Trim().Length == 0)
        continue;
    try
    {
        Console.Write(device.Execute(line));
    }
    catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidOperationException)
    {
        Console.WriteLine("Fehler: " + e.Message);
    }
}
