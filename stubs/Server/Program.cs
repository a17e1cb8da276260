// Stands in for the game's backend server: runs BackendServer on 127.0.0.1 until killed
// (arguments: [port] [seed file]).
using System;
using System.Threading;

static class Program
{
	static void Main(string[] args)
	{
		string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
		// A second argument names the seed file new clubs are made from.
		BackendServer server = args.Length > 1 ? new BackendServer(args[1]) : new BackendServer();
		server.Start(string.IsNullOrEmpty(port) ? 8080 : int.Parse(port));
		Console.WriteLine("Backend stand-in listening on " + server.BaseUrl);
		Thread.Sleep(Timeout.Infinite);
	}
}
