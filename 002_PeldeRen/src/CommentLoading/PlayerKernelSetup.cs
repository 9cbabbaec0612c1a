/*
 * Chooses and configures the video player kernel from the video configuration flags, tears that
 * kernel down again, and loads a directory's comment files into one shared list. Each async step
 * is a struct implementing IAsyncStateMachine with the same State convention: -1 while running or
 * not yet started, 0 while suspended on its stored awaiter, and -2 once the builder has a result
 * or exception. The builder calls MoveNext again when an awaited task completes.
 * DirectoryLoadContext creates one CommentFileLoader per file. The loaders run on the thread pool
 * and append to the context's list under a lock.
 */
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Player;
using Torlatro.DmEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace CommentLoading
{
    partial class LoadManager:Torlatro.Injection.GeneralInjected, Zensatec.ClientModel.ILoadManager
    {
        /// <summary>
        /// Selects the player kernel, copies the initialization settings onto it, then awaits a
        /// secondary initialization and returns that call's bool as the task result.
        /// </summary>
        private struct KernelSetupStateMachine : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder<bool> Builder;

            public LoadManager Owner;

            /// <summary>
            /// Holds the incomplete awaiter between suspending in state 0 and resuming, so the
            /// resumed MoveNext can read its result.
            /// </summary>
            private TaskAwaiter<bool> pendingAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                // State is copied first because MoveNext runs once on the first call and again on
                // resumption, and the two paths differ.
                int state = State;
                LoadManager owner = Owner;
                bool result;
                try
                {
                    TaskAwaiter<bool> awaiter;
                    if (state == 0)
                    {
                        awaiter = pendingAwaiter;
                        // The stored awaiter is cleared so the state machine no longer references
                        // the finished task once it has taken it back.
                        pendingAwaiter = default(TaskAwaiter<bool>);
                        State = -1;
                    }
                    else
                    {
                        // Every enabled flag is logged on its own, so several kernels can appear
                        // in the trace even though only one is chosen below.
                        if (GlobalConfig.Video.Config.UseVlcKernel)
                        {
                            Trace.WriteLine(GetResourceString(89234) + (GlobalConfig.Video.Config.EnableVlcKernel2 ? GetResourceString(89258) : GetResourceString(13104)));
                            Torlatro.Log.Logger.Info(GetResourceString(89264) + (GlobalConfig.Video.Config.EnableVlcKernel2 ? GetResourceString(48598) : ""));
                        }
                        if (GlobalConfig.Video.Config.UseWmpKernel)
                        {
                            Trace.WriteLine(GetResourceString(89330));
                            Torlatro.Log.Logger.Info(GetResourceString(89354));
                        }
                        if (GlobalConfig.Video.Config.UseVmr9Kernel)
                        {
                            Trace.WriteLine(GetResourceString(89420));
                            Torlatro.Log.Logger.Info(GetResourceString(89446));
                        }
                        if (GlobalConfig.Video.Config.UseEvrKernel)
                        {
                            Trace.WriteLine(GetResourceString(89514));
                            Torlatro.Log.Logger.Info(GetResourceString(89538));
                        }

                        // Priority is VLC, then WMP, then VMR9. For example, with both
                        // UseWmpKernel and UseEvrKernel set, the WMP kernel is chosen.
                        if (GlobalConfig.Video.Config.UseVlcKernel)
                        {
                            owner.Context.PlayerKernel = PlayerGenerator.GetPlayerKernel(GlobalConfig.Video.Config.EnableVlcKernel2 ? PlayerKernel.Vlc2 : PlayerKernel.Vlc);
                        }
                        else if (GlobalConfig.Video.Config.UseWmpKernel)
                        {
                            owner.Context.PlayerKernel = PlayerGenerator.GetPlayerKernel(PlayerKernel.Wmp);
                        }
                        else if (GlobalConfig.Video.Config.UseVmr9Kernel)
                        {
                            owner.Context.PlayerKernel = PlayerGenerator.GetPlayerKernel(PlayerKernel.Vmr9);
                        }
                        else
                        {
                            // EVR is the fallback, so a kernel is created even when no Use flag is
                            // set.
                            owner.Context.PlayerKernel = PlayerGenerator.GetPlayerKernel(PlayerKernel.Evr);
                        }

                        // These parameters are assigned before the secondary initialization
                        // starts, so it runs with the configured values.
                        owner.Context.PlayerKernel.InitializeParameter.EnableSafeMode = GlobalConfig.Video.Config.EnableSafeMode;
                        owner.Context.PlayerKernel.InitializeParameter.EnableSubtitleAutoDetection = GlobalConfig.Video.Config.EnableSubtitleAutoDetection;
                        owner.Context.PlayerKernel.InitializeParameter.SubtitleAutoDetectLevel = GlobalConfig.Video.Config.SubtitleAutoDetectLevel;
                        owner.Context.PlayerKernel.InitializeParameter.LoadVlcGlobalConfig = GlobalConfig.Video.Config.EnableVlcGlobalConfig;
                        owner.Context.PlayerKernel.InitializeParameter.EnableBFRC = GlobalConfig.Video.Config.EnableBFRC;
                        owner.Context.PlayerKernel.InitializeParameter.EnableDmitriRender = GlobalConfig.Video.Config.EnableDmitriRender;
                        owner.Context.PlayerKernel.InitializeParameter.EnableSVP = GlobalConfig.Video.Config.EnableSVP;

                        // TryInitializeKernelSecondary runs on a thread-pool thread, so the caller
                        // is not blocked while the kernel initializes.
                        awaiter = Task.Run<bool>(new Func<bool>(owner.TryInitializeKernelSecondary)).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            // State is set to 0 and the awaiter is stored before the continuation
                            // is registered. A resumption on another thread then finds them in
                            // place.
                            State = 0;
                            pendingAwaiter = awaiter;
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    // GetResult rethrows an exception from the secondary initialization, so it
                    // lands in the catch below and faults the returned task.
                    result = awaiter.GetResult();
                }
                catch (Exception e)
                {
                    // Marking the machine finished before SetException means no later MoveNext is
                    // treated as a resumption.
                    State = -2;
                    Builder.SetException(e);
                    return;
                }
                State = -2;
                Builder.SetResult(result);
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }

            /// <summary>
            /// Resource strings are looked up by numeric id at each call.
            /// </summary>
            private static string GetResourceString(int id)
            {
                return Resources2.StringResources.GetString(id);
            }
        }

        /// <summary>
        /// Awaits an event enqueued on the hub, then stops and releases the current kernel and
        /// resets the visual and match state.
        /// </summary>
        private struct EventEnqueueStateMachine : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder Builder;

            public LoadManager Owner;

            private TaskAwaiter pendingAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int state = State;
                LoadManager owner = Owner;
                try
                {
                    TaskAwaiter awaiter;
                    if (state == 0)
                    {
                        awaiter = pendingAwaiter;
                        pendingAwaiter = default(TaskAwaiter);
                        State = -1;
                    }
                    else
                    {
                        // A new empty object is passed as the event payload.
                        awaiter = Torlatro.EventService.EventHub.Enqueue<object>(GetEventMessage(21058), new object(), null).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            State = 0;
                            pendingAwaiter = awaiter;
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    // The teardown below runs only after the enqueue has completed. If it throws,
                    // the task faults and the kernel is left in place.
                    awaiter.GetResult();

                    IPlayerKernel kernel = owner.Context.PlayerKernel;
                    // The kernel may already be null, for example after an earlier teardown, so
                    // Stop is called only when one exists.
                    if (kernel != null)
                    {
                        kernel.Stop();
                    }
                    // The context reference is cleared after Stop, so no later use finds a stopped
                    // kernel.
                    owner.Context.PlayerKernel = null;
                    owner.Context.VisualItemCollection.ClearVisualDmItems();
                    // MatchType is reset together with the visual items, so no match state from
                    // the old kernel remains.
                    owner.Context.MatchType = MatchType.MatchNone;
                }
                catch (Exception e)
                {
                    State = -2;
                    Builder.SetException(e);
                    return;
                }
                State = -2;
                Builder.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }

            private static string GetEventMessage(int id)
            {
                return Resources2.StringResources.GetString(id);
            }
        }

        /// <summary>
        /// Holds the per-directory state shared by every file loader: the owner, the video path to
        /// match against, and the list that receives all parsed comments.
        /// </summary>
        private sealed class DirectoryLoadContext
        {
            public LoadManager Owner;

            public string videoFilePath;

            /// <summary>
            /// This list is written from several thread-pool loaders at once, and every write locks
            /// on the list itself.
            /// </summary>
            public List<Torlatro.DmEngine.DmItem> commentsFromXml;

            internal bool MatchesVideoFile(string fileInDir)
            {
                // The arguments are passed as the file in the directory, then the video path,
                // which is the order IsRelatedFile receives them in.
                return Owner.IsRelatedFile(fileInDir, videoFilePath);
            }

            internal Task LoadCommentsAsync(string filePath)
            {
                // Each file gets its own loader instance, so parallel loads never share a
                // filePath.
                CommentFileLoader loader = new CommentFileLoader();
                loader.Owner = this;
                loader.filePath = filePath;
                // Task.Run with a Func<Task> returns a task that completes only when the inner
                // load finishes, not when it first suspends.
                return Task.Run(new Func<Task>(loader.ExecuteLoadAsync));
            }
        }

        private sealed partial class CommentFileLoader
        {
            public string filePath;

            public LoadManager.DirectoryLoadContext Owner;

            /// <summary>
            /// Starts the load state machine and returns its builder's task.
            /// </summary>
            internal Task ExecuteLoadAsync()
            {
                LoadTaskStateMachine stateMachine = default(LoadTaskStateMachine);
                stateMachine.Builder = AsyncTaskMethodBuilder.Create();
                stateMachine.Owner = this;
                stateMachine.State = -1;
                // Start runs MoveNext synchronously on this thread until the first incomplete
                // await or the end.
                stateMachine.Builder.Start(ref stateMachine);
                return stateMachine.Builder.Task;
            }

            private partial struct LoadTaskStateMachine : IAsyncStateMachine
            {
                public int State;

                public AsyncTaskMethodBuilder Builder;

                /// <summary>
                /// Typed as object and cast back to CommentFileLoader at the start of every
                /// MoveNext.
                /// </summary>
                public object Owner;

                /// <summary>
                /// Keeps the file's DmGroup across a suspension, and is cast back once parsing
                /// completes.
                /// </summary>
                private object GroupHolder;

                private TaskAwaiter<List<DmItem>> Awaiter;

                /// <summary>
                /// Parses one comment file with the provider that takes it and adds its comments,
                /// grouped under the file, to the directory's list; files no provider takes are skipped.
                /// </summary>
                void IAsyncStateMachine.MoveNext()
                {
                    int state = State;
                    CommentFileLoader owner = (CommentFileLoader)Owner;
                    try
                    {
                        TaskAwaiter<List<DmItem>> awaiter;
                        if (state == 0)
                        {
                            awaiter = Awaiter;
                            Awaiter = default(TaskAwaiter<List<DmItem>>);
                            State = -1;
                        }
                        else
                        {
                            Zensatec.Provider.ICommentProvider provider = owner.Owner.Owner.ThirdPartyManager.GetProvider(owner.filePath, true);
                            // With no provider, the task completes successfully and nothing is
                            // added for this file.
                            if (provider == null)
                            {
                                State = -2;
                                Builder.SetResult();
                                return;
                            }
                            // The group is built from the full path, 0f and the file name, and is
                            // created before parsing so it survives a suspension.
                            GroupHolder = new DmGroup(owner.filePath, 0f, System.IO.Path.GetFileName(owner.filePath));
                            // Providers that read local files get the path; others get the whole text.
                            awaiter = (provider is Zensatec.Provider.ILocalCommentFileProvider localParser
                                ? localParser.ParseLocalFile(owner.filePath)
                                : provider.ParseInputString(System.IO.File.ReadAllText(owner.filePath))).GetAwaiter();
                            if (!awaiter.IsCompleted)
                            {
                                State = 0;
                                Awaiter = awaiter;
                                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                return;
                            }
                        }
                        // A file the provider cannot parse gives null: no comments from it.
                        List<DmItem> comments = awaiter.GetResult() ?? new List<DmItem>();
                        DmGroup group = (DmGroup)GroupHolder;
                        // Every comment from this file is tagged with the same group, which keeps
                        // files apart in the merged list.
                        comments.ForEach(c => c.Group = group);
                        // Files load in parallel, so the shared list is locked while adding.
                        lock (owner.Owner.commentsFromXml)
                        {
                            owner.Owner.commentsFromXml.AddRange(comments);
                        }
                    }
                    catch (Exception e)
                    {
                        // A read or parse failure faults only this file's task. Other loaders keep
                        // running and their comments are still added.
                        State = -2;
                        Builder.SetException(e);
                        return;
                    }
                    State = -2;
                    Builder.SetResult();
                }

                void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
                {
                    Builder.SetStateMachine(stateMachine);
                }
            }
        }
    }
}
