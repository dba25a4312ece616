// Stand-in for the Unity engine (UnityEngine): only the members this project calls.
// Unity is the host of these scripts and is not rebuilt; a host program drives these objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name = "";

		public static void Destroy(Object obj)
		{
			// Unity destroys the object at the end of the frame. This stub only detaches the
			// GameObject, the whole one even when a component is passed, and it stays usable.
			GameObject gameObject = obj as GameObject ?? (obj as Component)?.gameObject;
			gameObject?.transform.SetParent(null, false);
		}
	}

	public class GameObject : Object
	{
		private readonly List<Component> components = new List<Component>();

		public bool activeSelf { get; private set; } = true;
		public Transform transform { get; }

		public GameObject(string name = "")
		{
			this.name = name;
			// Unity gives a new GameObject a plain Transform, not a RectTransform.
			transform = AddComponent<RectTransform>();
		}

		public void SetActive(bool value) => activeSelf = value;

		public T AddComponent<T>() where T : Component, new()
		{
			// Unity runs Awake when a behaviour is added; in this stub only SendMessage runs it.
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

		public T GetComponentInChildren<T>() where T : class
		{
			T found = GetComponent<T>();
			for (int i = 0; found == null && i < transform.childCount; i++)
			{
				found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
			}
			return found;
		}

		/// <summary>Calls the named method on each MonoBehaviour of this object, as Unity does for Awake and Update.</summary>
		public void SendMessage(string methodName)
		{
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
			{
				// A name that no behaviour has is ignored here, while Unity logs an error by
				// default.
				behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
	}

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour { }

	public class Transform : Component
	{
		private readonly List<Transform> children = new List<Transform>();

		public Transform parent { get; private set; }
		public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
		public int childCount => children.Count;

		public Transform GetChild(int index) => children[index];

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			parent?.children.Remove(this);
			parent = newParent;
			parent?.children.Add(this);
		}

		public int GetSiblingIndex() => parent == null ? 0 : parent.children.IndexOf(this);

		public void SetSiblingIndex(int index)
		{
			if (parent == null)
			{
				return;
			}
			parent.children.Remove(this);
			parent.children.Insert(Math.Clamp(index, 0, parent.children.Count), this);
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine("[Log] " + message);
		public static void LogError(object message) => Console.WriteLine("[Error] " + message);
	}

	public static class Time
	{
		/// <summary>Seconds since the start; the host advances it frame by frame.</summary>
		public static float time;
	}

	public static class Application
	{
		/// <summary>The data folder; the host sets it.</summary>
		public static string persistentDataPath = "";
	}

	public enum TextAnchor
	{
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public readonly string header;

		public HeaderAttribute(string header)
		{
			this.header = header;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }
}
