// Stand-in for UnityEngine (Unity 4/5 engine API): MonoBehaviour life cycle, messages by reflection, coroutines and their yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, enabledState, started;

		// Brings the behaviour in line with its object: Awake once it is first active, then OnEnable / OnDisable;
		// deactivating the object stops its coroutines.
		internal void Sync()
		{
			if (go.isAsset || destroyed || Engine.deferDepth > 0) return;
			bool active = go.activeInHierarchy;
			if (active && !awoken) { awoken = true; Message("Awake"); }
			if (destroyed) return;
			bool want = active && enabled && go.activeInHierarchy;
			if (want && !enabledState) { enabledState = true; Message("OnEnable"); }
			else if (!want && enabledState) { enabledState = false; Message("OnDisable"); }
			if (!go.activeInHierarchy) StopAllCoroutines();
		}

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static MethodInfo Find(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!methods.TryGetValue(type, out byName)) methods[type] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (byName.TryGetValue(name, out m)) return m;
			for (var t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return byName[name] = m;
		}

		// Calls the message if the type has it (any access level); an IEnumerator result runs as a coroutine.
		internal bool Message(string name, object arg = null)
		{
			var m = Find(GetType(), name);
			if (m == null) return false;
			try
			{
				var r = m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
				// Any message that returns an IEnumerator becomes a coroutine here, whereas Unity
				// allows that only for some messages such as Start and logs an error for Update.
				if (r is IEnumerator) StartCoroutine((IEnumerator)r);
			}
			catch (Exception e) { Engine.LogException(e); }
			return true;
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this, routine = routine };
			Engine.coroutines.Add(c);
			c.Advance();
			return c;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			var m = Find(GetType(), methodName);
			var c = StartCoroutine((IEnumerator)m.Invoke(this, null));
			if (c != null) c.methodName = methodName;
			return c;
		}

		public void StopCoroutine(IEnumerator routine) { Stop(c => c.routine == routine); }
		public void StopCoroutine(Coroutine routine) { Stop(c => c == routine); }
		public void StopCoroutine(string methodName) { Stop(c => c.methodName == methodName); }
		public void StopAllCoroutines() { Stop(c => true); }

		void Stop(Func<Coroutine, bool> which)
		{
			foreach (var c in Engine.coroutines.Where(c => c.owner == this && which(c)).ToList()) c.Stop();
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	// A running coroutine: a step runs until the next yield; what it yields says when it goes on.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal object wait;
		internal float resumeAt;
		internal int frame;
		internal Coroutine child, parent;

		internal void Advance()
		{
			while (!done)
			{
				bool more;
				try { more = routine.MoveNext(); }
				catch (Exception e) { Engine.LogException(e); more = false; }
				if (done) return;
				if (!more) { Finish(); return; }
				wait = routine.Current;
				frame = Engine.FrameCount;
				if (wait is IEnumerator)
				{
					var n = new Coroutine { owner = owner, routine = (IEnumerator)wait };
					Engine.coroutines.Add(n);
					child = n;
					n.Advance();
					wait = n;
				}
				var co = wait as Coroutine;
				if (co != null) { if (co.done) continue; co.parent = this; return; }
				if (wait is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)wait).seconds;
				return;
			}
		}

		void Finish()
		{
			done = true;
			Engine.coroutines.Remove(this);
			if (parent != null && !parent.done && parent.wait == this) parent.Advance();
		}

		internal void Stop()
		{
			done = true;
			Engine.coroutines.Remove(this);
			if (child != null && !child.done) child.Stop();
		}

		// Resumed after Update; WaitForEndOfFrame ones at the end of the frame.
		internal bool Ready(bool endOfFrame)
		{
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || wait is Coroutine) return false;
			if (wait is WaitForSeconds) return Time.time >= resumeAt && frame < Engine.FrameCount;
			if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
			if (wait is WWW) return ((WWW)wait).isDone;
			return frame < Engine.FrameCount;
		}
	}
}
