/*
 * A one-way WPF value converter that turns a numeric anime type into display text. The bound int,
 * or 99 when the value is not an int, is mapped to a name by AnimeTypeViewItem.GetTypeName. That
 * name is then placed between two strings read from the string resource table.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Data;

namespace PeldeRen.Client.AppWindow
{
	internal class AnimeTypeToTextConverter : IValueConverter
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			int animeType;
			// A null binding value or any non-int value, such as a long or a string, gives null
			// here and falls to the 99 branch.
			int? typeValue = value as int?;
			if (typeValue != null)
			{
				animeType = typeValue.GetValueOrDefault();
			}
			else
			{
				animeType = 99;
			}
			return string.Concat(AnimeTypeToTextConverter.GetResource(55092), AnimeTypeToTextConverter.GetAnimeTypeName(animeType), AnimeTypeToTextConverter.GetResource(55098));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Any binding that writes back through this converter will throw.
			throw new NotImplementedException();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetResource(int value)
		{
			return Resources2.StringResources.GetString(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAnimeTypeName(int value)
		{
			return AnimeTypeViewItem.GetTypeName(value);
		}
	}
}
