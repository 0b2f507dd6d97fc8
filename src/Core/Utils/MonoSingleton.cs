using System;
using System.Linq;
using UnityEngine;

namespace Core.Utils
{
    /// <summary>
    /// One live instance of T. Instance finds the live object of type T (a subclass counts) or makes
    /// one, of the most derived class of T, so a base and its subclasses are one object. Init runs
    /// once, before the first use.
    /// </summary>
    public abstract class MonoSingleton<T> : BaseBehaviour where T : MonoBehaviour
    {
        private static T s_instance;
        private bool m_initialised;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = (T)FindObjectOfType(typeof(T));
                    if (s_instance == null)
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(go);
                        s_instance = (T)go.AddComponent(MostDerivedType());
                    }
                }
                (s_instance as MonoSingleton<T>)?.InitOnce();
                return s_instance;
            }
        }

        protected static U GetTypedInstance<U>() where U : T
        {
            return (U)Instance;
        }

        /// <summary>
        /// Makes sure the instance exists.
        /// </summary>
        public void Touch() {}

        private static Type MostDerivedType()
        {
            Type[] types = typeof(T).Assembly.GetTypes().Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract).ToArray();
            Type[] leaves = types.Where(t => !types.Any(o => o != t && t.IsAssignableFrom(o))).ToArray();
            return leaves.Length == 1 ? leaves[0] : typeof(T);
        }

        private void InitOnce()
        {
            if (m_initialised)
            {
                return;
            }
            m_initialised = true;
            Init();
        }

        protected abstract void Init();

        protected override void Awake()
        {
            base.Awake();
            if (s_instance == null)
            {
                s_instance = this as T;
            }
            if (s_instance == this)
            {
                InitOnce();
            }
        }

        protected virtual void OnDisable() {}
    }
}
