/*
 * Drives the game without a player. The constructor resolves the data folder, points the engine at
 * it and at the StreamingAssets beside the executable, builds the library bundle if needed,
 * registers the scenes and loads LoadScene. Command splits each typed line into a verb and one
 * argument and turns it into engine input: frames run, a button or toggle used, a key pressed, or
 * touches fed frame by frame. Screen prints the loaded scene, the presented windows and panel, and
 * a tree of the active canvas objects, whose names and paths Find matches.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace BaRunner.Host
{
	/// <summary>
	/// The start: does what Unity's player did. Sets the paths, registers the scenes and prefabs, loads LoadScene and runs
	/// frames; the typed commands of the README drive it.
	/// </summary>
	public class GameHost
	{
		public readonly string DataPath;

		public GameHost(string dataPath)
		{
			DataPath = System.IO.Path.GetFullPath(dataPath);
			Directory.CreateDirectory(DataPath);
			var streaming = System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
			Engine.Reset();
			Engine.SetPaths(DataPath, streaming);
			// Bundle.Make rebuilds Library_and.unity3d only when it is missing or older than
			// library.json in the streaming folder.
			Bundle.Make(streaming);
			Scenes.Register();
			Engine.LoadScene("LoadScene");
		}

		/// <summary>Runs one typed command; false once the game has quit.</summary>
		public bool Command(string line)
		{
			// At most two parts: the verb, then the rest with its inner spaces kept, trimmed
			// below; a blank line gives no words.
			var words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				// A blank line runs no frame and only reports whether the game still runs.
				return !Engine.QuitRequested;
			}
			var arg = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "wait":
					float seconds;
					// Invariant culture, so "wait 0.5" parses the same under any system locale.
					if (!float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
					{
						Say("wait: give the game seconds, e.g. wait 2");
						break;
					}
					Engine.Run(seconds);
					break;
				case "click":
					// Only active, interactable buttons qualify; onClick is invoked directly, then
					// one frame runs so its effects show.
					var button = Find<Button>(arg, b => b.interactable);
					if (button == null)
					{
						Say("click: no active, interactable button named " + arg);
						break;
					}
					button.onClick.Invoke();
					Engine.Step();
					break;
				case "toggle":
					var toggle = Find<Toggle>(arg, t => t.interactable);
					if (toggle == null)
					{
						Say("toggle: no active toggle named " + arg);
						break;
					}
					toggle.isOn = !toggle.isOn;
					Engine.Step();
					break;
				case "key":
					KeyCode key;
					// Case-insensitive, so "key escape" matches KeyCode.Escape.
					if (!Enum.TryParse(arg, true, out key))
					{
						Say("key: no key named " + arg);
						break;
					}
					Engine.PressKey(key);
					Engine.Step();
					break;
				case "swipe":
				case "tap":
					// A swipe takes its direction from the argument; a tap ignores any argument.
					Gesture(words[0] == "tap" ? "tap" : arg);
					break;
				case "screen":
					Say(Screen());
					break;
				case "quit":
					Application.Quit();
					break;
				default:
					Say("unknown command: " + words[0] + " (wait S, click NAME, toggle NAME, key KEY, swipe left|right|up, tap, screen, quit)");
					break;
			}
			return !Engine.QuitRequested;
		}

		static void Say(string text)
		{
			Console.Out.WriteLine(text);
		}

		void Gesture(string direction)
		{
			// Every gesture starts here; a swipe moves 200 units, so "swipe left" ends at (160,
			// 400).
			var start = new Vector2(360, 400);
			Vector2 end;
			switch (direction)
			{
				case "left": end = start + new Vector2(-200, 0); break;
				case "right": end = start + new Vector2(200, 0); break;
				case "up": end = start + new Vector2(0, 200); break;
				case "tap": end = start; break;
				default: Say("swipe: left, right or up"); return;
			}
			// Began, Moved (swipes only) and Ended each get their own frame so that each phase is
			// seen; the final empty step clears the touch.
			Engine.SetTouches(new Touch { fingerId = 0, position = start, phase = TouchPhase.Began });
			Engine.Step();
			if (direction != "tap")
			{
				Engine.SetTouches(new Touch { fingerId = 0, position = end, deltaPosition = end - start, phase = TouchPhase.Moved });
				Engine.Step();
			}
			Engine.SetTouches(new Touch { fingerId = 0, position = end, phase = TouchPhase.Ended });
			Engine.Step();
			Engine.SetTouches();
			Engine.Step();
		}

		/// <summary>The active component of that type whose object is named NAME, or whose path ends in NAME (A/B/NAME).</summary>
		static T Find<T>(string name, Func<T, bool> usable) where T : Component
		{
			// When several components match, the last one found wins; a path suffix such as
			// A/B/NAME singles out one of several objects with the same name.
			return UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.gameObject.activeInHierarchy && usable(c))
				.LastOrDefault(c => c.name == name || Path(c.transform).EndsWith("/" + name));
		}

		static string Path(Transform t)
		{
			// Recursive from the root down, e.g. Canvas/Panel/okBtn.
			return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
		}

		/// <summary>The scene, the open windows and panel, and every active object under the canvases with its Text and Buttons.</summary>
		public static string Screen()
		{
			var s = new StringBuilder();
			s.AppendLine("== scene " + Application.loadedLevelName);
			if (WindowsDelegate.instance != null)
			{
				// presentedWindows is read by field name through Wiring.Get; null entries print as
				// "-".
				s.AppendLine("windows: " + string.Join(", ", ((System.Collections.IEnumerable)Wiring.Get(WindowsDelegate.instance, "presentedWindows")).Cast<object>().Select(w => w == null ? "-" : w.GetType().Name)));
			}
			if (PanelsDelegate.instance != null && PanelsDelegate.instance.GetPresentedPanel() != null)
			{
				s.AppendLine("panel: " + PanelsDelegate.instance.GetPresentedPanel().GetType().Name);
			}
			// Only root canvases are listed, so a nested canvas prints once, inside its parent's
			// tree.
			foreach (var canvas in UnityEngine.Object.FindObjectsOfType<Canvas>().Where(c => c.gameObject.activeInHierarchy && c.transform.parent == null))
			{
				Describe(canvas.transform, 0, s);
			}
			return s.ToString().TrimEnd();
		}

		static void Describe(Transform t, int depth, StringBuilder s)
		{
			// An inactive object is skipped together with all of its children.
			if (!t.gameObject.activeSelf)
			{
				return;
			}
			// Two spaces per depth level, e.g.   okBtn "OK" [button].
			var line = new string(' ', depth * 2) + t.name;
			var text = t.GetComponent<Text>();
			if (text != null && !string.IsNullOrEmpty(text.text))
			{
				line += " \"" + text.text.Replace("\n", " ") + "\"";
			}
			var image = t.GetComponent<Image>();
			if (image != null && image.sprite != null && !string.IsNullOrEmpty(image.sprite.name))
			{
				line += " (" + image.sprite.name + ")"; // e.g. a price's currency icon
			}
			var button = t.GetComponent<Button>();
			if (button != null)
			{
				line += button.interactable ? " [button]" : " [button, off]";
			}
			var toggle = t.GetComponent<Toggle>();
			if (toggle != null)
			{
				line += toggle.isOn ? " [toggle on]" : " [toggle off]";
			}
			// A UIView is shown in preference to a UIScene when an object has both.
			MonoBehaviour view = t.GetComponent<Garmerel.UI.UIView>();
			if (view == null)
			{
				view = t.GetComponent<UIScene>();
			}
			if (view != null)
			{
				line += " <" + view.GetType().Name + ">";
			}
			s.AppendLine(line);
			for (int i = 0; i < t.childCount; i++)
			{
				Describe(t.GetChild(i), depth + 1, s);
			}
		}
	}
}
