/*
 * Lets an IInjectable resolve its dependencies through its own context, falling back to
 * InjectionContext.Default.
 */
using System.Reflection;

namespace Torlatro.Injection
{
    public static class InjectionExtensions
    {
        /// <summary>
        /// Fills each [Inject] property, inherited ones too, from the object's context (the default one when unset).
        /// </summary>
        public static void Inject(this IInjectable target)
        {
            // Storing Default on the target makes its later GetObject calls use the same context.
            if (target.InjectionContext == null) target.InjectionContext = InjectionContext.Default;
            foreach (var property in target.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!property.CanWrite || !property.IsDefined(typeof(InjectAttribute), true)) continue;
                // Each property's declared type is resolved, so that type must be bound or be a
                // concrete class, or GetObject throws.
                property.SetValue(target, target.InjectionContext.GetObject(property.PropertyType));
            }
        }

        public static InjectionContext GetInjectionContext(this IInjectable target)
        {
            // Unlike Inject, this does not store the fallback on the target.
            return target.InjectionContext ?? InjectionContext.Default;
        }

        public static T GetObject<T>(this IInjectable target)
        {
            return target.GetInjectionContext().GetObject<T>();
        }
    }
}
