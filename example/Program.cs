// The example program: `dotnet run --project example -- [--save DIR] [SCRIPT]`. The save folder is
// DIR, else $GAME_SAVE_DIR, else a fresh temporary folder; commands come from SCRIPT or standard input.
// The run ends through the application's close (Host's quit), as the engine closes it.
using System;
using System.IO;

namespace example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string save = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
			string script = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--save" && i + 1 < args.Length) save = args[++i];
				else script = args[i];
			}
			if (string.IsNullOrEmpty(save)) save = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
			TextReader input = script == null ? Console.In : new StreamReader(script);
			try
			{
				Host host = new Host(save, Console.Out);
				host.Start();
				string line;
				while (!host.Ended && (line = input.ReadLine()) != null)
				{
					if (!host.Run(line)) return 2;
				}
				host.Run("quit");
				return 0;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				return 1;
			}
		}
	}
}
