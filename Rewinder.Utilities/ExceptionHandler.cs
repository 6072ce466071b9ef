/*
 * Reports an exception in two ways: it writes the message and stack trace to the console between a
 * banner and a blank line, then shows the message to the user in an error dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Rewinder.Utilities
{
    public static class ExceptionHandler
    {
        public static void Handle(Exception ex)
        {
            Console.WriteLine(
                "***************EXCEPTION***************" +
                Environment.NewLine +
                "Message: " + ex.Message +
                Environment.NewLine +
                Environment.NewLine +
                "Stack Trace: " +
                Environment.NewLine +
                ex.StackTrace +
                Environment.NewLine);


            // The dialog is modal, so Handle returns only after the user presses OK.
            MessageBox.Show(
                ex.Message,
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
    }
}
