/*
 * Holds the editable state of one auto-download rule for data binding and converts it to and from
 * the AutoDownloadRule entity. Each property setter stores the new value and then raises a change
 * notification through the inherited OnPropertyChanged, except Version, which is stored without
 * notifying. The two explicit cast operators copy the same eighteen properties field by field in
 * opposite directions. That lets a rule be loaded into a view model, edited through bindings, and
 * cast back. IsFirstItem and IsLastItem exist only on the view model: neither cast reads or writes
 * them.
 */
using System;
using Zensatec.Entity;
using FirstFloor.ModernUI.Presentation;
using Zensatec.Configuration;

namespace RuleConversion
{
        /// <summary>
        /// Change notification comes from the NotifyPropertyChanged base class. Every property
        /// below follows one pattern: a private backing field, a plain getter and a notifying
        /// setter. A property added here reaches the entity, or is filled from it, only if it is
        /// also copied in both cast operators at the end of the class.
        /// </summary>
        internal class AutoDownloadRuleViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields hold the raw values. Writing one directly skips the OnPropertyChanged
        /// call in its setter, so any binding on that property keeps showing the old value.
        /// </summary>
        private string _id;
        private bool _isEnabled;
        private string _description;
        private string _keyword;
        private string _subgroupName;
        /// <summary>
        /// SubgroupId, TypeId and StartTime are nullable. Both casts pass null through unchanged
        /// rather than putting a default in its place, so an unset subgroup survives a round trip.
        /// </summary>
        private int? _subgroupId;
        private string _typeName;
        private int? _typeId;
        private int _maxCount;
        private bool _autoStart;
        /// <summary>
        /// CreatedTime and LastDownloadTime are not nullable. An unset value reads as
        /// DateTime.MinValue, and both casts copy it as that value.
        /// </summary>
        private DateTime _createdTime;
        private DateTime _lastDownloadTime;
        private string _folder;
        private DateTime? _startTime;
        private bool _chooseNewerIfDuplicate;
        private int _limitFileSize;
        /// <summary>
        /// Version is copied by both casts, but unlike the other fields its setter never raises a
        /// change notification.
        /// </summary>
        private long _version;
        private bool _isShared;
        /// <summary>
        /// IsFirstItem and IsLastItem have no counterpart in the entity. A view model built by the
        /// cast starts with both false until a caller assigns them.
        /// </summary>
        private bool _isFirstItem;
        private bool _isLastItem;

        public string Id
        {
            // MethodImplOptions.NoInlining asks the JIT to keep this accessor as a real call
            // instead of inlining its body. The same attribute sits on every accessor and on both
            // operators.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._id;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // The setter stores and notifies on every assignment, even when the new value
                // equals the old one, because there is no equality check.
                this._id = value;
                // nameof keeps the raised property name in step with the property if it is
                // renamed, so bindings keyed on that name keep matching.
                this.OnPropertyChanged(nameof(Id));
            }
        }

        public bool IsEnabled
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._isEnabled;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._isEnabled = value;
                this.OnPropertyChanged(nameof(IsEnabled));
            }
        }

        public string Description
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._description;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._description = value;
                this.OnPropertyChanged(nameof(Description));
            }
        }

        public string Keyword
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._keyword;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._keyword = value;
                this.OnPropertyChanged(nameof(Keyword));
            }
        }

        public string SubgroupName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._subgroupName;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._subgroupName = value;
                this.OnPropertyChanged(nameof(SubgroupName));
            }
        }

        public int? SubgroupId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._subgroupId;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._subgroupId = value;
                this.OnPropertyChanged(nameof(SubgroupId));
            }
        }

        public string TypeName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._typeName;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._typeName = value;
                this.OnPropertyChanged(nameof(TypeName));
            }
        }

        public int? TypeId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._typeId;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._typeId = value;
                this.OnPropertyChanged(nameof(TypeId));
            }
        }

        /// <summary>
        /// MaxCount takes any int, with no range check here. Zero or a negative number is stored
        /// and passed to the entity as given.
        /// </summary>
        public int MaxCount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._maxCount;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._maxCount = value;
                this.OnPropertyChanged(nameof(MaxCount));
            }
        }

        public bool AutoStart
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._autoStart;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._autoStart = value;
                this.OnPropertyChanged(nameof(AutoStart));
            }
        }

        public string Folder
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._folder;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._folder = value;
                this.OnPropertyChanged(nameof(Folder));
            }
        }

        public DateTime? StartTime
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._startTime;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._startTime = value;
                this.OnPropertyChanged(nameof(StartTime));
            }
        }

        public DateTime CreatedTime
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._createdTime;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._createdTime = value;
                this.OnPropertyChanged(nameof(CreatedTime));
            }
        }

        public DateTime LastDownloadTime
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._lastDownloadTime;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._lastDownloadTime = value;
                this.OnPropertyChanged(nameof(LastDownloadTime));
            }
        }

        public bool ChooseNewerIfDuplicate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._chooseNewerIfDuplicate;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._chooseNewerIfDuplicate = value;
                this.OnPropertyChanged(nameof(ChooseNewerIfDuplicate));
            }
        }

        /// <summary>
        /// LimitFileSize is likewise stored and copied without any range check.
        /// </summary>
        public int LimitFileSize
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._limitFileSize;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._limitFileSize = value;
                this.OnPropertyChanged(nameof(LimitFileSize));
            }
        }

        public long Version
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._version;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // No OnPropertyChanged call follows. A binding to Version keeps its old value
                // after an assignment until something else raises a notification for it.
                this._version = value;
            }
        }

        public bool IsShared
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._isShared;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // IsShared is one of the eighteen properties copied by both casts.
                this._isShared = value;
                this.OnPropertyChanged(nameof(IsShared));
            }
        }

        public bool IsFirstItem
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._isFirstItem;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // This setter notifies like the others, so bindings on IsFirstItem refresh when a
                // caller updates it.
                this._isFirstItem = value;
                this.OnPropertyChanged(nameof(IsFirstItem));
            }
        }

        public bool IsLastItem
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._isLastItem;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Both casts leave this flag untouched. Its value is lost whenever a rule is
                // converted to a fresh view model.
                this._isLastItem = value;
                this.OnPropertyChanged(nameof(IsLastItem));
            }
        }

        /// <summary>
        /// The cast is explicit, so it runs only when written as (AutoDownloadRule)viewModel. A
        /// null argument is not checked: the first read, viewModel.Id, throws
        /// NullReferenceException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static explicit operator AutoDownloadRule(AutoDownloadRuleViewModel viewModel)
        {
            // Each call builds a new entity. Any AutoDownloadRule property not assigned below
            // keeps whatever value the entity starts with.
            AutoDownloadRule rule = new AutoDownloadRule();
            // Strings such as Id, Description, Keyword and Folder are assigned by reference.
            // Because strings are immutable, later edits to the view model do not reach the
            // returned entity.
            rule.Id = viewModel.Id;
            rule.Description = viewModel.Description;
            rule.AutoStart = viewModel.AutoStart;
            rule.Folder = viewModel.Folder;
            rule.CreatedTime = viewModel.CreatedTime;
            rule.IsEnabled = viewModel.IsEnabled;
            rule.Keyword = viewModel.Keyword;
            rule.LastDownloadTime = viewModel.LastDownloadTime;
            rule.MaxCount = viewModel.MaxCount;
            rule.SubgroupId = viewModel.SubgroupId;
            rule.SubgroupName = viewModel.SubgroupName;
            rule.TypeId = viewModel.TypeId;
            rule.TypeName = viewModel.TypeName;
            rule.StartTime = viewModel.StartTime;
            rule.ChooseNewerIfDuplicate = viewModel.ChooseNewerIfDuplicate;
            rule.LimitFileSize = viewModel.LimitFileSize;
            // Version is carried over so the entity keeps the version it was loaded with. For
            // example, a rule with Version 7 cast to a view model and back comes out with Version
            // 7 unless a caller assigned Version in between.
            rule.Version = viewModel.Version;
            // IsFirstItem and IsLastItem are not copied, so the entity side never learns the
            // item's list position.
            rule.IsShared = viewModel.IsShared;
            return rule;
        }

        /// <summary>
        /// This is the reverse cast, written as (AutoDownloadRuleViewModel)rule. A null rule is not
        /// checked and throws NullReferenceException at rule.Id.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static explicit operator AutoDownloadRuleViewModel(AutoDownloadRule rule)
        {
            // The new view model starts with all fields at their defaults, so IsFirstItem and
            // IsLastItem stay false here.
            AutoDownloadRuleViewModel viewModel = new AutoDownloadRuleViewModel();
            // Each assignment goes through the property setter and raises a notification. Nothing
            // outside this operator holds the new object yet, so no binding sees those
            // notifications.
            viewModel.Id = rule.Id;
            viewModel.Description = rule.Description;
            viewModel.AutoStart = rule.AutoStart;
            viewModel.Folder = rule.Folder;
            viewModel.CreatedTime = rule.CreatedTime;
            viewModel.IsEnabled = rule.IsEnabled;
            viewModel.Keyword = rule.Keyword;
            viewModel.LastDownloadTime = rule.LastDownloadTime;
            viewModel.MaxCount = rule.MaxCount;
            viewModel.SubgroupId = rule.SubgroupId;
            viewModel.SubgroupName = rule.SubgroupName;
            viewModel.TypeId = rule.TypeId;
            viewModel.TypeName = rule.TypeName;
            viewModel.StartTime = rule.StartTime;
            viewModel.ChooseNewerIfDuplicate = rule.ChooseNewerIfDuplicate;
            viewModel.LimitFileSize = rule.LimitFileSize;
            // This is the only assignment in this operator that raises no notification, because
            // the Version setter does not call OnPropertyChanged.
            viewModel.Version = rule.Version;
            viewModel.IsShared = rule.IsShared;
            // The caller gets a view model detached from the entity. Later changes to either
            // object do not reach the other unless it is cast again.
            return viewModel;
        }
    }
}
