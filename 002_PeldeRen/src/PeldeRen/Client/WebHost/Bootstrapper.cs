/*
 * Sets up the web host at startup. The debug-tool setting turns diagnostics off or turns request
 * tracing on. JSON output gets a wider length limit and an extra converter. Views and static files
 * are mapped under ./html. Every response gets cross-origin headers and is logged, and the time is
 * recorded as the host's last access. The same flag decides which diagnostics path and password
 * the DiagnosticsConfiguration property gives Nancy, and each request's container resolves
 * IUserMapper to UserDatabase.
 */
using System;
using System.Runtime.CompilerServices;
using Nancy;
using Nancy.Authentication.Forms;
using Nancy.Conventions;
using Nancy.Json;
using Nancy.TinyIoc;
using Nancy.Diagnostics;
using Torlatro.Log;
using Zensatec.Configuration;
using DownloadStateJson;

namespace PeldeRen.Client.WebHost
{
    public class Bootstrapper : Nancy.DefaultNancyBootstrapper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ApplicationStartup(TinyIoCContainer container, Nancy.Bootstrapper.IPipelines pipelines)
        { 
            // The default startup runs first, and the changes below are layered on top of it.
            base.ApplicationStartup(container, pipelines);

            // With the debug tool off, the diagnostics hook is removed from the pipelines; with it
            // on, request tracing is enabled instead.
            if (!GlobalConfig.WebHost.Config.EnableDebugTool)
            {
                DiagnosticsHook.Disable(pipelines);
            }
            else
            {
                StaticConfiguration.EnableRequestTracing = true;
            }

            // Setting the cap to int.MaxValue means large payloads are never rejected for length
            // during serialisation.
            JsonSettings.MaxJsonLength = int.MaxValue;
            JsonSettings.PrimitiveConverters.Add(new DownloadStateConverter());

            // Every view name resolves under ./html/view, so "index" becomes "./html/view/index".
            Conventions.ViewLocationConventions.Add((viewName, model, context) => "./html/view/" + viewName);
            StaticConfiguration.Caching.EnableRuntimeViewUpdates = true;

            // Request paths starting /image and /js are served from ./html/image and ./html/js
            // respectively.
            Conventions.StaticContentsConventions.Add(
                StaticContentConventionBuilder.AddDirectory("/image", "./html/image"));
            Conventions.StaticContentsConventions.Add(
                StaticContentConventionBuilder.AddDirectory("/js", "./html/js"));

            #region 记录最后调用时间
            // This runs at the end of the after-request pipeline, so ctx.Response already exists
            // when the headers are added.
            pipelines.AfterRequest.AddItemToEndOfPipeline(ctx => 
            {
                ctx.Response.WithHeader("Access-Control-Allow-Methods", "*")
                    .WithHeader("Access-Control-Allow-Origin", "*")
                    .WithHeader("Access-Control-Allow-Headers", "*");
                Logger.Info(string.Format("API Access: {0}, {1}", ctx.Request.Method, ctx.Request.Path));
                // Uses local clock time, overwritten on every request, so it only ever holds the
                // most recent access.
                FileStorage.HostController.LastAccessTime = DateTime.Now;
            });
            #endregion

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ConfigureRequestContainer(TinyIoCContainer container, NancyContext context)
        {
            base.ConfigureRequestContainer(container, context);
            // Registered per request, so each request's container resolves IUserMapper to a new
            // UserDatabase mapping.
            container.Register<IUserMapper, UserDatabase>();
        }

        protected override DiagnosticsConfiguration DiagnosticsConfiguration {
            get {
                // A path and password are set only when the debug tool is enabled; otherwise a
                // default configuration is returned.
                if (GlobalConfig.WebHost.Config.EnableDebugTool)
                {
                    return new DiagnosticsConfiguration()
                    {
                        Path = "/debug/Nancy/logs",
                        Password = GlobalConfig.WebHost.Config.DebugToolPassword
                    };
                }
                else
                {
                    return new DiagnosticsConfiguration();
                }
            }
        }
    }
}
