// The host example's start: `dotnet run --project host -- [SceneName] [--tap NAME | --drag NAME ONTO | --type NAME TEXT]... [--data DIR] [--debug-build]`
using System;
using System.Collections.Generic;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			// Arguments are read left to right, and each flag takes the values after it. Any other
			// word becomes the scene, with the last one winning. A flag at the end with no value
			// makes args[++i] throw IndexOutOfRangeException.
			string scene = null;
			string data = null;
			var inputs = new List<string[]>();
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--tap")
					inputs.Add(new[] { args[i], args[++i] });
				else if (args[i] == "--drag" || args[i] == "--type")
					inputs.Add(new[] { args[i], args[++i], args[++i] });
				else if (args[i] == "--data")
					data = args[++i];
				else if (args[i] == "--debug-build")
					UnityEngine.Debug.isDebugBuild = true;
				else
					scene = args[i];
			}

			// Waiting for 480 still frames makes each Settle wait longer than the default 90.
			using (var player = new Player(data) { QuietFrames = 480 })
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
				for (int k = 0; k < inputs.Count; k++)
				{
					var input = inputs[k];
					if (input[0] == "--tap")
						player.Tap(input[1]);
					else if (input[0] == "--drag")
						player.Drag(input[1], input[2]);
					else
						player.Type(input[1], input[2]);
					// The next input's target lets a running battle stop settling once that target
					// can take it. A following --type or the last input passes null.
					player.Settle(20000, k + 1 < inputs.Count && inputs[k + 1][0] != "--type" ? inputs[k + 1][1] : null);
					// Substring(2) drops the leading dashes, so "--tap X" prints "tap X".
					Console.WriteLine("---- after " + string.Join(" ", input).Substring(2) + ", scenes: " + player.Scenes() + " ----");
					Console.Write(player.Screen());
				}
			}
			return 0;
		}
	}
}
