// Stands in for the game's web server when run alone: `dotnet run --project stubs/Server -- --port N`
// serves until Ctrl+C.
using System;
using System.Threading;

static class Program
{
	static int Main(string[] args)
	{
		int port = 0;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port))
				i++;
			else
			{
				Console.Error.WriteLine("usage: Server [--port N]");
				return 1;
			}
		}
		GameServer server = GameServer.Start(port);
		Console.WriteLine("web root: " + server.webRoot);
		Console.WriteLine("page: " + server.pageUrl);
		ManualResetEvent stop = new ManualResetEvent(false);
		Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
		stop.WaitOne();
		server.Stop();
		return 0;
	}
}
