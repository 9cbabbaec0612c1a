/*
 * Holds one entry of user id, user name and coin count as plain settable properties, with no
 * validation and no derived values.
 */
namespace PeldeRen.Client.Pages.Live
{
    public class GIFTTOP
    {
        /// <summary>
        /// Backing field for uid; 0 until set.
        /// </summary>
        private int userId;

        /// <summary>
        /// Backing field for uname; stays null until set, since no default is given.
        /// </summary>
        private string userName;

        /// <summary>
        /// Backing field for coin; being an int, it cannot hold values above 2,147,483,647.
        /// </summary>
        private int coinCount;

        public int uid
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return userId;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                userId = value;
            }
        }

        public string uname
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return userName;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                userName = value;
            }
        }

        public int coin
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return coinCount;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                coinCount = value;
            }
        }
    }
}
