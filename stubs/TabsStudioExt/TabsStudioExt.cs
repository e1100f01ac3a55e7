// Stand-in for the tab host's add-in API. The tab host that loads this add-in is another program
// that cannot be had here; this holds only the members that XMenu calls, as plain settable
// properties with no logic.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using EnvDTE80;
using Microsoft.VisualStudio.Shell.Interop;

namespace TabsStudioExt
{
    public interface ITabsStudioAddin2
    {
        void OnConnection(ITabsStudioEngine engine, DTE2 dte, IVsPackage package);
        void OnDisconnection();
    }

    public interface ITabsStudioEngine
    {
        event OpeningTabContextMenuEventHandler OpeningTabContextMenu;
        event OpeningTabExtensionContextMenuEventHandler OpeningTabExtensionContextMenu;
    }

    public delegate void OpeningTabContextMenuEventHandler(object sender, OpeningTabContextMenuEventArgs e);

    public delegate void OpeningTabExtensionContextMenuEventHandler(object sender, OpeningTabExtensionContextMenuEventArgs e);

    public class OpeningTabContextMenuEventArgs : EventArgs
    {
        public Tabs Tabs { get; set; }
        public Tab Tab { get; set; }
        public ContextMenu ContextMenu { get; set; }
    }

    public class OpeningTabExtensionContextMenuEventArgs : OpeningTabContextMenuEventArgs
    {
        public TabExtension TabExtension { get; set; }
    }

    public class Tabs
    {
        public bool IsGroupSelected { get; set; }
    }

    public class Tab
    {
        public bool IsTabSelected { get; set; }
        public List<TabExtension> TabExtensions { get; set; } = new List<TabExtension>();
    }

    public class TabExtension
    {
        public bool IsExtensionActive { get; set; }
        public EnvDTE.Window Window { get; set; }
    }
}
