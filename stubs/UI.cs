// Stand-in for the game engine's UI, events, event system and scene manager (UnityEngine.UI,
// UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.SceneManagement). Written from the game's calls.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent {
		List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
	}

	public class UnityEvent<T0> {
		List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0); }
	}
}

namespace UnityEngine.UI {
	public struct ColorBlock {
		public Color normalColor;
	}

	public class Text : Behaviour {
		public string text = "";
	}

	public class Image : Behaviour {
		public Color color = Color.white;
	}

	public class Button : Behaviour {
		public ColorBlock colors;
		public UnityEvent onClick = new UnityEvent();
	}

	public class Toggle : Behaviour {
		bool on;
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

		/// <summary>Setting a new value calls the listeners.</summary>
		public bool isOn {
			get { return on; }
			set {
				if (on == value) return;
				on = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}

namespace UnityEngine.EventSystems {
	/// <summary>No UI hit test: a touch is never over a UI object.</summary>
	public class EventSystem {
		public static EventSystem current { get; } = new EventSystem();

		public bool IsPointerOverGameObject(int pointerId) { return false; }
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name;
	}

	public static class SceneManager {
		/// <summary>Takes effect at the end of the frame.</summary>
		public static void LoadSceneAsync(string sceneName) { Engine.loadScene(sceneName); }

		public static Scene GetActiveScene() { return new Scene { name = Engine.sceneName }; }
	}
}
