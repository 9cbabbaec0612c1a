// Stand-in for Nancy's DefaultNancyBootstrapper and what its hooks are handed: the pipelines,
// the conventions (view locations, static folders), TinyIoC, StaticConfiguration, diagnostics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nancy.Bootstrapper;
using Nancy.Conventions;
using Nancy.Diagnostics;
using Nancy.Responses;
using Nancy.TinyIoc;
using Nancy.ViewEngines;

namespace Nancy
{
    public class DefaultNancyBootstrapper
    {
        private readonly TinyIoCContainer applicationContainer = new TinyIoCContainer();

        internal readonly Pipelines ApplicationPipelines = new Pipelines();

        internal readonly NancyConventions ApplicationConventions = new NancyConventions();

        protected NancyConventions Conventions => ApplicationConventions;

        /// <summary>Kept for the program to set; the stand-in serves no diagnostics pages.</summary>
        protected virtual DiagnosticsConfiguration DiagnosticsConfiguration => new DiagnosticsConfiguration();

        protected virtual void ApplicationStartup(TinyIoCContainer container, IPipelines pipelines)
        {
        }

        protected virtual void ConfigureRequestContainer(TinyIoCContainer container, NancyContext context)
        {
        }

        internal void Initialise()
        {
            ApplicationStartup(applicationContainer, ApplicationPipelines);
        }

        internal TinyIoCContainer GetRequestContainer(NancyContext context)
        {
            var container = new TinyIoCContainer(applicationContainer);
            ConfigureRequestContainer(container, context);
            return container;
        }
    }

    public static class StaticConfiguration
    {
        public static bool EnableRequestTracing { get; set; }

        public static class Caching
        {
            /// <summary>Views are read from disk on every request whatever this says.</summary>
            public static bool EnableRuntimeViewUpdates { get; set; }
        }
    }
}

namespace Nancy.Bootstrapper
{
    public interface IPipelines
    {
        AfterPipeline AfterRequest { get; }
    }

    internal sealed class Pipelines : IPipelines
    {
        public AfterPipeline AfterRequest { get; } = new AfterPipeline();
    }
}

namespace Nancy.ViewEngines
{
    public class ViewLocationContext
    {
        public NancyContext Context { get; set; }
    }
}

namespace Nancy.Conventions
{
    public class NancyConventions
    {
        /// <summary>(view name, model, context) → a view path relative to the application folder.</summary>
        public IList<Func<string, dynamic, ViewLocationContext, string>> ViewLocationConventions { get; set; } =
            new List<Func<string, dynamic, ViewLocationContext, string>>();

        /// <summary>(context, application folder) → a response, or null to let the routes answer.</summary>
        public IList<Func<NancyContext, string, Response>> StaticContentsConventions { get; set; } =
            new List<Func<NancyContext, string, Response>>();
    }

    public static class StaticContentConventionBuilder
    {
        /// <summary>Serves the files below contentPath under the URL requestedPath, none outside it.</summary>
        public static Func<NancyContext, string, Response> AddDirectory(string requestedPath, string contentPath)
        {
            var prefix = "/" + requestedPath.Trim('/') + "/";
            return (context, rootPath) =>
            {
                var path = context.Request.Path;
                if (!path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
                var directory = Path.GetFullPath(Path.Combine(rootPath, contentPath)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                var file = Path.GetFullPath(Path.Combine(directory, path.Substring(prefix.Length)));
                if (!file.StartsWith(directory, StringComparison.OrdinalIgnoreCase) || !File.Exists(file))
                {
                    return null;
                }
                return new GenericFileResponse(file);
            };
        }
    }
}

namespace Nancy.Diagnostics
{
    public class DiagnosticsConfiguration
    {
        public string Path { get; set; }

        public string Password { get; set; }
    }

    public static class DiagnosticsHook
    {
        /// <summary>The stand-in adds no diagnostics hook to the pipelines, so there is none to take out.</summary>
        public static void Disable(IPipelines pipelines)
        {
        }
    }
}

namespace Nancy.TinyIoc
{
    /// <summary>Type registrations and constructor injection, with a parent for request containers.</summary>
    public sealed class TinyIoCContainer
    {
        private readonly TinyIoCContainer parent;
        private readonly Dictionary<Type, Type> registrations = new Dictionary<Type, Type>();

        public TinyIoCContainer()
        {
        }

        internal TinyIoCContainer(TinyIoCContainer parent)
        {
            this.parent = parent;
        }

        public void Register<RegisterType, RegisterImplementation>()
            where RegisterType : class
            where RegisterImplementation : class, RegisterType
        {
            registrations[typeof(RegisterType)] = typeof(RegisterImplementation);
        }

        /// <summary>Builds the type (or its registered implementation) with its widest constructor.</summary>
        internal object Resolve(Type type)
        {
            var implementation = Lookup(type) ?? type;
            if (implementation.IsAbstract)
            {
                throw new InvalidOperationException("Unable to resolve type: " + type.FullName);
            }
            var constructor = implementation.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        private Type Lookup(Type type)
        {
            return registrations.TryGetValue(type, out var implementation) ? implementation : parent?.Lookup(type);
        }
    }
}
