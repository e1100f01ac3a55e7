/*
 * Holds the three flags that CommandInfo derives and XMenu copies onto each menu item it builds.
 */
namespace TabsStudioXMenu
{
    internal class CommandStatus
    {
        public bool IsVisible;
        public bool IsEnabled;
        public bool IsChecked;

        public CommandStatus(bool isVisible, bool isEnabled, bool isChecked)
        {
            this.IsVisible = isVisible;
            this.IsEnabled = isEnabled;
            this.IsChecked = isChecked;
        }
    }
}
