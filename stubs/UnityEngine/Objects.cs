// Stand-in for Unity's object model (UnityEngine): Object with Unity's null for destroyed
// objects, GameObject, Component, Transform with a real hierarchy, RectTransform, and
// MonoBehaviour with coroutines. Instantiate copies a whole tree as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string mName = "";

        public virtual string name { get { return mName; } set { mName = value; } }

        /// <summary>
        /// Destruction here takes effect at once and calls no OnDestroy, whereas Unity delays
        /// destruction until the current frame's update is over and calls OnDestroy on the object's
        /// behaviours.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); }
            else obj.destroyed = true;
        }

        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = original.CloneTree(null, map);
            foreach (KeyValuePair<Object, Object> kv in map)
                if (kv.Key is Component src && !(src is Transform)) ((Component)kv.Value).CopyFields(src, map);
            copy.name = original.name + "(Clone)";
            copy.Wake();
            return copy;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        private bool mActive = true;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            isAsset = EngineLoop.buildingAsset;
            AddComponent<Transform>();
            if (!isAsset) EngineLoop.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return mActive; } }
        public bool activeInHierarchy { get { return mActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        /// <summary>
        /// Only the flag changes and, on true, behaviours not yet awoken get Awake; unlike Unity,
        /// no OnEnable or OnDisable is ever called.
        /// </summary>
        public void SetActive(bool value)
        {
            mActive = value;
            if (value) Wake();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            if (typeof(T) == typeof(RectTransform) || (typeof(UI.Graphic).IsAssignableFrom(typeof(T)) && !(transform is RectTransform)))
            {
                // UI objects carry a RectTransform in place of the plain Transform.
                var rect = new RectTransform { gameObject = this };
                transform.MoveTo(rect);
                components[0] = rect;
                if (typeof(T) == typeof(RectTransform)) return rect as T;
            }
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            Wake();
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components) if (c is T t) return t;
            return null;
        }

        internal void Wake()
        {
            if (isAsset || destroyed || !activeInHierarchy) return;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.awoken) { mb.awoken = true; mb.Call("Awake"); }
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Wake();
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
            if (transform.parent != null) transform.parent.children.Remove(transform);
            destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            EngineLoop.objects.Remove(this);
        }

        internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { tag = tag, mActive = mActive };
            map[this] = copy;
            if (transform is RectTransform r) copy.AddComponent<RectTransform>().sizeDelta = r.sizeDelta;
            transform.MoveTo(copy.transform, false);
            map[transform] = copy.transform;
            if (parent != null) { copy.transform.mParent = parent; parent.children.Add(copy.transform); }
            for (int i = 1; i < components.Count; i++)
            {
                var c = (Component)Activator.CreateInstance(components[i].GetType());
                c.gameObject = copy;
                copy.components.Add(c);
                map[components[i]] = c;
            }
            foreach (Transform child in transform.children) child.gameObject.CloneTree(copy.transform, map);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }

        // Copies what Unity would serialize: values, strings and references (pointed at the copies
        // inside the tree). Other fields keep the new instance's initial values.
        internal virtual void CopyFields(Component src, Dictionary<Object, Object> map)
        {
            // Private fields are copied too when they hold values, strings or arrays, whereas
            // Unity's Instantiate carries over only serialized fields and leaves other private
            // fields at their initial values.
            for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(src);
                    if (v is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(this, mapped);
                    else if (v == null || v is Object || v is string || f.FieldType.IsValueType || v is Array) f.SetValue(this, v is Array a ? a.Clone() : v);
                }
        }
    }

    public class Transform : Component
    {
        internal Transform mParent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return mParent; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        internal void MoveTo(Transform other, bool withHierarchy = true)
        {
            other.localPosition = localPosition;
            other.localRotation = localRotation;
            other.localScale = localScale;
            if (!withHierarchy) return;
            other.mParent = mParent;
            if (mParent != null) mParent.children[mParent.children.IndexOf(this)] = other;
            other.children.AddRange(children);
            foreach (Transform c in children) c.mParent = other;
        }

        internal System.Numerics.Matrix4x4 LocalToWorld
        {
            get
            {
                var local = System.Numerics.Matrix4x4.CreateScale(localScale.N)
                    * System.Numerics.Matrix4x4.CreateFromQuaternion(localRotation.N)
                    * System.Numerics.Matrix4x4.CreateTranslation(localPosition.N);
                return mParent == null ? local : local * mParent.LocalToWorld;
            }
        }
        public Matrix4x4 worldToLocalMatrix
        {
            get { System.Numerics.Matrix4x4.Invert(LocalToWorld, out var inv); return new Matrix4x4(inv); }
        }

        public Vector3 position
        {
            get { return Vector3.From(System.Numerics.Vector3.Transform(System.Numerics.Vector3.Zero, LocalToWorld)); }
            set { localPosition = mParent == null ? value : mParent.worldToLocalMatrix.MultiplyPoint(value); }
        }
        public Quaternion rotation
        {
            get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
            set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        private Vector3 lossyScale
        {
            get { Vector3 p = mParent == null ? Vector3.one : mParent.lossyScale; return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z); }
        }

        // As Unity's default, the world position, rotation and scale stay as they were.
        public void SetParent(Transform newParent)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (mParent != null) mParent.children.Remove(this);
            mParent = newParent;
            if (newParent != null) newParent.children.Add(this);
            position = pos;
            rotation = rot;
            Vector3 p = newParent == null ? Vector3.one : newParent.lossyScale;
            localScale = new Vector3(scale.x / p.x, scale.y / p.y, scale.z / p.z);
            gameObject.Wake();
        }

        public void SetAsFirstSibling()
        {
            // A root object keeps its place here, while in Unity SetAsFirstSibling also reorders
            // the scene's root objects.
            if (mParent == null) return;
            mParent.children.Remove(this);
            mParent.children.Insert(0, this);
        }

        // Finds a child by name or by a path such as "a/b", inactive children included.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void LookAt(Transform target, Vector3 worldUp)
        {
            rotation = Quaternion.LookRotation(target.position - position, worldUp);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// Unlike Unity, where anchoredPosition is the pivot's offset from the anchors' reference
        /// point, this stub reads and writes the local position directly, with no anchors or pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        // Calls a magic method (Awake, Start, Update, ...) by name; an exception is printed.
        internal void Call(string method, params object[] args)
        {
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) return;
            try { m.Invoke(this, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, routine = routine };
            EngineLoop.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in EngineLoop.coroutines) if (co.owner == this) co.done = true;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal float resumeAt;
        internal int resumeFrame;

        internal void Step()
        {
            try
            {
                if (!routine.MoveNext()) { done = true; return; }
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogError(e);
                return;
            }
            resumeFrame = Time.frameCount + 1;
            // Every yield other than WaitForSeconds, a nested coroutine included, waits one frame
            // here; Unity waits for a yielded coroutine to finish.
            resumeAt = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }
    }
}
