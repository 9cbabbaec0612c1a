/*
 * Loads one media source as a resumable asynchronous state machine. It saves the current state
 * first, then picks one of four initialization paths from the form of filePath. On every path
 * except the big-screen one, it then matches the source, fetches comment items, processes them,
 * fills the visual item collection, applies filters and, for file loads, records the last-played
 * file. Before each await it stores the awaiter in a field of matching type and a resume point in
 * State, so Builder can re-enter MoveNext and jump back into the loop. Progress rises from 0 to
 * 100 through owner.Progress, and status text goes through changeTextAction. TRACE is defined so
 * the Trace.WriteLine calls below are compiled in.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;
using Torlatro.DmEngine;
using Torlatro.Injection;

namespace CommentLoading {
	
	internal partial class LoadManager : Torlatro.Injection.GeneralInjected, Zensatec.ClientModel.ILoadManager
	{
		private partial struct DynamicCallSites : IAsyncStateMachine
		{
			/// <summary>
			/// State values 0 to 15 are suspension points, -1 means running and -2 means finished.
			/// Any other value is treated as a fresh start.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				// These internal loop targets (16 to 19) are never stored in State, so they cannot
				// collide with the resume points 0 to 15. Reaching finishedStep ends the loop.
				const int matchStep = 16;
				const int loadDanmakuStep = 17;
				const int processDanmakuStep = 18;
				const int finishedStep = 19;

				int state = State;
				LoadManager owner = Owner;
				// Stays true unless one of the player-initialization tasks returns false.
				bool result = true;
				try {
					// Only a fresh start installs the progress callback and resets progress. A
					// resumed call skips this, so progress already reported is kept.
					if (state < 0 || state > 15) {
						owner.progressCallback = changeProgressAction;
						owner.Progress = 0;
					}
					try {
						try {
							TaskAwaiter awaiter = default(TaskAwaiter);
							TaskAwaiter<bool> successAwaiter = default(TaskAwaiter<bool>);
							TaskAwaiter<MatchResult> matchResultAwaiter = default(TaskAwaiter<MatchResult>);
							TaskAwaiter<List<DmItem>> danmakuAwaiter = default(TaskAwaiter<List<DmItem>>);
							int step = state;
							// Copies the awaiter saved before suspension into the local of the
							// same type and clears the field, so the field holds no completed
							// task. States 0, 2, 4, 6, 8 and 13 to 15 wait on a plain Task, 1, 3,
							// 5 and 7 on a bool, 9 and 10 on a MatchResult, and 11 and 12 on an
							// item list.
							switch (state) {
							case 0:
							case 2:
							case 4:
							case 6:
							case 8:
							case 13:
							case 14:
							case 15:
								awaiter = taskAwaiter;
								taskAwaiter = default(TaskAwaiter);
								break;
							case 1:
							case 3:
							case 5:
							case 7:
								successAwaiter = boolAwaiter;
								boolAwaiter = default(TaskAwaiter<bool>);
								break;
							case 9:
							case 10:
								matchResultAwaiter = matchAwaiter;
								matchAwaiter = default(TaskAwaiter<MatchResult>);
								break;
							case 11:
							case 12:
								danmakuAwaiter = itemsAwaiter;
								itemsAwaiter = default(TaskAwaiter<List<DmItem>>);
								break;
							default:
								step = -1;
								break;
							}
							// Marks the machine as running again, so the finally block sees state
							// below zero unless a later step suspends.
							if (step >= 0) {
								state = State = -1;
							}

							// A step whose task has already finished falls straight through to the
							// next step without returning. Otherwise it saves State and its
							// awaiter, registers with Builder and returns, and the next MoveNext
							// resumes at that step.
							while (step != finishedStep) {
								switch (step) {
								case -1:
									LogInfo(GetResourceString(88040));
									changeTextAction((string)GetResourceString(88120));
									awaiter = GetTaskAwaiter(owner.SaveAsync());
									if (!awaiter.IsCompleted) {
										state = State = 0;
										taskAwaiter = awaiter;
										// State and the awaiter field must be set before
										// AwaitUnsafeOnCompleted, because the continuation may run
										// MoveNext at once and reads both.
										Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
										return;
									}
									step = 0;
									break;
								case 0:
									awaiter.GetResult();
									// Forces a full collection after the save and before the new
									// source is opened.
									CollectGarbage();
									owner.Progress = 10;
									// The checks run in this order, so a path matching several
									// tests takes the first match. For example, a URI that is both
									// big-screen and a net file goes down the big-screen branch. A
									// filePath that is not a valid URI throws here and is handled
									// by the catch blocks below.
									if (IsBigScreenUri(new Uri(filePath))) {
										TraceWriteLine(ConcatStrings(GetResourceString(88142), filePath));
										ClearVisualDmItems(GetVisualItemCollection(owner.Context));
										successAwaiter = owner.PrepareBigScreenAsync().GetAwaiter();
										if (!successAwaiter.IsCompleted) {
											state = State = 1;
											boolAwaiter = successAwaiter;
											Builder.AwaitUnsafeOnCompleted(ref successAwaiter, ref this);
											return;
										}
										// The big-screen path ends after the network stream opens
										// (step 2 goes straight to finishedStep). It skips
										// matching, comment loading and filtering.
										step = 1;
									} else if (IsLocalVideoServer(new Uri(filePath))) {
										TraceWriteLine(ConcatStrings(GetResourceString(88142), filePath));
										successAwaiter = owner.InitializePlayerAsync(true).GetAwaiter();
										if (!successAwaiter.IsCompleted) {
											state = State = 3;
											boolAwaiter = successAwaiter;
											Builder.AwaitUnsafeOnCompleted(ref successAwaiter, ref this);
											return;
										}
										step = 3;
									} else if (IsNetFile(new Uri(filePath))) {
										TraceWriteLine(ConcatStrings(GetResourceString(88142), filePath));
										ClearVisualDmItems(GetVisualItemCollection(owner.Context));
										successAwaiter = owner.InitializePlayerAsync(true).GetAwaiter();
										if (!successAwaiter.IsCompleted) {
											state = State = 5;
											boolAwaiter = successAwaiter;
											Builder.AwaitUnsafeOnCompleted(ref successAwaiter, ref this);
											return;
										}
										step = 5;
									} else {
										// Only the file name, not the full path, is traced for
										// local files.
										TraceWriteLine(ConcatStrings(GetResourceString(88142), GetFileNameOnly(filePath)));
										successAwaiter = owner.InitializeLocalPlayerAsync().GetAwaiter();
										if (!successAwaiter.IsCompleted) {
											state = State = 7;
											boolAwaiter = successAwaiter;
											Builder.AwaitUnsafeOnCompleted(ref successAwaiter, ref this);
											return;
										}
										step = 7;
									}
									break;
								case 1:
									// A false result from initialization ends the load with result
									// false. The finally block still sets progress to 100 and
									// detaches the callback.
									if (!successAwaiter.GetResult()) {
										result = false;
										step = finishedStep;
										break;
									}
									owner.Progress = 50;
									// The stream is opened on the thread pool through Task.Run, so
									// the synchronous method does not run on the calling thread.
									awaiter = GetTaskAwaiter(RunTask(new Action(owner.OpenNetworkStream)));
									if (!awaiter.IsCompleted) {
										state = State = 2;
										taskAwaiter = awaiter;
										Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
										return;
									}
									step = 2;
									break;
								case 2:
									awaiter.GetResult();
									step = finishedStep;
									break;
								case 3:
									if (!successAwaiter.GetResult()) {
										result = false;
										step = finishedStep;
										break;
									}
									owner.Progress = 20;
									SetCurrentUri(owner.Context, new Uri(filePath));
									// The file information is derived from the URI just stored, so
									// these two calls must stay in this order.
									SetCurrentFile(owner.Context, owner.GetFileInformation((Uri)GetCurrentUri(owner.Context)));
									awaiter = GetTaskAwaiter(RunTask(new Action(owner.OpenNetworkStreamRetry)));
									if (!awaiter.IsCompleted) {
										state = State = 4;
										taskAwaiter = awaiter;
										Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
										return;
									}
									step = 4;
									break;
								case 4:
									awaiter.GetResult();
									step = matchStep;
									break;
								case 5:
									if (!successAwaiter.GetResult()) {
										result = false;
										step = finishedStep;
										break;
									}
									owner.Progress = 50;
									SetCurrentUri(owner.Context, new Uri(filePath));
									// A network file has no FileInformation, so CurrentFile is
									// cleared.
									SetCurrentFile(owner.Context, null);
									awaiter = GetTaskAwaiter(RunTask(new Action(owner.OpenNetworkStreamFallback)));
									if (!awaiter.IsCompleted) {
										state = State = 6;
										taskAwaiter = awaiter;
										Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
										return;
									}
									step = 6;
									break;
								case 6:
									awaiter.GetResult();
									step = matchStep;
									break;
								case 7:
									if (!successAwaiter.GetResult()) {
										result = false;
										step = finishedStep;
										break;
									}
									owner.Progress = 20;
									// A local file gets a new FileInformation that carries only
									// its path, and CurrentUri is cleared.
									IContext context = owner.Context;
									FileInformation fileInformation = new FileInformation();
									SetFilePath(fileInformation, filePath);
									SetCurrentFile(context, fileInformation);
									SetCurrentUri(owner.Context, null);
									LogInfo(GetResourceString(88156));
									awaiter = GetTaskAwaiter(RunTask(new Action(owner.LoadCurrentFile)));
									if (!awaiter.IsCompleted) {
										state = State = 8;
										taskAwaiter = awaiter;
										Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
										return;
									}
									step = 8;
									break;
								case 8:
									awaiter.GetResult();
									step = matchStep;
									break;
								// The three non-big-screen paths meet here. loadType is kept in a
								// field because it is read again after later suspensions.
								case matchStep:
									owner.Progress = 35;
									LogInfo(GetResourceString(88190));
									changeTextAction((string)GetResourceString(88224));
									loadType = GetLoadType(owner.Context);
									switch (loadType) {
									case LoadType.File:
										// The context is captured before the await, so the match
										// result is written to the context that was current when
										// the match started.
										context3 = owner.Context;
										matchResultAwaiter = owner.Match((FileInformation)GetCurrentFile(owner.Context), owner.matchContext, false).GetAwaiter();
										if (!matchResultAwaiter.IsCompleted) {
											state = State = 9;
											matchAwaiter = matchResultAwaiter;
											Builder.AwaitUnsafeOnCompleted(ref matchResultAwaiter, ref this);
											return;
										}
										step = 9;
										break;
									case LoadType.Network:
										context3 = owner.Context;
										matchResultAwaiter = owner.MatchUrl((Uri)GetCurrentUri(owner.Context)).GetAwaiter();
										if (!matchResultAwaiter.IsCompleted) {
											state = State = 10;
											matchAwaiter = matchResultAwaiter;
											Builder.AwaitUnsafeOnCompleted(ref matchResultAwaiter, ref this);
											return;
										}
										step = 10;
										break;
									default:
										// Any other load type throws. The handlers below show and
										// log the error.
										throw new ArgumentOutOfRangeException((string)GetResourceString(88248), (string)GetResourceString(88274));
									}
									break;
								case 9:
								case 10:
									SetCurrentMatch(context3, matchResultAwaiter.GetResult());
									// Releases the captured context once the match result is
									// stored.
									context3 = null;
									step = loadDanmakuStep;
									break;
								case loadDanmakuStep:
									owner.Progress = 50;
									changeTextAction((string)GetResourceString(88320));
									switch (loadType) {
									case LoadType.File:
										// The key is a resource prefix plus the upper-cased file
										// path, so paths that differ only in letter case share an
										// entry. For example, "c:\a.mp4" and "C:\A.MP4" map to the
										// same key.
										string cacheKey = (string)ConcatStrings(GetResourceString(88334), ToUpperText(GetFilePath(GetCurrentFile(owner.Context))));
										if (ContainsCacheKey(GetDefaultCache(), cacheKey, null)) {
											// On a cache hit the fetch is skipped. The as cast
											// yields null if the cached value is not a
											// List<DmItem>.
											danmakuItems = GetCacheValue(GetDefaultCache(), cacheKey, null) as List<DmItem>;
											step = processDanmakuStep;
											break;
										}
										danmakuAwaiter = owner.GetAllCommentItems((MatchResult)GetCurrentMatch(owner.Context), (FileInformation)GetCurrentFile(owner.Context)).GetAwaiter();
										if (!danmakuAwaiter.IsCompleted) {
											state = State = 11;
											itemsAwaiter = danmakuAwaiter;
											Builder.AwaitUnsafeOnCompleted(ref danmakuAwaiter, ref this);
											return;
										}
										step = 11;
										break;
									// Network loads always fetch and never consult the cache.
									case LoadType.Network:
										danmakuAwaiter = owner.GetAllCommentItems((MatchResult)GetCurrentMatch(owner.Context), (FileInformation)GetCurrentFile(owner.Context)).GetAwaiter();
										if (!danmakuAwaiter.IsCompleted) {
											state = State = 12;
											itemsAwaiter = danmakuAwaiter;
											Builder.AwaitUnsafeOnCompleted(ref danmakuAwaiter, ref this);
											return;
										}
										step = 12;
										break;
									default:
										// Any other load type gets an empty list, so the
										// processing step always receives a list object.
										danmakuItems = new List<DmItem>(0);
										step = processDanmakuStep;
										break;
									}
									break;
								case 11:
								case 12:
									danmakuItems = danmakuAwaiter.GetResult();
									step = processDanmakuStep;
									break;
								case processDanmakuStep:
									owner.Progress = 75;
									// Items are processed before they are added to the visual
									// collection.
									awaiter = GetTaskAwaiter(owner.ProcessDanmakuAsync(danmakuItems));
									if (!awaiter.IsCompleted) {
										state = State = 13;
										taskAwaiter = awaiter;
										Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
										return;
									}
									step = 13;
									break;
								case 13:
									awaiter.GetResult();
									// Clearing before adding replaces the previous comments
									// instead of appending to them.
									ClearVisualDmItems(GetVisualItemCollection(owner.Context));
									((VisualItemCollection)GetVisualItemCollection(owner.Context)).AddDmItems(danmakuItems);
									LogInfo(ConcatStrings(GetResourceString(88348), GetCommentCount(((VisualItemCollection)GetVisualItemCollection(owner.Context)).VisualDmItems).ToString()));
									owner.Progress = 80;
									changeTextAction((string)GetResourceString(88430));
									LogInfo(ConcatStrings(GetResourceString(88452), GetCommentCount(((VisualItemCollection)GetVisualItemCollection(owner.Context)).VisualDmItems).ToString()));
									owner.Progress = 90;
									LogInfo(GetResourceString(88486));
									// Filters are applied to the visual items, which now hold the
									// newly loaded comments.
									awaiter = GetTaskAwaiter(owner.FilterManager.ApplyFilterAndSave(((VisualItemCollection)GetVisualItemCollection(owner.Context)).VisualDmItems));
									if (!awaiter.IsCompleted) {
										state = State = 14;
										taskAwaiter = awaiter;
										Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
										return;
									}
									step = 14;
									break;
								case 14:
									awaiter.GetResult();
									// Only file loads are recorded as last played, through the
									// library manager obtained from the owner.
									if (loadType == LoadType.File) {
										awaiter = GetTaskAwaiter(AddLastPlayedItem(owner.GetObject<ILibraryManager>(), GetFilePath(GetCurrentFile(owner.Context))));
										if (!awaiter.IsCompleted) {
											state = State = 15;
											taskAwaiter = awaiter;
											Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
											return;
										}
										step = 15;
										break;
									}
									// Drops the reference to the item list once it has been handed
									// to the visual collection.
									danmakuItems = null;
									step = finishedStep;
									break;
								case 15:
									awaiter.GetResult();
									danmakuItems = null;
									step = finishedStep;
									break;
								}
							}
						} catch (AggregateException ex) {
							// Each inner exception gets its own message box and log entry.
							foreach (Exception innerException in ex.InnerExceptions) {
								ShowMessageBox(ConcatStrings(GetResourceString(88520), innerException?.ToString()));
								Torlatro.Log.Logger.Error(innerException, (string)GetResourceString(88538), (string)GetResourceString(49750), 201);
							}
						} catch (Exception ex) {
							ShowMessageBox(ConcatStrings(GetResourceString(88520), ex.ToString()));
							Torlatro.Log.Logger.Error(ex, (string)GetResourceString(88538), (string)GetResourceString(49750), 207);
						}
					} finally {
						// Runs only when the machine is not suspended, so the closing steps
						// (progress 100, log entry, callback removal) happen once per load,
						// whether it succeeds, fails or throws.
						if (state < 0) {
							owner.Progress = 100;
							LogInfo(GetResourceString(88568));
							owner.progressCallback = null;
						}
					}
				} catch (Exception ex) {
					// Catches exceptions that escape the inner handlers, such as failures while
					// reporting an error, and faults the task.
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				// Completes the task with result: true unless initialization reported failure.
				Builder.SetResult(result);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				// Forwards the boxed state machine to the builder, as required by
				// IAsyncStateMachine.
				this.Builder.SetStateMachine(stateMachine);
			}

			/// <summary>
			/// The helpers below take and return object and cast inside, so an argument of the
			/// wrong type throws InvalidCastException.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetResourceString(int a)
			{
				return Resources2.StringResources.GetString(a);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void LogInfo(object a)
			{
				Torlatro.Log.Logger.Info((string)a);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static TaskAwaiter GetTaskAwaiter(object a)
			{
				// Any Task, including Task<bool> or other Task<T> results, yields a non-generic
				// awaiter whose GetResult only rethrows failures.
				return ((Task)a).GetAwaiter();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void CollectGarbage()
			{
                // Blocks until a full collection of all generations has run.
                GC.Collect();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool IsBigScreenUri(object a)
			{
				return Zensatec.Entity.ServiceEntity.MatchResultExtensions.IsBigScreenUri((Uri)a);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ConcatStrings(object a, object b)
			{
				// Plain string concatenation, in which a null operand counts as empty.
				return (string)a + (string)b;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void TraceWriteLine(object a)
			{
				Trace.WriteLine((string)a);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetVisualItemCollection(object a)
			{
				return ((IContext)a).VisualItemCollection;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void ClearVisualDmItems(object a)
			{
				((VisualItemCollection)a).ClearVisualDmItems();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object RunTask(object a)
			{
				// Queues the delegate on the thread pool and returns the running Task.
				return Task.Run((Action)a);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool IsLocalVideoServer(object a)
			{
				return MatchResultExtensions.IsLocalVideoServer((Uri)a);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetCurrentUri(object a, object b)
			{
				((IContext)a).CurrentUri = (Uri)b;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetCurrentUri(object a)
			{
				return ((IContext)a).CurrentUri;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetCurrentFile(object a, object b)
			{
				((IContext)a).CurrentFile = (FileInformation)b;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool IsNetFile(object a)
			{
				return Zensatec.Entity.ServiceEntity.MatchResultExtensions.IsNetFile((Uri)a);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetFileNameOnly(object a)
			{
				// Returns the part after the last directory separator, or the whole string if
				// there is none.
				return Path.GetFileName((string)a);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetFilePath(object a, object b)
			{
				((FileInformation)a).FilePath = (string)b;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static LoadType GetLoadType(object a)
			{
				return ((IContext)a).GetLoadType();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetCurrentFile(object a)
			{
				return ((IContext)a).CurrentFile;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetCurrentMatch(object a, object b)
			{
				((IContext)a).CurrentMatch = (MatchResult)b;
			}
		}
	}
}
