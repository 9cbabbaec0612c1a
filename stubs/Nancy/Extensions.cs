// Stand-in for Nancy.Extensions: redirects from a context and DistinctBy.
using System;
using System.Collections.Generic;
using Nancy.Responses;

namespace Nancy.Extensions
{
    public static class ContextExtensions
    {
        /// <summary>A 303 redirect; a leading "~" stands for the application root.</summary>
        public static Response GetRedirect(this NancyContext context, string path)
        {
            return new RedirectResponse(path.StartsWith("~") ? path.Substring(1) : path);
        }
    }

    public static class EnumerableExtensions
    {
        /// <summary>The first item of each key, in the order of the source.</summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var keys = new HashSet<TKey>();
            foreach (var item in source)
            {
                if (keys.Add(keySelector(item)))
                {
                    yield return item;
                }
            }
        }
    }
}
