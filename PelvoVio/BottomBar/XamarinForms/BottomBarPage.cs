/*
 * A tabbed page that holds a fixed-mode flag and a bar theme for other code to read.
 */
using Xamarin.Forms;

namespace BottomBar.XamarinForms
{
    public class BottomBarPage : TabbedPage
    {
        public bool FixedMode { get; set; }

        public BarThemeTypes BarTheme { get; set; }

        /// <summary>
        /// Lets outside code fire the page-changed hook that TabbedPage otherwise calls itself.
        /// </summary>
        public void RaiseCurrentPageChanged()
        {
            OnCurrentPageChanged();
        }
        public enum BarThemeTypes
        {
            Light,
            DarkWithAlpha,
            DarkWithoutAlpha
        }
    }
}
