/*
 * Extends SearchResult with an IsAdded flag that raises PropertyChanged on every set, even when
 * the value is unchanged.
 */
using System.ComponentModel;
using Zensatec.Provider;

namespace PeldeRen.Client.AppWindow.ThirdParty
{
    public class DisplaySearchResult : SearchResult, INotifyPropertyChanged
    {
        private bool _isAdded;

        public bool IsAdded
        {
            get { return _isAdded; }
            set
            {
                _isAdded = value;
                OnPropertyChanged("IsAdded");
            }
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no name is passed.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Copying to a local keeps the null check and the call on the same delegate, even if a
            // handler unsubscribes in between.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
