// Stand-in for Nancy's engine: finds the bootstrapper and the modules in the loaded assemblies,
// matches routes, runs the pipelines, renders views (a view's file with the model's values put in
// where it names @Model.Name) and turns route results into responses.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Nancy.Json;
using Nancy.ViewEngines;

namespace Nancy
{
    internal sealed class NancyEngine
    {
        private sealed class RouteEntry
        {
            public Type ModuleType;
            public int Index;
            public string Method;
            public string[] Segments;
        }

        private readonly DefaultNancyBootstrapper bootstrapper;
        private List<RouteEntry> routes;

        public NancyEngine()
        {
            var bootstrapperType = FindTypes(typeof(DefaultNancyBootstrapper)).FirstOrDefault() ?? typeof(DefaultNancyBootstrapper);
            bootstrapper = (DefaultNancyBootstrapper)Activator.CreateInstance(bootstrapperType);
        }

        public static string RootPath => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>Runs ApplicationStartup once and builds the route table from one instance of each module.</summary>
        public void Initialise()
        {
            if (routes != null)
            {
                return;
            }
            bootstrapper.Initialise();
            var entries = new List<RouteEntry>();
            foreach (var moduleType in FindTypes(typeof(NancyModule)))
            {
                var module = (NancyModule)bootstrapper.GetRequestContainer(new NancyContext()).Resolve(moduleType);
                entries.AddRange(module.Routes.Select((route, index) => new RouteEntry
                {
                    ModuleType = moduleType,
                    Index = index,
                    Method = route.Method,
                    Segments = route.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                }));
            }
            // Routes with fewer captures win over those with more, then the first registered.
            routes = entries.OrderBy(entry => entry.Segments.Count(IsCapture)).ToList();
        }

        public async Task HandleAsync(HttpListenerContext listenerContext)
        {
            var listenerRequest = listenerContext.Request;
            var body = new MemoryStream();
            listenerRequest.InputStream.CopyTo(body);
            body.Position = 0;
            var headers = listenerRequest.Headers.AllKeys.ToDictionary(key => key, key => (IEnumerable<string>)listenerRequest.Headers.GetValues(key));
            var context = new NancyContext
            {
                Engine = this,
                // The raw URL keeps escapes such as %23 that Mono's Url would turn into a fragment.
                Request = new Request(listenerRequest.HttpMethod, new Uri(listenerRequest.Url, listenerRequest.RawUrl), body, headers, listenerRequest.RemoteEndPoint?.Address.ToString())
            };
            try
            {
                context.Response = await ProcessAsync(context).ConfigureAwait(false);
                bootstrapper.ApplicationPipelines.AfterRequest.Invoke(context);
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception);
                context.Response = new Response { StatusCode = HttpStatusCode.InternalServerError };
            }
            Write(context.Response, listenerContext.Response, listenerRequest.HttpMethod != "HEAD");
        }

        public Response RenderView(string viewName, object model, NancyContext context)
        {
            foreach (var convention in bootstrapper.ApplicationConventions.ViewLocationConventions)
            {
                string location = convention(viewName, model, new ViewLocationContext { Context = context });
                if (string.IsNullOrEmpty(location))
                {
                    continue;
                }
                // A name without extension may stand for a page file.
                foreach (var candidate in new[] { location, location + ".cshtml", location + ".html" })
                {
                    var path = Path.Combine(RootPath, candidate);
                    if (File.Exists(path))
                    {
                        return FillModel(File.ReadAllText(path), model);
                    }
                }
            }
            return new Response { StatusCode = HttpStatusCode.NotFound };
        }

        /// <summary>Puts each @Model.Name that the model has in its place: text HTML-encoded, any
        /// other value as JSON, so that a script can read lists; a null value as nothing. Names the model lacks stay as written.</summary>
        private static string FillModel(string view, object model)
        {
            return Regex.Replace(view, @"@Model\.(\w+)", match =>
            {
                var property = model?.GetType().GetProperty(match.Groups[1].Value);
                if (property == null)
                {
                    return match.Value;
                }
                var value = property.GetValue(model);
                if (value == null)
                {
                    return string.Empty;
                }
                return value is string text ? WebUtility.HtmlEncode(text) : new JavaScriptSerializer().Serialize(value);
            });
        }

        private async Task<Response> ProcessAsync(NancyContext context)
        {
            foreach (var convention in bootstrapper.ApplicationConventions.StaticContentsConventions)
            {
                var staticResponse = convention(context, RootPath);
                if (staticResponse != null)
                {
                    return staticResponse;
                }
            }

            // Split before decoding, so an escaped '/' stays inside its segment.
            var segments = context.Request.Url.Uri.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            DynamicDictionary parameters = null;
            // HEAD is answered by the GET route, without the body.
            var method = context.Request.Method == "HEAD" ? "GET" : context.Request.Method;
            var entry = routes.FirstOrDefault(candidate => candidate.Method == method && TryMatch(candidate.Segments, segments, out parameters));
            if (entry == null)
            {
                return new Response { StatusCode = HttpStatusCode.NotFound };
            }

            var module = (NancyModule)bootstrapper.GetRequestContainer(context).Resolve(entry.ModuleType);
            module.Context = context;
            context.Response = module.Before.Invoke(context);
            if (context.Response == null)
            {
                var result = await module.Routes[entry.Index].Action(parameters, CancellationToken.None).ConfigureAwait(false);
                context.Response = ToResponse(result, module);
            }
            module.After.Invoke(context);
            return context.Response;
        }

        private static Response ToResponse(object result, NancyModule module)
        {
            switch (result)
            {
                case Response response:
                    return response;
                case HttpStatusCode statusCode:
                    return statusCode;
                case int statusCode:
                    return statusCode;
                case string text:
                    return text;
                default:
                    return module.Response.AsJson(result);
            }
        }

        private static bool IsCapture(string segment)
        {
            return segment.StartsWith("{") && segment.EndsWith("}");
        }

        private static bool TryMatch(string[] pattern, string[] segments, out DynamicDictionary parameters)
        {
            parameters = new DynamicDictionary();
            if (pattern.Length != segments.Length)
            {
                return false;
            }
            for (var i = 0; i < pattern.Length; i++)
            {
                if (IsCapture(pattern[i]))
                {
                    parameters.Add(pattern[i].Substring(1, pattern[i].Length - 2), segments[i]);
                }
                else if (!string.Equals(pattern[i], segments[i], StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        private static void Write(Response nancyResponse, HttpListenerResponse response, bool withBody)
        {
            try
            {
                response.StatusCode = (int)nancyResponse.StatusCode;
                if (nancyResponse.ContentType != null)
                {
                    response.ContentType = nancyResponse.ContentType;
                }
                // The body is sent chunked, so a Content-Length set by a response is not passed on.
                foreach (var header in nancyResponse.Headers.Where(h => !IgnoredHeaders.Contains(h.Key, StringComparer.OrdinalIgnoreCase)))
                {
                    try
                    {
                        response.AddHeader(header.Key, header.Value);
                    }
                    catch (ArgumentException)
                    {
                        // HttpListener keeps a few headers to itself (e.g. WWW-Authenticate on .NET Framework).
                    }
                }
                if (withBody)
                {
                    nancyResponse.Contents(response.OutputStream);
                }
            }
            catch (Exception exception) when (exception is HttpListenerException || exception is IOException || exception is ObjectDisposedException)
            {
                // The client went away while the body was written.
            }
            finally
            {
                nancyResponse.Dispose();
                try
                {
                    response.Close();
                }
                catch (Exception exception) when (exception is HttpListenerException || exception is IOException || exception is ObjectDisposedException)
                {
                    // Already closed by the client.
                }
            }
        }

        private static readonly string[] IgnoredHeaders = { "Content-Length", "Content-Type", "Transfer-Encoding", "Keep-Alive" };

        /// <summary>Non-abstract subtypes of baseType in the loaded assemblies that reference this one;
        /// types that cannot load (e.g. WPF types under Mono) are skipped.</summary>
        private static IEnumerable<Type> FindTypes(Type baseType)
        {
            var name = typeof(NancyEngine).Assembly.GetName().Name;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || assembly.GetReferencedAssemblies().All(reference => reference.Name != name))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException exception)
                {
                    types = exception.Types;
                }
                foreach (var type in types.Where(type => type != null && !type.IsAbstract && IsLoadableSubtype(baseType, type)))
                {
                    yield return type;
                }
            }
        }

        /// <summary>Mono lists types whose fields name a missing assembly and fails when they are checked.</summary>
        private static bool IsLoadableSubtype(Type baseType, Type type)
        {
            try
            {
                return baseType.IsAssignableFrom(type);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }
    }
}
