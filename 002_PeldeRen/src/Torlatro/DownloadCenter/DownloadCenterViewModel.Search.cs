using Torlatro.Injection.ModernUI;
using System;

namespace Torlatro.DownloadCenter
{
    public partial class DownloadCenterViewModel : InjectedNotifyPropertyChanged
    {
        private bool MatchesSearch(TaskItem task)
        {
            // Null, empty or whitespace-only search text shows every task rather than hiding all
            // of them.
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                return true;
            }

            var text = SearchText.Trim();

            // Culture-aware case-insensitive substring test, so "mix" matches "Summer Mix".
            return task.Title.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
