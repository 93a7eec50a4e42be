// Starts the stand-in servers: Servers [port] [rates.csv]; the port defaults to 8765 and the
// rates to the sample beside the program.
namespace Servers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8765;
            var csv = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "rates.csv");
            var servers = new StandInServers(csv);
            servers.Start(port);
            Console.WriteLine("rates: " + servers.BaseUrl + "  parse: " + servers.BaseUrl + "/classes/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
