/*
 * Marks a failed resolve; it carries no message or inner exception.
 */
using System;

namespace ResolverErrors
{
    class ResolveFailedException: Exception
    {
        public ResolveFailedException()
        {
        }
    }
}
