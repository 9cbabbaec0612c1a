// Stand-in for Nancy's modules: route registration in the 1.x form (Get["/path"] = ...,
// Get["/path", true] = async ...), module pipelines and View[...].
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Nancy
{
    public interface INancyModule
    {
        NancyContext Context { get; set; }

        Request Request { get; }

        BeforePipeline Before { get; }

        AfterPipeline After { get; }
    }

    internal sealed class Route
    {
        public string Method;
        public string Path;
        public Func<object, CancellationToken, Task<object>> Action;
    }

    /// <summary>The route table of a module.</summary>
    public abstract class NancyModuleRoutes
    {
        internal readonly List<Route> Routes = new List<Route>();

        internal string ModulePath;

        internal void AddRoute(string method, string path, Func<object, CancellationToken, Task<object>> action)
        {
            Routes.Add(new Route { Method = method, Path = ModulePath + "/" + path, Action = action });
        }
    }

    public class RouteBuilder
    {
        private readonly string method;
        private readonly NancyModuleRoutes module;

        public RouteBuilder(string method, NancyModuleRoutes module)
        {
            this.method = method;
            this.module = module;
        }

        public Func<dynamic, dynamic> this[string path]
        {
            set { module.AddRoute(method, path, (parameters, token) => Task.FromResult((object)value(parameters))); }
        }

        public Func<dynamic, CancellationToken, Task<dynamic>> this[string path, bool runAsync]
        {
            set { module.AddRoute(method, path, (parameters, token) => value(parameters, token)); }
        }
    }

    public abstract class NancyModule : NancyModuleRoutes, INancyModule
    {
        protected NancyModule() : this(string.Empty)
        {
        }

        protected NancyModule(string modulePath)
        {
            ModulePath = modulePath.TrimEnd('/');
            // Only GET and POST routes can be registered; Nancy's module also offers Put, Delete,
            // Patch, Options and Head route builders.
            Get = new RouteBuilder("GET", this);
            Post = new RouteBuilder("POST", this);
            View = new ViewRenderer(this);
        }

        public RouteBuilder Get { get; }

        public RouteBuilder Post { get; }

        /// <summary>
        /// Before items here are plain synchronous functions; Nancy's pipelines also accept async
        /// items.
        /// </summary>
        public BeforePipeline Before { get; } = new BeforePipeline();

        public AfterPipeline After { get; } = new AfterPipeline();

        public NancyContext Context { get; set; }

        public Request Request => Context?.Request;

        public IResponseFormatter Response => new DefaultResponseFormatter(Context);

        public ViewRenderer View { get; }
    }

    public class ViewRenderer
    {
        private readonly INancyModule module;

        public ViewRenderer(INancyModule module)
        {
            this.module = module;
        }

        public Response this[string viewName, dynamic model] => module.Context.Engine.RenderView(viewName, (object)model, module.Context);
    }

    /// <summary>Items run in order; the first that returns a response ends the request with it.</summary>
    public class BeforePipeline
    {
        private readonly List<Func<NancyContext, Response>> items = new List<Func<NancyContext, Response>>();

        public void AddItemToEndOfPipeline(Func<NancyContext, Response> item)
        {
            items.Add(item);
        }

        internal Response Invoke(NancyContext context)
        {
            foreach (var item in items)
            {
                var response = item(context);
                if (response != null)
                {
                    return response;
                }
            }
            return null;
        }
    }

    public class AfterPipeline
    {
        private readonly List<Action<NancyContext>> items = new List<Action<NancyContext>>();

        public void AddItemToEndOfPipeline(Action<NancyContext> item)
        {
            items.Add(item);
        }

        internal void Invoke(NancyContext context)
        {
            foreach (var item in items)
            {
                item(context);
            }
        }
    }
}
