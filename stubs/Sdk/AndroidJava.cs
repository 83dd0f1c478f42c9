// Stands in for Unity's Android bridge (UnityEngine.AndroidJavaClass, AndroidJavaObject, AndroidJavaRunnable) as
// DeviceInfo, Clipboard, MobileNotification and AndroidUI call it: a device on which no Java code answers. Each call is
// logged; a call giving a Java object gives a stand-in object for it (so chained calls go on), one giving a string gives
// "", any other its default (DeviceInfo.NetworkType 0: not the GPRS (1) InternetHelper refuses; SDKVersion 0). A Runnable
// argument is run, as runOnUiThread does.
using System;
using System.Linq;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable
	{
		readonly string name;

		internal AndroidJavaObject(string name) { this.name = name; }

		public void Call(string methodName, params object[] args) { Invoke<object>(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return Invoke<T>(methodName, args); }
		public void CallStatic(string methodName, params object[] args) { Invoke<object>(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Invoke<T>(methodName, args); }
		public T GetStatic<T>(string fieldName) { return Invoke<T>(fieldName, null); }

		public void Dispose() { }
		public override string ToString() { return name; }

		T Invoke<T>(string member, object[] args)
		{
			Debug.Log("Android: " + name + "." + member + (args == null ? "" : "(" + string.Join(", ", args.Select(a => a is string ? "\"" + a + "\"" : a)) + ")"));
			foreach (var runnable in (args ?? new object[0]).OfType<AndroidJavaRunnable>()) runnable();
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(name + "." + member);
			if (typeof(T) == typeof(string)) return (T)(object)"";
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
