// The host example's start: `dotnet run --project host -- [SceneName] [--tap NAME]... [--data DIR]`
using System;
using System.Collections.Generic;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string scene = null;
			string data = null;
			var taps = new List<string>();
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--tap")
					taps.Add(args[++i]);
				else if (args[i] == "--data")
					data = args[++i];
				else
					scene = args[i];
			}

			using (var player = new Player(data))
			{
				player.Boot();
				player.Settle();
				if (scene != null)
				{
					SceneManager.ChangeScene(scene);
					player.Settle();
				}
				Console.WriteLine("---- scenes: " + player.Scenes() + " ----");
				Console.Write(player.Screen());
				foreach (var tap in taps)
				{
					player.Tap(tap);
					player.Settle();
					Console.WriteLine("---- after tap " + tap + ", scenes: " + player.Scenes() + " ----");
					Console.Write(player.Screen());
				}
			}
			return 0;
		}
	}
}
