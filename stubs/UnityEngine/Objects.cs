// Stand-in for the Unity engine (UnityEngine.CoreModule): objects with Unity's fake null,
// GameObjects with tags and activity, components, the transform hierarchy and Instantiate of a
// whole object tree. The frame loop that drives them is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Scene objects for a small engine: Object makes a destroyed instance compare equal to null,
	/// and GameObject owns a component list and a Transform. Transform parent and child links drive
	/// active state, world position and tree walks. Instantiate clones a tree depth-first and
	/// records each original-to-copy pair in a map. Engine then rewrites the copies' fields through
	/// that map before the clone is activated.
	/// </summary>
	public class Object
	{
		internal bool destroyed;
		string objectName = "";
		public virtual string name { get { return objectName; } set { objectName = value; } }

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			if(aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : false; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object obj) { if(obj != null) Engine.destroyQueue.Add(obj); }

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<object, object>();
			GameObject clone = source.CloneTree(null, map);
			foreach(var pair in map)
			{
				var component = pair.Value as Component;
				if(component != null) Engine.RemapFields(component, map);
			}
			if(clone.activeSelf && !Engine.building) Engine.Activate(clone);
			return (T)map[original];
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool dontDestroyOnLoad, isAsset;
		bool active = true;
		/// <summary>
		/// Any string is accepted here, unlike Unity, which throws when a tag not defined in the
		/// project is assigned or searched for; here FindGameObjectWithTag simply gives null.
		/// </summary>
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			// Every GameObject gets a RectTransform here, whereas in Unity only UI objects do and
			// the rest get a plain Transform.
			transform = new RectTransform();
			Attach(transform);
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = Attach(new T());
			if(activeInHierarchy && !isAsset && !Engine.building) Engine.Activate(this);
			return component;
		}

		internal T Attach<T>(T component) where T : Component
		{
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public void SetActive(bool value)
		{
			if(active == value) return;
			if(!value) Engine.Deactivate(this);
			active = value;
			if(value && activeInHierarchy && !isAsset && !Engine.building) Engine.Activate(this);
		}

		public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.Where(c => !c.destroyed).OfType<T>()).ToArray();
		}
		/// <summary>
		/// This walks every ancestor, active or not, while Unity's overload without includeInactive
		/// only returns components on active GameObjects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for(Transform t = transform; t != null; t = t.parent)
			{
				T found = t.gameObject.GetComponent<T>();
				if(found != null) return found;
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value)
		{
			foreach(var behaviour in components.OfType<MonoBehaviour>().ToArray()) Engine.Call(behaviour, methodName, value);
		}

		internal IEnumerable<GameObject> Tree()
		{
			yield return this;
			foreach(Transform child in transform.children.ToArray())
				foreach(GameObject g in child.gameObject.Tree()) yield return g;
		}

		internal GameObject CloneTree(Transform parent, Dictionary<object, object> map)
		{
			var clone = new GameObject(parent == null ? name + "(Clone)" : name);
			clone.tag = tag;
			clone.active = active;
			map[this] = clone;
			map[transform] = clone.transform;
			clone.transform.SetParent(parent, false);
			clone.transform.localPosition = transform.localPosition;
			clone.transform.localRotation = transform.localRotation;
			clone.transform.localScale = transform.localScale;
			foreach(Component component in components.Where(c => !(c is Transform)))
			{
				Component copy = component.Copy();
				map[component] = clone.Attach(copy);
			}
			foreach(Transform child in transform.children) child.gameObject.CloneTree(clone.transform, map);
			return clone;
		}

		static IEnumerable<GameObject> Live()
		{
			return Engine.objects.Where(g => !g.destroyed && !g.isAsset && g.activeInHierarchy);
		}
		public static GameObject FindGameObjectWithTag(string tag) { return Live().FirstOrDefault(g => g.tag == tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Live().Where(g => g.tag == tag).ToArray(); }
		/// <summary>
		/// Only an exact name match is tried here; Unity's Find also accepts a slash-separated
		/// hierarchy path.
		/// </summary>
		public static GameObject Find(string name) { return Live().FirstOrDefault(g => g.name == name); }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

		// A field-by-field copy for Instantiate; components with inner collections copy them too.
		internal virtual Component Copy() { return (Component)MemberwiseClone(); }
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return parentTransform; } set { SetParent(value); } }
		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }
		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, local = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
		}

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			if(parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = newParent;
			if(newParent != null) newParent.children.Add(this);
			if(worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
			}
		}
	}

	public class RectTransform : Transform
	{
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal bool awakened, started, enableCalled;

		internal override Component Copy()
		{
			var copy = (Behaviour)base.Copy();
			copy.awakened = copy.started = copy.enableCalled = false;
			return copy;
		}
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if(isEnabled == value) return;
				isEnabled = value;
				if(!value && enableCalled) Engine.Disable(this);
				else if(value && awakened && gameObject.activeInHierarchy) Engine.Enable(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var routine = (IEnumerator)GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, new[] { value });
			Coroutine coroutine = Engine.StartCoroutine(this, routine);
			coroutine.methodName = methodName;
			return coroutine;
		}
		public void StopCoroutine(string methodName) { Engine.coroutines.RemoveAll(c => c.owner == this && c.methodName == methodName); }
		public void StopAllCoroutines() { Engine.coroutines.RemoveAll(c => c.owner == this); }
		public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.PendingInvoke { owner = this, method = methodName, time = Time.time + time }); }
		public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == this); }
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal float resumeTime;
		internal int resumeFrame;
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }

	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}
}
