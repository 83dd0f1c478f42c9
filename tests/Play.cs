using System;
using System.IO;
using BaRunner.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BaRunner.Tests
{
	/// <summary>The game booted in-process on a data folder (a fresh one unless given), driven by typed commands.</summary>
	public sealed class Play : IDisposable
	{
		static readonly TextWriter console = Console.Out;
		public readonly string Data;
		public readonly GameHost Host;
		readonly StringWriter log = new StringWriter();

		public Play(string data = null)
		{
			Data = data ?? Path.Combine(Path.GetTempPath(), "barunner-" + Guid.NewGuid().ToString("N"));
			Console.SetOut(log);
			Host = new GameHost(Data);
		}

		/// <summary>Runs the commands and gives what the game printed meanwhile.</summary>
		public string Do(params string[] commands)
		{
			int start = log.GetStringBuilder().Length;
			foreach (var command in commands)
			{
				Host.Command(command);
			}
			return log.ToString().Substring(start);
		}

		public string Log
		{
			get { return log.ToString(); }
		}

		public void Dispose()
		{
			Console.SetOut(console);
		}
	}
}
