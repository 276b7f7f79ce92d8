// Stand-in for the game's servers: the console program that runs them until it is killed.
using System;
using System.Threading;

namespace Server
{
	public static class Program
	{
		/// <summary>
		/// Arguments: login port, game port, HTTP port (defaults 5999, 6000, 8080; 0 takes a free
		/// port). The game reaches the platform with HTTP_PROXY=http://127.0.0.1:(HTTP port).
		/// </summary>
		public static void Main(string[] pArgs)
		{
			GameServers aServers = new GameServers();
			aServers.Start(Port(pArgs, 0, 5999), Port(pArgs, 1, 6000), Port(pArgs, 2, 8080));
			Console.WriteLine("login server    " + GameServers.HOST + ":" + aServers.LoginPort);
			Console.WriteLine("game server     " + GameServers.HOST + ":" + aServers.GamePort);
			Console.WriteLine("platform (HTTP) " + GameServers.HOST + ":" + aServers.HttpPort);
			Thread.Sleep(Timeout.Infinite);
		}

		private static int Port(string[] pArgs, int pIndex, int pDefault)
		{
			return pArgs.Length > pIndex ? int.Parse(pArgs[pIndex]) : pDefault;
		}
	}
}
