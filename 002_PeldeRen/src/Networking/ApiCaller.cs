/*
 * Produces the URL of a signed GET request whose parts are the configured full address and a
 * looked-up resource string with the argument appended.
 */
namespace Networking
{
    using global::Configuration;
    using global::Http;
    using global::RequestBuilding;
    using global::Resources2;
    using global::Signing;

    class ApiCaller
    {
        public string ExecuteRequest(string a)
        {
            return new RequestSigner().BuildSignedRequest(new RequestBuilder(RequestMethod.Get).SetUrlParts((string)ConfigStrings.FullAddress, StringResources.GetString(42142) + a)).BuildUrl();
        }
    }
}
