/*
 * Play history wrappers. Reading passes an optional from/to time range as query values, and adding
 * sends the record as the body.
 */
using System;
using System.Threading.Tasks;
using IO.Swagger.Client;
using Zensatec.Entity.Model;

namespace IO.Swagger.Api
{
    public class PlayHistoryApi : ApiClient
    {
        public PlayHistoryApi(Configuration configuration = null) : base(configuration)
        {
        }

        /// <summary>
        /// Either bound may be null; nothing here checks that "from" comes before "to".
        /// </summary>
        public Task<UserPlayHistoryResponse> PlayHistoryGetUserPlayHistoryAsync(DateTime? from, DateTime? to) =>
            CallAsync<UserPlayHistoryResponse>(new { from, to });

        public Task<UserAddPlayHistoryResponse> PlayHistoryAddPlayHistoryAsync(UserAddPlayHistoryRequest body) =>
            CallAsync<UserAddPlayHistoryResponse>(body: body);
    }
}
