/*
 * WPF value converter that tells whether a bound value's runtime type is exactly the type given as
 * the converter parameter.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Brarenix.DraneVel.RemoteCommunications
{
    /// <summary>
    /// Handles Visibility checking on remote VPM selector window
    /// </summary>
    public class TypeMatchConverter : IValueConverter
    {

        #region IValueConverter Members

        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The types must be equal, so a subclass of the parameter type gives false; value must
            // not be null.
            return value.GetType() == (Type) parameter;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: converting back is not supported.
            throw new NotSupportedException();
        }

        #endregion
    }
}
