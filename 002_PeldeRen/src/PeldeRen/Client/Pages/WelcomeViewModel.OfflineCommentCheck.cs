/*
 * Sets HasOfflineComment to the awaited result of SendCommentCacheAccessor.HasAnyCache().
 */
using System.Threading.Tasks;
using Torlatro.Injection.ModernUI;

namespace PeldeRen.Client.Pages
{
    public partial class WelcomeViewModel : InjectedNotifyPropertyChanged
    {
        async Task CheckOfflineComment()
        {
            // The flag keeps its previous value until the asynchronous check completes.
            HasOfflineComment = await SendCommentCacheAccessor.HasAnyCache();
        }
    }
}
