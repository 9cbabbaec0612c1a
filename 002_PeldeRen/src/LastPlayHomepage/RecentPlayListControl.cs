using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Zensatec.Cache.Accessor;
using Zensatec.Cache.Entity;
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Zensatec.Entity.ServiceEntity;
using FirstFloor.ModernUI.Presentation;
using PeldeRen.Client.Pages.Homepage;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;

namespace LastPlayHomepage
{
	internal class RecentPlayListControl : InjectedUserControl, IControlInitialize<LastPlayInterest>, IComponentConnector, IStyleConnector
	{
		private IRecentPlayAccessor recentPlayAccessor;

		private IFrameHelperManager frameHelperManager;

		private ILibraryManager libraryManager;

		internal TextBlock BlankTextBlock;

		internal ItemsControl ItemsControl;

		private bool _contentLoaded;

		[Inject]
		public IRecentPlayAccessor RecentPlayAccessor
		{
			get
			{
				return recentPlayAccessor;
			}
			set
			{
				recentPlayAccessor = value;
			}
		}

		[Inject]
		public IFrameHelperManager FrameHelperManager
		{
			get
			{
				return frameHelperManager;
			}
			set
			{
				frameHelperManager = value;
			}
		}

		[Inject]
		public ILibraryManager LibraryManager
		{
			get
			{
				return libraryManager;
			}
			set
			{
				libraryManager = value;
			}
		}

		public RecentPlayListControl()
		{
			InitializeComponent();
		}

		public bool CanShow(LastPlayInterest interest)
		{
			return true;
		}

		public async void Initialize(LastPlayInterest interest)
		{
			List<RecentPlayEntity> recentPlays = await RecentPlayAccessor.GetRecentPlayList();
			List<RecentPlayViewObject> source = recentPlays.Where((RecentPlayEntity rp) => File.Exists(rp.FilePath)).Reverse()
				.Take(6)
				.Select(CreateViewObject)
				.ToList();
			ItemsControl.ItemsSource = source;
			if (source.Any())
			{
				BlankTextBlock.Visibility = Visibility.Collapsed;
			}
			foreach (RecentPlayViewObject item in source)
			{
				VideoFile status = await LibraryManager.FindVideoFileByPath(item.FilePath);
				if (status != null)
				{
					item.ImageFilePath = status.ImageFilePath;
					if (string.IsNullOrWhiteSpace(status.AnimeTitle) || string.IsNullOrWhiteSpace(status.EpisodeTitle))
					{
						continue;
					}
					item.FileName = status.AnimeTitle + Environment.NewLine + status.EpisodeTitle;
				}
			}
		}

		private RecentPlayViewObject CreateViewObject(RecentPlayEntity entity)
		{
			RecentPlayViewObject result = new RecentPlayViewObject();
			result.FilePath = entity.FilePath;
			result.FileName = Path.GetFileName(entity.FilePath);
			result.Time = " / " + TimeSpan.FromSeconds(entity.ExitTime).ToString("hh\\:mm\\:ss");
			result.PlayCommand = new RelayCommand(async delegate(object parameter)
			{
				LoadEvent obj = new LoadEvent(new string[1] { entity.FilePath });
				await obj.Invoke(null);
			});
			return result;
		}

		private void OnImageFailed(object sender, ExceptionRoutedEventArgs e)
		{
			e.Handled = true;
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (_contentLoaded)
			{
				return;
			}
			_contentLoaded = true;
			Application.LoadComponent(this, new Uri("/PeldeRen.Client;component/pages/homepage/blocks/lastplayinterest.xaml", UriKind.Relative));
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				BlankTextBlock = (TextBlock)target;
				return;
			case 2:
				ItemsControl = (ItemsControl)target;
				return;
			}
			_contentLoaded = true;
		}

		[DebuggerNonUserCode]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		void IStyleConnector.Connect(int connectionId, object target)
		{
			if (connectionId == 3)
			{
				((System.Windows.Controls.Image)target).ImageFailed += new EventHandler<ExceptionRoutedEventArgs>(OnImageFailed);
			}
		}
	}
}
