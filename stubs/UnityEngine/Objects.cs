// Stand-in for UnityEngine's object model: Object, GameObject, Component, Transform, MonoBehaviour, assets
// (ScriptableObject, TextAsset, Sprite, Material, AudioClip) and the components the game uses (Camera,
// renderers, Animator, AudioSource). The engine's own behaviour behind them lives in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		/// <summary>Set when a Destroy takes effect; a destroyed object compares equal to null, as in Unity.</summary>
		internal bool destroyed;
		internal bool keepOnLoad;

		public string name { get; set; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal Object CloneFields() { return (Object)MemberwiseClone(); }

		public static T Instantiate<T>(T original) where T : Object { return Engine.Instantiate(original); }
		public static void Destroy(Object obj) { Engine.Destroy(obj); }
		public static void DontDestroyOnLoad(Object target) { Engine.KeepOnLoad(target); }

		/// <summary>The loaded objects' components of type T, on active objects only.</summary>
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.Find<T>().ToArray(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		private readonly Transform _transform;

		public string tag = "Untagged";

		public GameObject(string name = "New Game Object") : this(name, true) { }

		internal GameObject(string name, bool register)
		{
			this.name = name;
			_transform = new Transform { gameObject = this, name = name };
			components.Add(_transform);
			if (register)
			{
				Engine.Register(this);
			}
		}

		public Transform transform { get { return _transform; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value)
			{
				return;
			}
			active = value;
			if (value)
			{
				Engine.Activated(this);
			}
		}

		public T GetComponent<T>()
		{
			foreach (Component component in components)
			{
				if (component is T found && !component.destroyed)
				{
					return found;
				}
			}
			return default(T);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this, name = name };
			components.Add(component);
			Engine.ComponentAdded(component);
			return component;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	/// <summary>Positions are local to the parent (translation only); position is the world position.</summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 localPosition;

		public Transform parent { get { return parentTransform; } }
		public Quaternion rotation { get; set; }

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public void SetParent(Transform newParent)
		{
			Vector3 world = position;
			if (parentTransform != null)
			{
				parentTransform.children.Remove(this);
			}
			parentTransform = newParent;
			if (newParent != null)
			{
				newParent.children.Add(this);
			}
			position = world;
		}

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T { name = typeof(T).Name }; }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	/// <summary>Placeholder art: a name and a size in world units.</summary>
	public class Sprite : Object
	{
		public Sprite(string name, float width, float height)
		{
			this.name = name;
			bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0));
		}

		public Bounds bounds { get; private set; }
	}

	public class Material : Object
	{
		public Material(string name) { this.name = name; }
	}

	public class AudioClip : Object
	{
	}

	public class Renderer : Component
	{
		public Material material { get; set; }
		public int sortingOrder { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public Bounds bounds { get { return sprite == null ? new Bounds() : sprite.bounds; } }
	}

	/// <summary>Plays no animation; the game only names the state to play.</summary>
	public class Animator : Behaviour
	{
		public void Play(string stateName) { }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public Color backgroundColor { get; set; }
		public float aspect { get { return Screen.width / (float)Screen.height; } }

		/// <summary>The active camera on the object tagged "MainCamera".</summary>
		public static Camera main
		{
			get { return Engine.Find<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera"); }
		}
	}

	/// <summary>The speaker: prints a line for what it plays.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }

		public void Play()
		{
			if (!mute && clip != null)
			{
				Console.WriteLine("music: " + clip.name);
			}
		}

		public void Pause() { Console.WriteLine("music: paused"); }
		public void UnPause() { Console.WriteLine("music: resumed"); }

		public void PlayOneShot(AudioClip oneShot, float volumeScale)
		{
			if (!mute && oneShot != null && volume * volumeScale > 0)
			{
				Console.WriteLine("sound: " + oneShot.name);
			}
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
		public int order { get; set; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}

	public enum RuntimeInitializeLoadType
	{
		AfterSceneLoad,
		BeforeSceneLoad
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class RuntimeInitializeOnLoadMethodAttribute : Attribute
	{
		public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
		public RuntimeInitializeLoadType loadType { get; private set; }
	}
}
