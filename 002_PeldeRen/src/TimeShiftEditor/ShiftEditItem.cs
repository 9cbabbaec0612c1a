/*
 * Holds one editable time-shift entry as a bindable view model: a provider, URL and title, plus a
 * shift split into whole minutes, seconds and a direction index. Shift converts between that split
 * form and one signed number of seconds. Three commands drive the edit cycle. EnterEditingCommand
 * sets IsEditing. UpdateCommand and RemoveCommand clear it and pass the item to the handlers
 * stored by SetConfirmedHandler and SetCancelledHandler, so those handlers must be assigned before
 * either command runs.
 */
using System;
using System.Windows.Input;
using Torlatro.DmEngine;

namespace TimeShiftEditor
{
    internal class ShiftEditItem : Torlatro.Injection.ModernUI.InjectedNotifyPropertyChanged
    {
        public string Provider
        {
            get { return (string)provider; }
            set { provider = value; OnPropertyChanged(nameof(Provider)); }
        }
 
        public string Url
        {
            get { return (string)url; }
            set { url = value; OnPropertyChanged(nameof(Url)); }
        }

        public ushort ShiftMin
        {
            get { return shiftMin; }
            set { shiftMin = value; OnPropertyChanged(nameof(ShiftMin)); }
        }

        public ushort ShiftSec
        {
            get { return shiftSec; }
            set { shiftSec = value; OnPropertyChanged(nameof(ShiftSec)); }
        }

        /// <summary>
        /// This property has no backing field of its own. It is computed from ShiftMin, ShiftSec
        /// and SelectedDirectionIndex, so a change shows up through those properties' notifications
        /// rather than one for Shift.
        /// </summary>
        public float Shift
        {
            get
            {
                // Direction index 0 gives a positive shift and any other index a negative one. For
                // example, ShiftMin 2 and ShiftSec 5 give 125, or -125 when the index is 1.
                if (SelectedDirectionIndex == 0)
                {
                    return ShiftMin * 60 + ShiftSec;
                }
                else
                {
                    return 0 - ShiftMin * 60 - ShiftSec;
                }
                
            }
            set
            {
                // A negative value is stored as its magnitude with the direction set to 1. A
                // non-negative value leaves the current direction index as it is.
                if (value < 0)
                {
                    value = Math.Abs(value);
                    SelectedDirectionIndex = 1;
                }

                // For example, a value of -125 becomes 125, so ShiftMin is floor(125/60) = 2 and
                // ShiftSec is 125 % 60 = 5. A fractional remainder goes through Convert, which
                // rounds it instead of truncating.
                ShiftMin = Convert.ToUInt16(Math.Floor(value / 60));
                ShiftSec = Convert.ToUInt16(value % 60);
            }
        }

        public string Title
        {
            get { return (string)title; }
            set
            {
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public bool IsEditing
        {
            get { return isEditing; }
            set { isEditing = value; OnPropertyChanged(nameof(IsEditing)); }
        }

        public int SelectedDirectionIndex
        {
            get { return selectedDirectionIndex; }
            set { selectedDirectionIndex = value; OnPropertyChanged(nameof(SelectedDirectionIndex)); }
        }

        private object provider;
        private object url;
        private object title;
        private bool isEditing;
        private ushort shiftMin;
        private ushort shiftSec;
        private int selectedDirectionIndex;
        /// <summary>
        /// Each command wraps a private method that takes and ignores the command parameter.
        /// </summary>
        public ShiftEditItem()
        {
            EnterEditingCommand = new FirstFloor.ModernUI.Presentation.RelayCommand(EnterEditing);

            RemoveCommand = new FirstFloor.ModernUI.Presentation.RelayCommand(Remove);
            UpdateCommand = new FirstFloor.ModernUI.Presentation.RelayCommand(Update);
        }

        private void EnterEditing(object obj)
        {
            IsEditing = true;
        }

        /// <summary>
        /// Editing ends before the confirmed handler runs, so the handler sees the item already out
        /// of editing mode.
        /// </summary>
        private void Update(object obj)
        {
            IsEditing = false;
            UpdateAction(this);
        }

        private void Remove(object obj)
        {
            IsEditing = false;
            RemoveAction(this);
        }

        public ICommand EnterEditingCommand { get; set; }
        public ICommand RemoveCommand { get; set; }
        public ICommand UpdateCommand { get; set; }

        /// <summary>
        /// These are the handlers that the Get/Set handler methods below expose. The confirmed
        /// handler backs Update and the cancelled handler backs Remove.
        /// </summary>
        private Action<ShiftEditItem> UpdateAction;
        private Action<ShiftEditItem> RemoveAction;
        private DmGroup danmakuGroup;
        private bool isDeleteVisible;

        public Action<ShiftEditItem> GetConfirmedHandler() { return UpdateAction; }

        public void SetConfirmedHandler(Action<ShiftEditItem> handler) { UpdateAction = handler; }

        public Action<ShiftEditItem> GetCancelledHandler() { return RemoveAction; }

        public void SetCancelledHandler(Action<ShiftEditItem> handler) { RemoveAction = handler; }

        public DmGroup GetDanmakuGroup() { return danmakuGroup; }

        public void SetDanmakuGroup(DmGroup group) { danmakuGroup = group; }

        /// <summary>
        /// Unlike the other public properties, setting this raises no property-change notification.
        /// </summary>
        public bool IsDeleteVisible { get { return isDeleteVisible; } set { isDeleteVisible = value; } }
    }
}
