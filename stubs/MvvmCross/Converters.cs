// Stand-in for MvvmCross core's MvvmCross.Converters (IMvxValueConverter, MvxValueConverter<TFrom, TTo>),
// written from the app's converters.
using System;
using System.Globalization;

namespace MvvmCross.Converters
{
	/// <summary>What a binding calls to turn a source value into the target's value.</summary>
	public interface IMvxValueConverter
	{
		object Convert(object value, Type targetType, object parameter, CultureInfo culture);
	}

	/// <summary>Subclasses override the typed Convert; left as it is, the value is changed to TTo as .NET does.</summary>
	public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
	{
		protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
			=> (TTo)System.Convert.ChangeType(value, typeof(TTo), culture);

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			=> Convert(value is TFrom from ? from : default, targetType, parameter, culture);
	}
}
