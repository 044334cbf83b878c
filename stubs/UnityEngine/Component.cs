// Stand-in for the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour (coroutines).
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject
		{
			get { return go; }
		}
		public Transform transform
		{
			get { return go?.transform; }
		}
		public override string name
		{
			get { return go?.name; }
			set { go.name = value; }
		}
		public string tag
		{
			get { return go.tag; }
			set { go.tag = value; }
		}
		public T GetComponent<T>()
		{
			return go.GetComponent<T>();
		}
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return go.GetComponentInChildren<T>(includeInactive);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return go.GetComponentsInChildren<T>(includeInactive);
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;
		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField == value)
				{
					return;
				}
				enabledField = value;
				if (this is MonoBehaviour mb && go is not null)
				{
					Engine.Apply(new System.Collections.Generic.List<MonoBehaviour> { mb });
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool live;
		internal bool started;
		internal bool startQueued;

		public static void print(object message)
		{
			Debug.Log(message);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine is null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (go is null || destroyed || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartRoutine(this, routine);
		}
	}

	public class YieldInstruction
	{
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone
		{
			// Always true in this stub, so a coroutine that yields an AsyncOperation resumes
			// without waiting; in Unity it turns true only once the operation completes.
			get { return true; }
		}
	}
}
