/*
 * Applies a file filter to the loaded library and rebuilds the name, duration and folder groupings
 * and the displayed file list from the same sorted result. It also starts playback loading for a
 * chosen file. Each operation runs as a hand-written async state machine whose Owner points back
 * to this view model, and both read and write the view model's shared fields. Loading reads
 * DisplayedLibraryItemsWithFilter, which only the filter step assigns, so a load reflects the
 * filter most recently applied. The load queues either the clicked file alone or the clicked file
 * together with the displayed files, depending on the search text and the selected grouping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Nancy;
using Nancy.Extensions;

using Zensatec.ClientModel.Cache;

using PeldeRen.Client.Pages.Library;

using Torlatro.EventService.Event;
using Torlatro.Injection.ModernUI;
using Torlatro.Injection;

using FirstFloor.ModernUI.Presentation;
using System.Windows.Threading;

#pragma warning disable 1591
namespace LibraryViewModels {
	internal partial class LibraryViewModel : InjectedNotifyPropertyChanged {
		/// <summary>
		/// Does all of its work synchronously in one MoveNext call, then completes the task builder
		/// with either a result or the caught exception.
		/// </summary>
		private struct ApplyFilterStateMachine: IAsyncStateMachine {
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public LibraryViewModel Owner;
			public Func<VideoFile, bool> predicate;

			void IAsyncStateMachine.MoveNext ()
			{
				LibraryViewModel _this = Owner;
				try {
					// If no library is loaded, nothing is assigned, not even currentFilter, and
					// the task still completes normally.
					if (_this.allVideoFiles != null) {
						_this.currentFilter = predicate;
						IEnumerable<VideoFile> filteredFiles = _this.allVideoFiles;
						// A null predicate means no filtering, so every file passes.
						if (_this.currentFilter != null) {
							filteredFiles = filteredFiles.Where(_this.currentFilter);
						}
						// The sort keys are the sort value, then anime id, then anime title, then
						// file path, which gives ties a fixed order.
						filteredFiles = filteredFiles
							.OrderBy(new Func<VideoFile, string>(GroupingSelectors.Instance.GetSortValue))
							.ThenBy((VideoFile vf) => GroupingSelectors.ReadAnimeId(vf))
							.ThenBy(new Func<VideoFile, string>(GroupingSelectors.Instance.GetAnimeTitle))
							.ThenBy(new Func<VideoFile, string>(GroupingSelectors.Instance.GetFilePath));
						// Filtering and sorting happen once here, so the three groupings and the
						// displayed list all come from the same snapshot.
						VideoFile[] fileArray = filteredFiles.ToArray();

						// DistinctBy keeps the first file for each name in sorted order, so that
						// file supplies the group title. For example, three files sharing one name
						// produce a single ByName item whose id is that name.
						_this.GroupingByNameList = new ObservableCollection<GroupingItem>(fileArray
							.DistinctBy((VideoFile vf) => vf.GroupingMetadata.Name)
							.OrderBy(new Func<VideoFile, string>(GroupingSelectors.Instance.GetAnimeName))
							.Select((VideoFile g) => {
								GroupingItem groupingItem = new GroupingItem();
								GroupingSelectors.SetGroupTitle(groupingItem, GroupingSelectors.ReadAnimeTitle(g));
								GroupingSelectors.SetGroupType(groupingItem, GroupingType.ByName);
								GroupingSelectors.SetGroupId(groupingItem, g.GroupingMetadata.Name);
								return groupingItem;
							}));

						// One item per distinct duration, ordered by duration and built by
						// CreateDurationGroupItem.
						_this.GroupingByDurationList = new ObservableCollection<GroupingItem>(fileArray
							.DistinctBy((VideoFile vf) => vf.GroupingMetadata.Duration)
							.OrderBy((VideoFile vf) => vf.GroupingMetadata.Duration)
							.Select(new Func<VideoFile, GroupingItem>(_this.CreateDurationGroupItem)));

						// One representative file per folder, ordered by location, is passed to
						// BuildFolderTree with a null second argument.
						_this.GroupingByFolderList = _this.BuildFolderTree(fileArray
							.DistinctBy((VideoFile vf) => vf.GroupingMetadata.Folder)
							.OrderBy(new Func<VideoFile, string>(GroupingSelectors.Instance.GetFileLocation)), null);

						_this.DisplayedLibraryItemsWithFilter = new ObservableCollection<VideoFile>(fileArray);
					}
				} catch (Exception exception) {
					// -2 marks the machine as finished on both the failure and the success paths.
					State = -2;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine (IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}

		private sealed class FolderFilter {
			public String folder;

			public FolderFilter ()
			{
				EnsureLibraryLoaded();
			}

			/// <summary>
			/// Matches when the item's Title equals the folder string. A non-GroupingItem or
			/// non-string argument makes the casts throw.
			/// </summary>
			internal Boolean MatchesFolder (FolderGroupingItem g)
			{
				return AreStringsEqual(GetGroupingItemTitle(g), folder);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void EnsureLibraryLoaded()
			{
				Account.Startup.Bootstrapper2.Warmup();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static Object GetGroupingItemTitle (Object a)
			{
				return ((GroupingItem)a).Title;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static Boolean AreStringsEqual (Object a, Object b)
			{
				// String == compares ordinally and case-sensitively, and two nulls are equal.
				return ((String)a) == (String)b;
			}
		}

		/// <summary>
		/// Runs with an AsyncVoidMethodBuilder, so callers cannot await it. States 0–2 record which
		/// load branch suspended, and -1 means running.
		/// </summary>
		private struct LoadGroupsStateMachine: IAsyncStateMachine {
			public Int32 State;
			public AsyncVoidMethodBuilder Builder;
			public Object obj;
			public LibraryViewModel Owner;
			private TaskAwaiter taskAwaiter;

			void IAsyncStateMachine.MoveNext ()
			{
				Int32 num = State;
				LibraryViewModel _this = Owner;
				try {
					TaskAwaiter awaiter;
					// Resuming after an await: the saved awaiter is taken and cleared, and all
					// three branches then finish the same way.
					if (num >= 0 && num <= 2) {
						awaiter = taskAwaiter;
						taskAwaiter = default(TaskAwaiter);
						State = -1;
					} else {
						String charPath = ((VideoFile)obj).Path;
						GroupingItem select = _this.SelectedLibraryItem;
						bool selectIsByName = select != null && select.Type == GroupingType.ByName;
						Task loadTask;
						// With a ByName selection or a non-blank search, the displayed files are
						// queued. Example: the displayed list is [a,b,c] and b is clicked, which
						// sends [a,b,c] with LoadIndex 1.
						if (selectIsByName || !String.IsNullOrWhiteSpace(_this.SearchText)) {
							List<String> tempPaths = _this.DisplayedLibraryItemsWithFilter
								.OrderBy(new Func<VideoFile, string>(GroupingSelectors.Instance.GetSortOrder))
								.Select(new Func<VideoFile, string>(GroupingSelectors.Instance.GetFileKey))
								.ToList();
							if (tempPaths.Contains(charPath)) {
								Torlatro.EventService.Event.LoadEvent loadEvent = new Torlatro.EventService.Event.LoadEvent(tempPaths.ToArray());
								loadEvent.LoadIndex = tempPaths.IndexOf(charPath);
								loadTask = Torlatro.EventService.EventBaseExtension.Invoke(loadEvent, null);
								num = 1;
							} else {
								// A file missing from the list is put first, as in [d,a,b,c], and
								// LoadIndex is left unset.
								tempPaths.Insert(0, charPath);
								loadTask = Torlatro.EventService.EventBaseExtension.Invoke(new Torlatro.EventService.Event.LoadEvent(tempPaths.ToArray()), null);
								num = 0;
							}
						} else {
							loadTask = Torlatro.EventService.EventBaseExtension.Invoke(new Torlatro.EventService.Event.LoadEvent(new String[] { charPath }), null);
							num = 2;
						}
						awaiter = loadTask.GetAwaiter();
						// Suspends only if the load has not completed yet. Otherwise it continues
						// without yielding.
						if (!awaiter.IsCompleted) {
							State = num;
							taskAwaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					// GetResult rethrows a failed load, which passes the exception to the builder.
					awaiter.GetResult();
				}
				catch (Exception ex) {
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine (IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}
	}
}
#pragma warning restore 1591
