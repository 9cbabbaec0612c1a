/*
 * Holds a user name and a set of claim strings given once at construction and exposes them
 * read-only through IUserIdentity. Authentication code can then ask who the user is and what
 * claims they carry. Neither value can change after the constructor runs.
 */
using System.Collections.Generic;
using Nancy.Security;
using System.Runtime.CompilerServices;

namespace PeldeRen.Client.WebHost
{
    public class ClaimsPrincipal : IUserIdentity
    {
        /// <summary>
        /// We need a readonly string so we can get the username.
        /// </summary>
        private readonly string _userName;

        /// <summary>
        /// We also need an enumerable field to store the claims.
        /// </summary>
        private readonly IEnumerable<string> _claims;

        /// <summary>
        /// Store the information into the fields.
        /// </summary>
        /// <param name="userName">The user's name.</param>
        /// <param name="claims">The user's claims.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ClaimsPrincipal(string userName, IEnumerable<string> claims)
        {
            // Values are stored exactly as passed, with no null or empty check, so the getters
            // return null if null was given.
            this._userName = userName;
            // Only the reference is kept, not a copy, so later changes to the caller's collection
            // show through Claims.
            this._claims = claims;
        }

        /// <summary>
        /// Simply gets the <see cref="_userName"/>.
        /// </summary>
        public string UserName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._userName;
            }
        }

        /// <summary>
        /// Simply gets the <see cref="_claims"/>.
        /// </summary>
        public IEnumerable<string> Claims
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns the same enumerable the constructor received, so callers see any items
                // the caller has added since.
                return this._claims;
            }
        }
    }
}
