using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows;

namespace GeoTagRemover
{
    /// <summary>
    /// Message box captioned with the product name: asks Yes/No for the question icon, else tells with OK
    /// </summary>
    static class MsgBox
    {
        public static MessageBoxResult Show(string text, Icon icon)
        {
            string productName = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductName;
            if (icon == SystemIcons.Question)
                return MessageBox.Show(text, productName, MessageBoxButton.YesNo, MessageBoxImage.Question);

            return MessageBox.Show(text, productName, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
