// Stand-in for the game's matching server: command line entry.
// dotnet run --project stubs/MatchingServer -- --urls http://127.0.0.1:5080 [--min-version N] [--wait-limit SECONDS]
using System;
using System.Globalization;

namespace MatchingServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string url = "http://127.0.0.1:5080";
			int minVersion = 1;
			double waitLimit = 30;
			for (int i = 0; i < args.Length; i++)
			{
				string name = args[i], value = null;
				int eq = name.IndexOf('=');
				if (eq > 0) { value = name.Substring(eq + 1); name = name.Substring(0, eq); }
				else if (i + 1 < args.Length) value = args[++i];
				if (value == null) { Console.Error.WriteLine("missing value for " + name); return 2; }
				switch (name)
				{
					case "--urls": url = value; break;
					case "--min-version": minVersion = int.Parse(value, CultureInfo.InvariantCulture); break;
					case "--wait-limit": waitLimit = double.Parse(value, CultureInfo.InvariantCulture); break;
					default: Console.Error.WriteLine("unknown option " + name); return 2;
				}
			}
			using (MatchingServerApp server = MatchingServerApp.Start(url, minVersion, waitLimit))
			{
				Console.WriteLine("Matching server stand-in on " + server.WebSocketUrl + " (min version " + minVersion + ", wait limit " + waitLimit + " s)");
				server.WaitForShutdown();
			}
			return 0;
		}
	}
}
