/*
 * Lists the two HTTP verbs, Get and Post, that a request can be sent with.
 */
namespace Http
{
    internal enum RequestMethod
    {
        Get,
        Post
    }
}
