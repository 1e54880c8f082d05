/*
 * Wraps registry string reads and writes so that failures become a false return plus an error box
 * owned by the main window, instead of an exception reaching the caller.
 */
using System;
using System.Windows;
using Microsoft.Win32;

namespace BelviLix.Plugins.Application.Models
{
    public static class Registry
    {
        /// <summary>
        /// Returns false and leaves value unchanged when the key or value is missing; a stored
        /// value that is not a string fails the cast and is reported through the error box.
        /// </summary>
        public static bool ReadString(string keyName, string valueName, ref string value)
        {
            try
            {
                string resValue = null;
                resValue = (string)Microsoft.Win32.Registry.GetValue(keyName, valueName, null);

                if (resValue != null)
                {
                    value = string.Copy(resValue);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception error)
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow,
                    error.Message,
                    "Windows registry handling error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// keyName must begin with a registry root name; SetValue creates a missing key, and any
        /// failure shows the error box and returns false.
        /// </summary>
        public static bool WriteString(string keyName, string valueName, string value)
        {
            try
            {
                Microsoft.Win32.Registry.SetValue(keyName, valueName, value);
            }
            catch (Exception error)
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow,
                    error.Message,
                    "Windows registry handling error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return false;
            }
            return true;
        }
    }
}
