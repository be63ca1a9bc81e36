// The stand-in booking service: runs the service alone.
namespace BelnoVel.Server;

/// <summary>Runs the service alone until Enter, end of input or Ctrl+C.</summary>
public static class Program
{
    public static void Main(string[] args)
    {
        ManualResetEventSlim done = new(false);
        Console.CancelKeyPress += (sender, e) =>
        {
            e.Cancel = true;
            done.Set();
        };
        BookingServer.Start();
        Console.WriteLine("Stand-in booking service listening on " + BookingServer.BaseUrl() + " (Enter or Ctrl+C stops it).");
        new Thread(() =>
        {
            Console.In.ReadLine();
            done.Set();
        }) { IsBackground = true }.Start();
        done.Wait();
        BookingServer.Stop();
        Console.WriteLine("Stand-in booking service stopped.");
    }
}
