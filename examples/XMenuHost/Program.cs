/*
 * Connects to a running Visual Studio instance and hands it, with a minimal engine, to the XMenu
 * add-in. It then raises the engine's two menu events once each, for a one-tab model built around
 * the active window. Each event carries a fresh context menu that holds only a named separator,
 * and that menu's entries are printed afterwards. Both events are raised between OnConnection and
 * OnDisconnection.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using EnvDTE80;
using TabsStudioExt;
using TabsStudioXMenu;

namespace XMenuHost
{
    /// <summary>
    /// Plays the tab host's part: loads XMenu, opens both tab menus of the active window once and
    /// prints what the add-in put into them.
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// Raises its events only when Main calls the two Open methods; with no subscriber, the ?.
        /// call does nothing and the menu stays as NewMenu built it.
        /// </summary>
        private class Engine : ITabsStudioEngine
        {
            public event OpeningTabContextMenuEventHandler OpeningTabContextMenu;
            public event OpeningTabExtensionContextMenuEventHandler OpeningTabExtensionContextMenu;

            public void OpenTabMenu(OpeningTabContextMenuEventArgs e)
            {
                this.OpeningTabContextMenu?.Invoke(this, e);
            }

            public void OpenTabExtensionMenu(OpeningTabExtensionContextMenuEventArgs e)
            {
                this.OpeningTabExtensionContextMenu?.Invoke(this, e);
            }
        }

        [STAThread]
        private static void Main()
        {
            // GetActiveObject looks in the running object table, so this throws if no matching
            // instance is running.
            DTE2 dte = (DTE2)Marshal.GetActiveObject("VisualStudio.DTE");
            Engine engine = new Engine();
            XMenu xmenu = new XMenu();
            xmenu.OnConnection(engine, dte, null);

            // Builds one selected group holding one selected tab, whose only extension is active
            // and wraps the active window.
            TabExtension tabExtension = new TabExtension() { IsExtensionActive = true, Window = dte.ActiveWindow };
            Tab tab = new Tab() { IsTabSelected = true };
            tab.TabExtensions.Add(tabExtension);
            Tabs tabs = new Tabs() { IsGroupSelected = true };

            ContextMenu tabMenu = NewMenu();
            engine.OpenTabMenu(new OpeningTabContextMenuEventArgs() { Tabs = tabs, Tab = tab, ContextMenu = tabMenu });
            Print("Tab menu", tabMenu);

            ContextMenu extensionMenu = NewMenu();
            engine.OpenTabExtensionMenu(new OpeningTabExtensionContextMenuEventArgs() { Tabs = tabs, Tab = tab, TabExtension = tabExtension, ContextMenu = extensionMenu });
            Print("Tab extension menu", extensionMenu);

            xmenu.OnDisconnection();
        }

        private static ContextMenu NewMenu()
        {
            ContextMenu menu = new ContextMenu();
            menu.Items.Add(new Separator() { Name = "TabsStudioSeparator" });
            return menu;
        }

        private static void Print(string title, ContextMenu menu)
        {
            Console.WriteLine(title + ":");
            // Entries that are not MenuItem, such as the starting separator, print as ----, which
            // shows where added items sit relative to it.
            foreach (object entry in menu.Items)
                Console.WriteLine(entry is MenuItem ? (entry as MenuItem).Header : "----");
        }
    }
}
