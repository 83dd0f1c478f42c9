// Stand-in for UnityEngine.Animator: Play / SetBool / speed are recorded; animation events the host registers by state name are sent with SendMessage.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Animator : Behaviour
	{
		class AnimationEvent { public float time; public string method; public object arg; }

		static readonly Dictionary<string, List<AnimationEvent>> events = new Dictionary<string, List<AnimationEvent>>();
		static readonly List<Animator> playing = new List<Animator>();

		public float speed = 1;
		public string CurrentState { get; private set; }
		public readonly Dictionary<string, bool> Bools = new Dictionary<string, bool>();
		[System.NonSerialized] bool playback;
		[System.NonSerialized] float elapsed;
		[System.NonSerialized] List<AnimationEvent> pending = new List<AnimationEvent>();

		internal static void AddEvent(string state, float time, string method, object arg)
		{
			List<AnimationEvent> list;
			if (!events.TryGetValue(state, out list)) events[state] = list = new List<AnimationEvent>();
			list.Add(new AnimationEvent { time = time, method = method, arg = arg });
		}

		// Entering a state cancels what the previous one still had to send and starts the new state's events.
		public void Play(string stateName) { Play(stateName, -1, 0); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			CurrentState = stateName;
			elapsed = 0;
			List<AnimationEvent> list;
			pending = events.TryGetValue(stateName, out list) ? list.OrderBy(e => e.time).ToList() : new List<AnimationEvent>();
			if (pending.Count > 0 && !playing.Contains(this)) playing.Add(this);
		}

		public void SetBool(string name, bool value) { Bools[name] = value; }
		public void StartPlayback() { playback = true; }
		public void StopPlayback() { playback = false; }

		// Each frame after the coroutines: state time runs by the scaled delta time times speed; an inactive or destroyed
		// object drops its pending events; a disabled animator or one in playback mode holds them.
		internal static void Tick()
		{
			foreach (var a in playing.ToList())
			{
				if (a.destroyed || !a.go.activeInHierarchy) a.pending.Clear();
				if (a.pending.Count == 0) { playing.Remove(a); continue; }
				if (!a.enabled || a.playback) continue;
				a.elapsed += Time.deltaTime * a.speed;
				string state = a.CurrentState;
				while (a.pending.Count > 0 && a.pending[0].time <= a.elapsed && a.CurrentState == state && !a.destroyed)
				{
					var e = a.pending[0];
					a.pending.RemoveAt(0);
					a.gameObject.SendMessage(e.method, e.arg);
				}
			}
		}

		internal static void Reset() { events.Clear(); playing.Clear(); }
	}
}
