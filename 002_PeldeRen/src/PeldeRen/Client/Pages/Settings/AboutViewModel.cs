using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Zensatec.Configuration;
using FirstFloor.ModernUI.Presentation;
using Environment = System.Environment;

namespace PeldeRen.Client.Pages.Settings
{
	public class AboutViewModel: NotifyPropertyChanged
	{
		public AboutViewModel()
		{
			// ReSharper disable once AssignNullToNotNullAttribute
			var currentAssembly = Assembly.GetExecutingAssembly();
			var info = FileVersionInfo.GetVersionInfo(currentAssembly.Location);
			// App.IsUwp picks which resource string is appended to the product name. Most values
			// here are written straight to fields, so no change notifications fire during
			// construction; ClientArchitecture and AnonymousId go through their setters instead.
			_product = info.ProductName + (App.IsUwp ? GetResourceString(28542) : GetResourceString(28516));
			_version = currentAssembly.GetName().Version.ToString();
			_author = info.CompanyName;
			_copyright = info.LegalCopyright;
			_clientOS = Environment.OSVersion.ToString();
			_is64BitOS = Environment.Is64BitOperatingSystem;
			ClientArchitecture = _is64BitOS ? GetResourceString(28570) : GetResourceString(28560);
			_enableTelemetry = GlobalConfig.User.Config.EnableTelemetry;
			AnonymousId = GlobalConfig.User.Config.AnonymousId;
			OpenLogFileCommand = new RelayCommand(OpenLogFile);
			OpenLogFolderCommand = new RelayCommand(OpenLogFolder);
		}

		private string GetLogFolderPath()
		{
			if (App.IsUwp)
			{
				var uwpFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), GetResourceString(11340));
				// FirstOrDefault gives null when no subdirectory matches the pattern, and the
				// Path.Combine below then throws ArgumentNullException.
				var actualFolder = Directory.GetDirectories(uwpFolder, GetResourceString(11360)).FirstOrDefault();
				return Path.Combine(actualFolder, GetResourceString(11398), GetResourceString(11422), GetResourceString(10894), GetResourceString(11330));
			}
			else
			{
				// This is relative to the process's current working directory, so the result
				// changes if that directory changes.
				return Path.Combine(Environment.CurrentDirectory, GetResourceString(11330));
			}
		}

		private static string GetResourceString(int id)
		{
			return Resources2.StringResources.GetString(id);
		}

		#region binding

		private string _product = default;
		public string Product
		{
			get => _product;
			set
			{
				_product = value;
				OnPropertyChanged(GetResourceString(28580));
			}
		}

		private string _version = default;
		public string Version
		{
			get => _version;
			set
			{
				_version = value;
				OnPropertyChanged(GetResourceString(28598));
			}
		}

		private string _author = default;
		public string Author
		{
			get => _author;
			set
			{
				_author = value;
				OnPropertyChanged(GetResourceString(28616));
			}
		}

		private string _copyright = default;
		public string Copyright
		{
			get => _copyright;
			set
			{
				_copyright = value;
				OnPropertyChanged(GetResourceString(28632));
			}
		}

		private string _clientOS = default;
		public string ClientOS
		{
			get => _clientOS;
			set
			{
				_clientOS = value;
				OnPropertyChanged(GetResourceString(28654));
			}
		}

		private bool _is64BitOS = default;
		public bool Is64BitOS
		{
			get => _is64BitOS;
			set
			{
				_is64BitOS = value;
				OnPropertyChanged(GetResourceString(28674));
			}
		}

		private string _clientArchitecture = default;
		public string ClientArchitecture
		{
			get => _clientArchitecture;
			set
			{
				_clientArchitecture = value;
				OnPropertyChanged(GetResourceString(28696));
			}
		}

		private bool _enableTelemetry = default;
		public bool EnableTelemetry
		{
			get => _enableTelemetry;
			set
			{
				_enableTelemetry = value;
				OnPropertyChanged(GetResourceString(28736));
				// Every assignment saves the user config, even when the value is unchanged.
				GlobalConfig.User.Config.EnableTelemetry = _enableTelemetry;
				GlobalConfig.User.Save();
			}
		}

		private Guid _anonymousId = default;
		public Guid AnonymousId
		{
			get => _anonymousId;
			set
			{
				_anonymousId = value;
				OnPropertyChanged(GetResourceString(28770));
			}
		}

		private ICommand _openLogFileCommand = default;
		public ICommand OpenLogFileCommand
		{
			get => _openLogFileCommand;
			set { _openLogFileCommand = value; }
		}

		private ICommand _openLogFolderCommand = default;
		public ICommand OpenLogFolderCommand
		{
			get => _openLogFolderCommand;
			set { _openLogFolderCommand = value; }
		}

		public void CreateNewAnonymousId()
		{
			// Assigning through the property raises the change notification before the new id is
			// stored and saved.
			AnonymousId = Guid.NewGuid();
			GlobalConfig.User.Config.AnonymousId = AnonymousId;
			GlobalConfig.User.Save();
		}

		private void OpenLogFile(object parameter)
		{
			// The file name comes from formatting a resource pattern with the current local time,
			// so it depends on when the command runs. If no such file exists, nothing happens.
			var logFile = Path.Combine(GetLogFolderPath(), string.Format(GetResourceString(28796), DateTime.Now));
			if (File.Exists(logFile))
			{
				Process.Start(logFile);
			}
		}

		private void OpenLogFolder(object parameter)
		{
			// Unlike OpenLogFile, this does not first check that the path exists.
			Process.Start(GetLogFolderPath());
		}

		#endregion
	}
}
