// Stand-in for the game engine's built-in components and input (UnityEngine): camera, renderers,
// audio, particles, 2D physics parts, animator and the touch input that the host sets.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Camera : Behaviour {
		public float orthographicSize = 5f;
		public Color backgroundColor = Color.black;

		/// <summary>The camera on the active object tagged MainCamera.</summary>
		public static Camera main {
			get {
				GameObject g = Engine.objects.FirstOrDefault(o => o.tag == "MainCamera" && o.activeInHierarchy);
				return g == null ? null : g.GetComponent<Camera>();
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		float unitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

		/// <summary>Screen origin bottom left; the centre of the screen is the camera's position.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p) {
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * unitsPerPixel, c.y + (p.y - Screen.height / 2f) * unitsPerPixel, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 w) {
			Vector3 c = transform.position;
			return new Vector3(Screen.width / 2f + (w.x - c.x) / unitsPerPixel, Screen.height / 2f + (w.y - c.y) / unitsPerPixel, w.z - c.z);
		}
	}

	public class Renderer : Behaviour { }

	public class SpriteRenderer : Renderer {
		public Color color = Color.white;
	}

	public class TextMesh : Component {
		public string text = "";
	}

	public class CanvasGroup : Component {
		public float alpha = 1f;
	}

	public class AudioSource : Behaviour {
		public bool mute;
		public float volume = 1f;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public static class AudioListener {
		public static float volume = 1f;
	}

	public class ParticleSystem : Component {
		public Color startColor = Color.white;
		public float startLifetime = 1f;
	}

	/// <summary>Keeps its fields; no gravity or motion is simulated.</summary>
	public class Rigidbody2D : Component {
		public bool isKinematic;
		public Vector2 velocity;

		public void AddForce(Vector2 force) { velocity = velocity + force; }
	}

	public class Collider2D : Behaviour {
		internal Rigidbody2D attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody2D body = t.GetComponent<Rigidbody2D>();
					if (body != null) return body;
				}
				return null;
			}
		}
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;
	}

	public class Animator : Behaviour {
		Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value) { bools[name] = value; }
	}

	public enum KeyCode { Escape }

	public struct Touch {
		public int fingerId;
		public Vector2 position;
	}

	/// <summary>Set by the host (stand-in-only calls Touch, Release, Back): one finger and the back key.</summary>
	public static class Input {
		static bool down;
		static Vector2 where;
		internal static bool back;

		public static int touchCount { get { return down ? 1 : 0; } }
		public static Touch GetTouch(int index) { return new Touch { fingerId = 0, position = where }; }
		public static bool GetButton(string name) { return down; }
		public static bool GetKeyDown(KeyCode key) { return back; }

		public static void Touch(float x, float y) {
			down = true;
			where = new Vector2(x, y);
		}

		public static void Release() { down = false; }

		public static void Back() { back = true; }
	}
}
