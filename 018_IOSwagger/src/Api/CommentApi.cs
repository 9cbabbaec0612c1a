/*
 * Comment endpoints exposed through ICommentApi so that callers can depend on the interface. Each
 * method forwards its arguments to CallAsync, with query values as an anonymous object.
 */
using System.Threading.Tasks;
using IO.Swagger.Client;
using Zensatec.Entity.Model;

namespace IO.Swagger.Api
{
    public interface ICommentApi
    {
        Task<CommentResponseV2> CommentGetAsyncAsync(long episodeId, long? from);
        Task<CommentResponseV2> CommentGetExtCommentAsyncAsync(string url);
        Task<SendCommentResponseV2> CommentSendCommentAsyncAsync(long episodeId, SendCommentRequest body);
    }

    public class CommentApi : ApiClient, ICommentApi
    {
        public CommentApi(Configuration configuration = null) : base(configuration)
        {
        }

        /// <summary>
        /// A null "from" is forwarded as it is.
        /// </summary>
        public Task<CommentResponseV2> CommentGetAsyncAsync(long episodeId, long? from) =>
            CallAsync<CommentResponseV2>(new { episodeId, from });

        public Task<CommentResponseV2> CommentGetExtCommentAsyncAsync(string url) =>
            CallAsync<CommentResponseV2>(new { url });

        /// <summary>
        /// The episodeId travels with the query values, while the comment request itself is the
        /// body.
        /// </summary>
        public Task<SendCommentResponseV2> CommentSendCommentAsyncAsync(long episodeId, SendCommentRequest body) =>
            CallAsync<SendCommentResponseV2>(new { episodeId }, body);
    }
}
