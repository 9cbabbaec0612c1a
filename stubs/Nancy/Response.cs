// Stand-in for Nancy's Response, HttpStatusCode, NancyContext and the response formatter
// (AsJson, AsXml, AsFile, AsText, FromStream, WithHeader).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Nancy.Json;
using Nancy.Responses;
using Nancy.Security;

namespace Nancy
{
    /// <summary>
    /// Only seven codes are named; Nancy's enum lists every standard status, so other numbers cast
    /// in through the int conversion have no name here.
    /// </summary>
    public enum HttpStatusCode
    {
        OK = 200,
        PartialContent = 206,
        SeeOther = 303,
        Unauthorized = 401,
        NotFound = 404,
        RequestedRangeNotSatisfiable = 416,
        InternalServerError = 500
    }

    /// <summary>
    /// Lacks the Cookies list of Nancy's Response, so no Set-Cookie header can be produced through
    /// it.
    /// </summary>
    public class Response : IDisposable
    {
        public Response()
        {
            StatusCode = HttpStatusCode.OK;
            ContentType = "text/html";
            Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Contents = stream => { };
        }

        public HttpStatusCode StatusCode { get; set; }

        public string ContentType { get; set; }

        public IDictionary<string, string> Headers { get; set; }

        /// <summary>Writes the body; called once, after the status and headers are sent.</summary>
        public Action<Stream> Contents { get; set; }

        protected internal static Action<Stream> GetStringContents(string contents)
        {
            return stream =>
            {
                var bytes = Encoding.UTF8.GetBytes(contents);
                stream.Write(bytes, 0, bytes.Length);
            };
        }

        public static implicit operator Response(HttpStatusCode statusCode)
        {
            return new Response { StatusCode = statusCode };
        }

        public static implicit operator Response(int statusCode)
        {
            return new Response { StatusCode = (HttpStatusCode)statusCode };
        }

        public static implicit operator Response(string contents)
        {
            return new Response { ContentType = "text/html; charset=utf-8", Contents = GetStringContents(contents) };
        }

        /// <summary>Called after the body is written.</summary>
        public virtual void Dispose()
        {
        }
    }

    /// <summary>
    /// Lacks Nancy's Items dictionary and Parameters; here it carries only the request, response,
    /// user and the engine that renders views.
    /// </summary>
    public class NancyContext
    {
        public Request Request { get; set; }

        public Response Response { get; set; }

        public IUserIdentity CurrentUser { get; set; }

        internal NancyEngine Engine;
    }

    /// <summary>
    /// Only WithHeader is provided; Nancy also has extensions such as WithCookie, WithContentType
    /// and WithStatusCode.
    /// </summary>
    public static class ResponseExtensions
    {
        public static Response WithHeader(this Response response, string header, string value)
        {
            response.Headers[header] = value;
            return response;
        }
    }

    /// <summary>
    /// Exposes only Context; Nancy's IResponseFormatter also gives RootPath and the serializers.
    /// </summary>
    public interface IResponseFormatter
    {
        NancyContext Context { get; }
    }

    internal sealed class DefaultResponseFormatter : IResponseFormatter
    {
        public DefaultResponseFormatter(NancyContext context)
        {
            Context = context;
        }

        public NancyContext Context { get; }
    }

    public static class FormatterExtensions
    {
        /// <summary>JSON with camel-cased names and the converters in JsonSettings.</summary>
        public static Response AsJson<TModel>(this IResponseFormatter formatter, TModel model, HttpStatusCode statusCode = HttpStatusCode.OK)
        {
            var json = new JavaScriptSerializer().Serialize(model);
            return new Response { StatusCode = statusCode, ContentType = "application/json; charset=utf-8", Contents = Response.GetStringContents(json) };
        }

        public static Response AsXml<TModel>(this IResponseFormatter formatter, TModel model)
        {
            var buffer = new MemoryStream();
            new XmlSerializer(model == null ? typeof(TModel) : model.GetType()).Serialize(buffer, model);
            var bytes = buffer.ToArray();
            return new Response { ContentType = "application/xml", Contents = stream => stream.Write(bytes, 0, bytes.Length) };
        }

        public static Response AsFile(this IResponseFormatter formatter, string applicationRelativeFilePath)
        {
            return new GenericFileResponse(applicationRelativeFilePath);
        }

        public static Response AsFile(this IResponseFormatter formatter, string applicationRelativeFilePath, string contentType)
        {
            return new GenericFileResponse(applicationRelativeFilePath, contentType);
        }

        public static Response AsText(this IResponseFormatter formatter, string contents, string contentType)
        {
            return new Response { ContentType = contentType, Contents = Response.GetStringContents(contents) };
        }

        public static Response FromStream(this IResponseFormatter formatter, Stream stream, string contentType)
        {
            return new Response
            {
                ContentType = contentType,
                Contents = output =>
                {
                    using (stream)
                    {
                        stream.CopyTo(output);
                    }
                }
            };
        }
    }
}
