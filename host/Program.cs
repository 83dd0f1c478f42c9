using System;

namespace BaRunner.Host
{
	/// <summary>`dotnet run --project host`: typed commands, one a line, from standard input (README).</summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			var host = new GameHost(Environment.GetEnvironmentVariable("BARUNNER_DATA") ?? "data");
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (!host.Command(line))
				{
					break;
				}
			}
		}
	}
}
