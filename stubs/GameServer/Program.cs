// The stand-in of the game's API server: `dotnet run -- PORT [ASSET_ROOT [USERS_FILE]]` serves until killed.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 0;
			string assetRoot = args.Length > 1 ? args[1] : null;
			Server server = Server.Start(port, assetRoot);
			if (args.Length > 2) server.Keep(args[2]);
			Console.WriteLine("GameServer listening on " + server.Url + "/");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
