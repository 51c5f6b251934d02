/*
 * Packs the two PasswordBox controls and the change-password view model from a multi-binding into
 * one Tuple. That tuple is the command parameter that the close and save code casts back. Values
 * must arrive in this order and with these types, or the casts throw. ConvertBack is not
 * supported.
 */
using BriraTix.Core.Interface;
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace BriraTix.Authentication.Model
{
    internal class MultiPasswordConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            PasswordBox passwordBox1 = (PasswordBox)values[0];
            PasswordBox passwordBox2 = (PasswordBox)values[1];
            IAuthenticationChangePasswordViewModel viewModel = (IAuthenticationChangePasswordViewModel)values[2];
            return Tuple.Create(passwordBox1, passwordBox2, viewModel);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
