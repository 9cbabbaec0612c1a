/*
 * Shows one featured interest as a WPF banner with its title, category, introduction and image,
 * plus search and open-link actions. Initialize fills the visual elements and keeps the title and
 * link in fields that the two click handlers later read, so it must run before either button is
 * used.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BrushProviders;
using Zensatec.Entity.ServiceEntity;
using PeldeRen.Client.Pages.Homepage;
using Torlatro.EventService;
using Search.Events;

namespace Featured.Banner
{
	internal partial class FeaturedBannerControl : UserControl, IControlInitialize<FeaturedInterest>, IBackgroundProvider
	{
		private object url;

		private object title;

		private Brush backgroundBrush;

		public Brush BackgroundBrush
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return backgroundBrush;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				backgroundBrush = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FeaturedBannerControl()
		{
			Account.Startup.Bootstrapper2.Warmup();
			InitializeComponent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private async void OnSearchClick(object sender, RoutedEventArgs e)
		{
			// async void, so a fault in Invoke is not observed by the click handler and surfaces
			// on the dispatcher.
			await new KeywordSearchEvent((string)title).Invoke(null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnOpenLinkClick(object sender, RoutedEventArgs e)
		{
			Uri link;
			// Only absolute http or https addresses are launched; a null, relative or other-scheme
			// value is ignored without any message.
			if (Uri.TryCreate((string)url, UriKind.Absolute, out link) && (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps))
			{
				Process.Start(link.AbsoluteUri);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CanShow(FeaturedInterest interest)
		{
			// Every interest is accepted, so a host calling CanShow never skips this banner.
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Initialize(FeaturedInterest interest)
		{
			title = interest.Title;
			TitleTextBlock.Text = interest.Title;
			CategoryTextBlock.Text = interest.Category;
			IntroTextBlock.Text = interest.Introduction;
			// The Uri constructor throws on a null or relative ImageUrl.
			Image.Source = new BitmapImage(new Uri(interest.ImageUrl));
			url = interest.Url;
		}
	}
}
