// Stand-in for Unity's UI packages: UnityEngine.Events, UnityEngine.UI (Button, Image), UnityEngine.EventSystems,
// TMPro's text, and UnityEngine.Assertions. Nothing is drawn; a touch on a shown button clicks it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		private readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke() { listeners.ForEach(l => l()); }
	}
}

namespace UnityEngine.UI
{
	public class Button : Behaviour
	{
		public class ButtonClickedEvent : Events.UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
	}

	public class Image : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}
}

namespace UnityEngine.EventSystems
{
	/// <summary>Clicks the shown button that this frame's touch began on.</summary>
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; private set; }

		private void Awake()
		{
			current = this;
		}

		private void Update()
		{
			if (Engine.touchedButton != null && Engine.touchedButton.gameObject.activeInHierarchy)
			{
				Engine.touchedButton.onClick.Invoke();
			}
		}

		public bool IsPointerOverGameObject(int pointerId)
		{
			return Engine.touchedButton != null;
		}
	}
}

namespace UnityEngine.Assertions
{
	/// <summary>As in a player build: a failed assertion logs an error and does not stop the call.</summary>
	public static class Assert
	{
		public static void IsTrue(bool condition)
		{
			if (!condition)
			{
				Debug.LogError("Assertion failed");
			}
		}
	}
}

namespace TMPro
{
	public class TextMeshProUGUI : UnityEngine.Behaviour
	{
		public string text { get; set; }
	}
}
