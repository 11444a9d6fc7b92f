// Stands in for the family server (not the real one): the command line that hosts Server until the process is killed.
using System;
using System.Threading;

namespace FamilyServer
{
	static class Program
	{
		static int Main(string[] args)
		{
			int port = -1;
			string data = null;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--port") int.TryParse(args[i + 1], out port);
				else if (args[i] == "--data") data = args[i + 1];
				else { port = -1; break; }
			}
			if (port <= 0 || port > 65535 || string.IsNullOrEmpty(data) || args.Length % 2 != 0)
			{
				Console.Error.WriteLine("usage: mono FamilyServer.exe --port <port> --data <folder>");
				return 2;
			}
			var server = new Server(data);
			server.Start(port);
			Console.WriteLine("FamilyServer listening on " + server.Url + " data " + server.DataFolder);
			Console.Out.Flush();
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
