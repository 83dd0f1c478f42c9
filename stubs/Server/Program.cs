// `dotnet run --project stubs/Server [PORT]`: the stand-in for the game's servers, on 127.0.0.1 (README, "Game server").
using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace BaRunner.Server
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
			string offers = Environment.GetEnvironmentVariable("BARUNNER_SERVER_OFFERS");
			string library = Environment.GetEnvironmentVariable("BARUNNER_SERVER_LIBRARY") ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
			string certificates = Environment.GetEnvironmentVariable("BARUNNER_SERVER_CERTS") ?? Path.Combine(Path.GetTempPath(), "barunner-server-certs");
			int version = int.Parse(Environment.GetEnvironmentVariable("BARUNNER_SERVER_LIBVERSION") ?? "1");
			using (var server = new GameServer(port, library, version, offers == null ? null : JObject.Parse(File.ReadAllText(offers))))
			{
				GameServer.WriteAuthority(certificates);
				Console.WriteLine("Stand-in game server at " + server.Address + ", library version " + version + ". Start the game with:");
				Console.WriteLine("  http_proxy=" + server.Address + " https_proxy=" + server.Address + " SSL_CERT_DIR=" + certificates);
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
