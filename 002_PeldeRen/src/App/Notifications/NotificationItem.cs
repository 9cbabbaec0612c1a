/*
 * Holds the bindable state of one notification, namely timing, text, visibility and whether it
 * closes after a click, and each of these raises a change notification when set. Three callbacks
 * are kept through get/set method pairs that raise no notification. The names passed to
 * OnPropertyChanged are looked up by numeric id in a string resource table.
 */
using System;
using FirstFloor.ModernUI.Presentation;
namespace App.Notifications {
	internal class NotificationItem : NotifyPropertyChanged {
		private int _startTime;

		private int _duration;

		private object _content;

		private object _buttonText;

		private bool _isVisible;

		private bool _closeAfterClick;

		private Action _confirmAction;

		private Action _cancelAction;

		private Action _showAction;

		public int StartTime {
			get {
				return this._startTime;
			}
			set {
				this._startTime = value;
				// Each setter assigns first and then raises, so a listener that reads the property
				// sees the new value.
				base.OnPropertyChanged((string)GetResourceString(19116));
			}
		}

		public int Duration {
			get {
				return this._duration;
			}
			set {
				this._duration = value;
				base.OnPropertyChanged((string)GetResourceString(19138));
			}
		}

		public string Content {
			get {
				// Only the string setter writes _content, so the cast back to string holds.
				return (string)this._content;
			}
			set {
				this._content = value;
				base.OnPropertyChanged((string)GetResourceString(19158));
			}
		}

		public string ButtonText {
			get {
				return (string)this._buttonText;
			}
			set {
				this._buttonText = value;
				base.OnPropertyChanged((string)GetResourceString(19176));
			}
		}

		/// <summary>
		/// The callbacks are plain methods, not properties, so setting one raises no change
		/// notification and a binding cannot observe it.
		/// </summary>
		public Action GetConfirmAction() {
			return this._confirmAction;
		}

		public void SetConfirmAction(Action action) {
			this._confirmAction = action;
		}

		public bool CloseAfterClick {
			get {
				return this._closeAfterClick;
			}
			set {
				this._closeAfterClick = value;
				base.OnPropertyChanged((string)GetResourceString(19200));
			}
		}

		public bool IsVisible {
			get {
				return this._isVisible;
			}
			set {
				this._isVisible = value;
				base.OnPropertyChanged((string)GetResourceString(19234));
			}
		}

		public Action GetCancelAction() {
			return this._cancelAction;
		}

		public void SetCancelAction(Action action) {
			this._cancelAction = action;
		}

		public Action GetShowAction() {
			return this._showAction;
		}

		public void SetShowAction(Action action) {
			this._showAction = action;
		}

		public NotificationItem() {
			// Duration starts at 10000, while every other field keeps its type default of zero,
			// null or false.
			this._duration = 10000;
		}

		internal static object GetResourceString(int id) {
			return Resources2.StringResources.GetString(id);
		}

		/// <summary>
		/// The target is cast directly, so passing anything but a NotificationItem throws
		/// InvalidCastException.
		/// </summary>
		internal static void RaisePropertyChanged(object target, object propertyName) {
			((NotificationItem)target).OnPropertyChanged((string)propertyName);
		}
	}
}
