/*
 * Holds one account's id, username and password as bindable state. Each setter stores the value
 * and then calls OnPropertyChanged with the property's name. The constructor runs a warm-up call
 * before the object is used.
 */
using System;
using System.Runtime.CompilerServices;
using FirstFloor.ModernUI.Presentation;

namespace UserAccounts
{
    internal partial class UserAccount : NotifyPropertyChanged
    {
        private Guid id;

        /// <summary>
        /// The Username setter stores a string here and the getter casts it back, so an unset field
        /// reads as null.
        /// </summary>
        private object username;

        private object password;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UserAccount()
        {
            // Runs on every construction, before any object initializer sets properties.
            Account.Startup.Bootstrapper2.Warmup();
        }

        public Guid Id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.id;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.id = value;
                // The name string must match the property name exactly for bound listeners to
                // match the change.
                this.OnPropertyChanged("Id");
            }
        }

        public string Username
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (string)this.username;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.username = value;
                this.OnPropertyChanged("Username");
            }
        }

        public string Password
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (string)this.password;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Assigning before notifying lets handlers read the new value.
                this.password = value;
                this.OnPropertyChanged("Password");
            }
        }
    }
}
