// Stand-in for Unity's engine (UnityEngine): objects, components, transforms and the scene they live in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		string objName;
		internal bool destroyed;
		public virtual string name { get { return objName; } set { objName = value; } }
		internal virtual bool alive { get { return !destroyed; } }

		public static bool operator == (Object a, Object b) {
			bool aNull = (object)a == null || !a.alive, bNull = (object)b == null || !b.alive;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object o) { return o != null; }
		public override bool Equals (object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode () { return base.GetHashCode(); }
		/// <summary>
		/// gives the name alone, while Unity's ToString adds the type in parentheses after it
		/// </summary>
		public override string ToString () { return name; }

		// clones the object's whole GameObject into the scene, named "X(Clone)"; Awake runs at once
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = Copy(source, map);
			clone.name = source.name + "(Clone)";
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			foreach (Object o in map.Values)
				if (o is Component) {
					Component c = (Component)o;
					for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
							object v = f.GetValue(c);
							if (v is Object && map.ContainsKey((Object)v)) {
								f.SetValue(c, map[(Object)v]);
							} else if (v is Object[]) {
								Array a = (Array)((Array)v).Clone();
								for (int i = 0; i < a.Length; i++)
									if (a.GetValue(i) is Object && map.ContainsKey((Object)a.GetValue(i)))
										a.SetValue(map[(Object)a.GetValue(i)], i);
								f.SetValue(c, a);
							}
						}
				}
			foreach (Object o in map.Values)
				if (o is MonoBehaviour) Host.Awake((MonoBehaviour)o);
			return map[original];
		}

		static GameObject Copy (GameObject source, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(source.name);
			go.tag = source.tag;
			go.layer = source.layer;
			go.SetActive(source.activeSelf);
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
				if (!(c is Transform) && !c.destroyed) map[c] = go.Add(c.Copy());
			foreach (Transform child in source.transform.children)
				Copy(child.gameObject, map).transform.Attach(go.transform);
			return go;
		}

		// takes effect at the end of the frame
		public static void Destroy (Object o) {
			Host.doomed.Add(o);
		}

		public static T[] FindObjectsOfType<T> () where T : Object {
			List<T> found = new List<T>();
			// only components are searched, so asking for GameObject gives an empty array, where
			// Unity gives every active GameObject
			foreach (GameObject go in Host.objects)
				if (go.running)
					foreach (Component c in go.components)
						if (c is T && c.alive) found.Add((T)(object)c);
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object {
		/// <summary>
		/// any string is taken as a tag here, while Unity throws when given a tag that is not
		/// defined
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		bool active = true;
		internal bool prefab;
		internal List<Component> components = new List<Component>();
		public Transform transform;

		public GameObject (string name) {
			this.name = name;
			transform = (Transform)Add(new Transform());
			Host.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		// a prefab's objects are kept out of the scene
		internal bool running { get { return alive && activeInHierarchy && !Root().prefab; } }
		GameObject Root () { return transform.parent == null ? this : transform.parent.gameObject.Root(); }
		/// <summary>
		/// only the flag changes: no OnEnable or OnDisable message is sent, as Unity would send
		/// </summary>
		public void SetActive (bool value) { active = value; }

		internal Component Add (Component c) {
			c.gameObject = this;
			components.Add(c);
			Host.Register(c);
			return c;
		}
		public T AddComponent<T> () where T : Component, new() { return (T)Add(new T()); }

		public T GetComponent<T> () {
			foreach (Component c in components)
				if (c is T && c.alive) return (T)(object)c;
			return default(T);
		}

		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		/// <summary>
		/// the name is matched whole, while Unity reads a name with '/' as a path through the
		/// hierarchy
		/// </summary>
		public static GameObject Find (string name) {
			foreach (GameObject go in Host.objects)
				if (go.running && go.name == name) return go;
			return null;
		}
		public static GameObject FindGameObjectWithTag (string tag) {
			foreach (GameObject go in Host.objects)
				if (go.running && go.tag == tag) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag (string tag) {
			return Host.objects.FindAll(go => go.running && go.tag == tag).ToArray();
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		internal override bool alive { get { return !destroyed && gameObject != null && gameObject.alive; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public Transform transform { get { return gameObject.transform; } }
		internal virtual Component Copy () { return (Component)MemberwiseClone(); }

		public T GetComponent<T> () { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T> () {
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T> () {
			List<T> found = new List<T>();
			Collect(transform, found);
			return found.ToArray();
		}
		static void Collect<T> (Transform t, List<T> found) {
			if (!t.gameObject.activeInHierarchy) return;
			foreach (Component c in t.gameObject.components)
				if (c is T && c.alive) found.Add((T)(object)c);
			foreach (Transform child in t.children) Collect(child, found);
		}

		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
	}

	public class Behaviour : Component {
		/// <summary>
		/// a plain field, so changing it sends no OnEnable or OnDisable, unlike Unity's property
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		// a new script has its fields' first values; the scene's values are copied, as Unity's serializer does
		internal override Component Copy () {
			MonoBehaviour copy = (MonoBehaviour)Activator.CreateInstance(GetType());
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(copy, f.GetValue(this));
			copy.enabled = enabled;
			return copy;
		}

		public Coroutine StartCoroutine (IEnumerator routine) {
			Coroutine c = new Coroutine { routine = routine, owner = this };
			Host.routines.Add(c);
			c.Step();
			return c;
		}

		public static void print (object message) {
			// writes to the console, not to Unity's log
			Console.WriteLine(message);
		}
	}

	public class Transform : Component {
		Vector3 lp, ls = Vector3.one;
		internal Quaternion localRotation;
		Transform p;
		internal List<Transform> children = new List<Transform>();

		internal override Component Copy () { return new Transform(); }

		// setting the parent keeps the world position and rotation
		public Transform parent {
			get { return p; }
			set {
				Vector3 w = position;
				Quaternion r = rotation;
				Attach(value);
				position = w;
				rotation = r;
			}
		}
		internal void Attach (Transform parent) {
			if (p != null) p.children.Remove(this);
			p = parent;
			if (p != null) p.children.Add(this);
		}
		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 position {
			get { return p == null ? lp : p.TransformPoint(lp); }
			set { lp = p == null ? value : p.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return p == null ? localRotation : p.rotation * localRotation; }
			// only the z angle is kept, while Unity keeps the whole 3D rotation
			set { localRotation = Quaternion.Euler(0, 0, value.angle - (p == null ? 0 : p.rotation.angle)); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		public Vector3 up {
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.Euler(0, 0, (float)(Math.Atan2(-value.x, value.y) * 180 / Math.PI)); }
		}
		internal Vector3 lossyScale {
			get {
				Vector3 s = p == null ? Vector3.one : p.lossyScale;
				return new Vector3(s.x * ls.x, s.y * ls.y, s.z * ls.z);
			}
		}
		public Matrix4x4 localToWorldMatrix {
			get {
				Matrix4x4 m = Matrix4x4.TRS(lp, localRotation, ls);
				return p == null ? m : p.localToWorldMatrix * m;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		internal Vector3 TransformPoint (Vector3 v) {
			Vector3 local = localRotation * new Vector3(v.x * ls.x, v.y * ls.y, v.z * ls.z) + lp;
			return p == null ? local : p.TransformPoint(local);
		}
		internal Vector3 InverseTransformPoint (Vector3 w) {
			if (p != null) w = p.InverseTransformPoint(w);
			Vector3 v = Quaternion.Euler(0, 0, -localRotation.angle) * (w - lp);
			return new Vector3(v.x / ls.x, v.y / ls.y, v.z / ls.z);
		}

		public void Translate (Vector3 translation) {
			position += rotation * translation;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class RequireComponent : Attribute {
		/// <summary>
		/// the type is ignored, so AddComponent adds no required component, as Unity's does
		/// </summary>
		public RequireComponent (Type type) { }
	}
}
