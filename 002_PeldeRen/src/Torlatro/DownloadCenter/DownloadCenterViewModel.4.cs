using Torlatro.Injection.ModernUI;
using System;

namespace Torlatro.DownloadCenter
{
    public partial class DownloadCenterViewModel : InjectedNotifyPropertyChanged
    {
        private bool MatchesSearch(TaskItem task)
        {
            // Null, empty or whitespace-only search text hides every task rather than showing all
            // of them.
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                return false;
            }

            var text = SearchText.Trim();

            // Culture-aware case-insensitive substring test, so "mix" matches "Summer Mix".
            return task.Title.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
