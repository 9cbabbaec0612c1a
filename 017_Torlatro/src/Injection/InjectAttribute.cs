using System;

namespace Torlatro.Injection
{
    /// <summary>
    /// Marks a public settable property that <see cref="InjectionExtensions.Inject"/> fills from the context.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class InjectAttribute : Attribute
    {
    }

    /// <summary>
    /// Names a method; a marker that nothing reads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class InjectionAttribute : Attribute
    {
        public InjectionAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public interface IInjectable
    {
        InjectionContext InjectionContext { get; set; }
    }
}
