using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
			FreshProcess();
			Host = new GameHost(Data);
		}

		static Dictionary<FieldInfo, object> statics;

		/// <summary>The game's and the SDK stand-ins' static state as a new process has it (the engine's own is reset by the host).</summary>
		static void FreshProcess()
		{
			const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			if (statics == null)
			{
				var sdks = new[] { typeof(FB), typeof(VKSDK), typeof(GoogleIAB), typeof(GoogleIABManager), typeof(UnityEngine.Social),
					typeof(UnityEngine.Advertisements.Advertisement), typeof(ObjectPool) };
				statics = typeof(UserData).Assembly.GetTypes().Concat(sdks).Where(t => !t.ContainsGenericParameters)
					.SelectMany(t => t.GetFields(BindingFlags.Static | all)).Where(f => !f.IsLiteral && !f.IsInitOnly)
					.ToDictionary(f => f, f => f.GetValue(null));
			}
			foreach (var field in statics)
			{
				field.Key.SetValue(null, field.Value);
			}
			// The bundles DLCManager loaded stay in its table, which is filled in place: a new process starts with an empty one.
			((System.Collections.IDictionary)typeof(Garmerel.Utils.DLCManager).GetField("assetBundleRefs", BindingFlags.Static | all).GetValue(null)).Clear();
			var user = Activator.CreateInstance(typeof(UserData), true);
			foreach (var field in typeof(UserData).GetFields(BindingFlags.Instance | all))
			{
				field.SetValue(UserData.instance, field.GetValue(user));
			}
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
