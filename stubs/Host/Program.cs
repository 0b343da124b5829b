// The host's start: `dotnet run --project stubs/Host -- <device folder>`, then one command a line.
var device = new Host.Device(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "mujdruhyhlas-device"));
device.Start();
Console.Write(device.Screen());
Console.WriteLine(Host.Device.Ready);
string? line;
while ((line = Console.ReadLine()) != null)
{
    Console.WriteLine("$ " + line);
    if (!device.Do(line)) break;
    Console.Write(device.Screen());
    Console.WriteLine(Host.Device.Ready);
}
AppThis.Global.GlobalStatic.hook.Dispose();
