/*
 * Handles the search side of the third-party comment window. SearchAction queries the chosen
 * provider, or every provider in parallel, and turns the results into display items. It then hands
 * them to the SelectedProvider setter for filtering. ShowCollectionsAction expands a collection
 * result into its sub-results, and AddResultToList toggles a result's URL in UrlList. UrlList is
 * the shared record of what is already chosen, and the searches set IsIdle to false while they
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Zensatec.Provider;
using FirstFloor.ModernUI;
using Torlatro.Log;
using Torlatro.EventService;
using Torlatro.EventService.Event;

namespace PeldeRen.Client.AppWindow.ThirdParty
{
    partial class ThirdPartyWindowViewModel
    {
        /// <summary>
        /// Runs from SearchCommand and once from the constructor. Because it is async void, callers
        /// cannot await it, so busy state is shown through IsIdle. obj must be non-null because
        /// ToString is called on it.
        /// </summary>
        private async void SearchAction(object obj)
        {
            string searchText = obj.ToString();
            if (string.IsNullOrWhiteSpace(searchText))
            {
                return;
            }

            CurrentProgress = 1;
            TotalProgress = 1;
            IsIdle = false;


            List<Task<SearchResult[]>> searchTasks = new List<Task<SearchResult[]>>();
            List<DisplaySearchResult> searchResults = new List<DisplaySearchResult>();

            // Each search runs through Task.Run, so a provider that throws before returning its
            // task (5dm's Search) ends in a faulted task that the loop below logs and skips.
            if (SelectedProvider.CommentProvider == null)
            {
                // An entry without a CommentProvider is the catch-all entry, so every provider
                // that has one is searched at once.
                searchTasks.AddRange(ProviderList.Where(p => p.CommentProvider != null).
                    Select(p => Task.Run(() => p.CommentProvider.Search(new SearchConditions()
                    { Keyword = searchText }))));
            }
            else
            {
                var provider = SelectedProvider.CommentProvider;
                searchTasks.Add(Task.Run(() => provider.Search(new SearchConditions()
                { Keyword = searchText })));
            }

            // WhenAll rethrows only one failure. The loop below still checks each task on its own,
            // so providers that succeeded still contribute results when others fail.
            try
            {
                await Task.WhenAll(searchTasks);
            }
            catch (Exception ex)
            {
                Logger.Warning(ex);
            }

            foreach (Task<SearchResult[]> t in searchTasks)
            {
                // Canceled tasks carry no Exception, so only faulted ones log inner exceptions;
                // both kinds are skipped.
                if (t.Status == System.Threading.Tasks.TaskStatus.Faulted ||
                    t.Status == System.Threading.Tasks.TaskStatus.Canceled)
                {
                    if (t.Exception != null)
                    {
                        t.Exception.InnerExceptions.ToList().ForEach(ex => Logger.Warning(ex));
                    }
                    continue;
                }

                // IsAdded is checked against UrlList at this moment, so each result's toggle
                // starts in its current state.
                t.Result.ToList().ForEach(sr => searchResults.Add(new DisplaySearchResult
                {
                    Url = sr.Url,
                    Title = sr.Title,
                    ImageUrl = sr.ImageUrl,
                    CommentCount = sr.CommentCount,
                    Details = sr.Details,
                    Provider = sr.Provider,
                    SortOrder = sr.SortOrder,
                    IsCollection = sr.IsCollection,
                    CustomData = sr.CustomData,
                    IsAdded = CheckAddedItem(sr.Url)
                }));


            }

            // Sorts ascending by SortOrder. For example, orders 3 and 1 give 3 - 1 = 2, so the
            // order-1 result comes first.
            searchResults.Sort((a, b) => a.SortOrder - b.SortOrder);
            DisplayResultList.Clear();
            // ResultList must be replaced before the next line, because the SelectedProvider
            // setter rebuilds DisplayResultList from it.
            ResultList = searchResults;
            // Assigning the same provider runs its setter again, which filters ResultList to that
            // provider and publishes DisplayResultList.
            SelectedProvider = SelectedProvider;
            IsIdle = true;
        }

        /// <summary>
        /// A NeedLoginException is only logged, while any other failure also shows an error message
        /// box. In both cases IsIdle is set back to true afterwards.
        /// </summary>
        private async void ShowCollectionsAction(object obj)
        {
            if (!(obj is DisplaySearchResult dsr))
            {
                return;
            }

            CurrentProgress = 0;
            TotalProgress = 1;
            IsIdle = false;

            try
            {
                var items = await ThirdPartyManager.GetSubResults(dsr);
                if (!items.Any())
                {
                    await Torlatro.EventService.EventBaseExtension.Invoke<MessageBoxEvent>(
                    new MessageBoxEvent("搜索返回空值", "弹弹Play", MessageBoxButton.OK));
                }
                else
                {
                    ShowCollectionResults(items);
                }


            }
            catch (NeedLoginException ex)
            {
                Torlatro.Log.Logger.Warning(ex);
            }
            catch (Exception ex)
            {
                Torlatro.Log.Logger.Warning(ex);
                await Torlatro.EventService.EventBaseExtension.Invoke<MessageBoxEvent>(
                    new MessageBoxEvent("发起搜索过程中出现异常：" + Environment.NewLine +
                                        "请稍后再试", "弹弹Play", MessageBoxButton.OK));
            }
            IsIdle = true;
        }
        /// <summary>
        /// 弹层集合展示
        /// </summary>
        private void ShowCollectionResults(IEnumerable<SearchResult> result)
        {
            // A single sub-result is added straight away. With several, CollectionWindow receives
            // the empty rris list, and whatever the list holds after the modal dialog closes is
            // added.
            CurrentProgress = 1;
            var rris = new List<DisplayRelatedItem>();
            var results = result as SearchResult[] ?? result.ToArray();
            if (results.Length == 1)
            {
                rris.Add(results[0].ToDisplayRelatedItem());
            }
            else
            {
                var collectionWindow = new CollectionWindow(results, rris);
                collectionWindow.ShowDialogEx();
            }

            rris.ForEach(AddToUrlList);
        }

        /// <summary>
        /// Duplicates are detected through DisplayRelatedItem's own equality via Contains, unlike
        /// AddResultToList, which compares URLs ignoring case.
        /// </summary>
        private void AddToUrlList(DisplayRelatedItem item)
        {
            if (!UrlList.Contains(item))
            {
                UrlList.Add(item);
            }
        }

        /// <summary>
        /// Toggles a search result. If UrlList has an item with the same URL (case-insensitive,
        /// current culture), the first such item is removed; otherwise a new item is added. IsAdded
        /// mirrors the outcome.
        /// </summary>
        private void AddResultToList(object obj)
        {
            DisplaySearchResult searchResult = obj as DisplaySearchResult;
            if (searchResult == null)
            {
                return;
            }
            if (UrlList.Any(dri =>
                dri.Url.Equals(searchResult.Url, StringComparison.CurrentCultureIgnoreCase)))
            {
                UrlList.Remove(UrlList.First(dri =>
                       dri.Url.Equals(searchResult.Url, StringComparison.CurrentCultureIgnoreCase)));
                searchResult.IsAdded = false;
            }
            else
            {
                UrlList.Add(new DisplayRelatedItem
                {
                    Provider = ThirdPartyManager.GetProvider(searchResult.Url, true).DisplayName,
                    Title = searchResult.Title,
                    Url = searchResult.Url
                });
                searchResult.IsAdded = true;
            }

        }


    }
}
