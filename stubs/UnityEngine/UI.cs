// Stand-in for UnityEngine.UI and UnityEngine.Events (Unity 4.6/5 uGUI): data holders the host reads and presses; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// Instantiate gives a copy its own listener list, as Unity copies an event's persistent calls.
	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] internal List<Delegate> calls = new List<Delegate>();
		/// <summary>
		/// Listeners added by AddListener are carried into the copy here, while in Unity they are
		/// not serialized, so an instantiated copy starts without them.
		/// </summary>
		internal UnityEventBase Clone() { var e = (UnityEventBase)MemberwiseClone(); e.calls = calls.ToList(); return e; }
		public void RemoveAllListeners() { calls.Clear(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }
		public void Invoke() { foreach (UnityAction a in calls.ToList()) a(); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToList()) a(arg0); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
		public int fontSize = 14;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		[SerializeField] float m_FillAmount = 1;
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
		/// <summary>
		/// Does nothing here, whereas Unity resizes the RectTransform to the sprite's pixel size.
		/// </summary>
		public void SetNativeSize() { }
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
		public Animator animator { get { return GetComponent<Animator>(); } }
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	// Setting isOn sends onValueChanged when the value changes.
	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;
		public bool isOn
		{
			get { return m_IsOn; }
			set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
		}
	}

	public class GridLayoutGroup : MonoBehaviour
	{
		public Vector2 cellSize = new Vector2(100, 100), spacing;
	}
}

namespace UnityEngine
{
	public sealed class Canvas : Behaviour { }

	public sealed class CanvasGroup : Component
	{
		public float alpha = 1;
		public bool interactable = true, blocksRaycasts = true;
	}
}
