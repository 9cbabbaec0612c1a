/*
 * Maps requested types to the types to construct and caches built singletons, with all state
 * guarded by one lock. GetObject returns a cached instance if there is one. Otherwise it builds
 * the bound type, or the requested concrete type itself, with Activator, then hands the new
 * IInjectable this context and calls its Inject, which may request further objects. A set of types
 * under construction turns a dependency cycle into an exception instead of endless recursion.
 */
using System;
using System.Collections.Generic;

namespace Torlatro.Injection
{
    /// <summary>
    /// The container: interfaces bound to implementations, shared instances created on first use.
    /// </summary>
    public class InjectionContext
    {
        /// <summary>
        /// This is the context that InjectionExtensions falls back to when an object has none.
        /// </summary>
        public static InjectionContext Default { get; } = new InjectionContext();

        private readonly object m_lock = new object();
        private readonly Dictionary<Type, Type> m_bindings = new Dictionary<Type, Type>();
        /// <summary>
        /// Types listed here are built anew on every request; all others are cached in m_instances
        /// after their first build.
        /// </summary>
        private readonly HashSet<Type> m_transient = new HashSet<Type>();
        private readonly Dictionary<Type, object> m_instances = new Dictionary<Type, object>();
        /// <summary>
        /// Holds the types being built on the current call chain. Meeting one of them again means a
        /// cycle.
        /// </summary>
        private readonly HashSet<Type> m_creating = new HashSet<Type>();

        public void Bind<TInterface, TImplementation>(bool singleton) where TImplementation : TInterface
        {
            lock (m_lock)
            {
                // Rebinding replaces the old target and drops any cached instance, so the next
                // request builds the new type.
                m_bindings[typeof(TInterface)] = typeof(TImplementation);
                m_instances.Remove(typeof(TInterface));
                if (singleton) m_transient.Remove(typeof(TInterface));
                else m_transient.Add(typeof(TInterface));
            }
        }

        public T GetObject<T>()
        {
            return (T)GetObject(typeof(T));
        }

        /// <summary>
        /// Returns a cached instance only, otherwise default. It never builds one, so a transient
        /// type always gives default.
        /// </summary>
        public T GetObjectWithoutCreate<T>()
        {
            lock (m_lock)
            {
                return m_instances.TryGetValue(typeof(T), out var instance) ? (T)instance : default(T);
            }
        }

        public object GetObject(Type type)
        {
            lock (m_lock)
            {
                // Instances are cached by requested type, not by implementation, so two interfaces
                // bound to one class get two separate singletons.
                if (m_instances.TryGetValue(type, out var instance)) return instance;
                if (!m_bindings.TryGetValue(type, out var implementation))
                {
                    // An unbound concrete class builds itself, while an unbound interface or
                    // abstract class throws.
                    if (type.IsInterface || type.IsAbstract)
                        throw new InvalidOperationException("No binding for " + type.FullName);
                    implementation = type;
                }
                // Add returns false when the type is already being built further up the chain. For
                // example, A's Inject requests B and B's Inject requests A.
                if (!m_creating.Add(type))
                    throw new InvalidOperationException("Injection cycle at " + type.FullName);
                try
                {
                    // Passing true allows a non-public parameterless constructor. A type with no
                    // parameterless constructor makes Activator throw.
                    instance = Activator.CreateInstance(implementation, true);
                    // An object that already has a context is left untouched. The lock is
                    // re-entrant, so GetObject calls from Inject on this thread can pass it, while
                    // other threads wait.
                    if (instance is IInjectable injectable && injectable.InjectionContext == null)
                    {
                        injectable.InjectionContext = this;
                        injectable.Inject();
                    }
                }
                finally
                {
                    // The marker is cleared even when construction or Inject throws, so a retry is
                    // not mistaken for a cycle.
                    m_creating.Remove(type);
                }
                // Caching happens only after Inject succeeds, so an instance whose Inject threw is
                // never stored.
                if (!m_transient.Contains(type)) m_instances[type] = instance;
                return instance;
            }
        }
    }
}
