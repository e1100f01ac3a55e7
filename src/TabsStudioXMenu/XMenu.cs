/*
 * An add-in for the tab engine that, when a tab's context menu opens, copies in the items of the
 * IDE's own command bar for document or tool windows. OnConnection keeps the engine and DTE,
 * builds a CommandInfo and subscribes to two menu-opening events. OnDisconnection removes both
 * handlers. Each handler acts only for the selected tab in the selected group and picks the
 * command bar from the active window's type. The items are built recursively, leaving out hidden
 * commands and any listed in defaultItems. They go in before the host's separator, and clicking
 * one runs the original control.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio.Shell.Interop;
using TabsStudioExt;
using AddinsCommon;

namespace TabsStudioXMenu
{
    public partial class XMenu : ITabsStudioAddin2
    {
        private ITabsStudioEngine engine;
        private DTE2 dte;
        private IVsPackage package;
        /// <summary>
        /// Command names left out of the copied menu; List.Contains compares them exactly and with
        /// case, against Command.Name.
        /// </summary>
        private List<string> defaultItems;
        private CommandInfo commandInfo;

        public XMenu()
        {
            // Order here does not matter; only membership is tested.
            this.defaultItems = new List<string>();
            this.defaultItems.Add("File.SaveSelectedItems");
            this.defaultItems.Add("Window.CloseDocumentWindow");
            this.defaultItems.Add("Window.CloseAllDocuments");
            this.defaultItems.Add("File.CloseAllButThis");
            this.defaultItems.Add("File.CopyFullPath");
            this.defaultItems.Add("File.OpenContainingFolder");
            this.defaultItems.Add("Window.Floating");
            this.defaultItems.Add("Window.Float");
            this.defaultItems.Add("Window.FloatAll");
            this.defaultItems.Add("Window.Dockable");
            this.defaultItems.Add("Window.Dock");
            this.defaultItems.Add("Window.PinTab");
            this.defaultItems.Add("Window.KeepTabOpen");
            this.defaultItems.Add("Window.TabbedDocument");
            this.defaultItems.Add("Window.DockasTabbedDocument");
            this.defaultItems.Add("Window.AutoHide");
            this.defaultItems.Add("Window.Hide");
            this.defaultItems.Add("OtherContextMenus.EasyMDIDocumentWindow.Float");
            this.defaultItems.Add("OtherContextMenus.EasyMDIDocumentWindow.DockasTabbedDocument");
            this.defaultItems.Add("Window.TileHorizontally");
            this.defaultItems.Add("Window.NewHorizontalTabGroup");
            this.defaultItems.Add("Window.TileVertically");
            this.defaultItems.Add("Window.NewVerticalTabGroup");
            this.defaultItems.Add("Window.MovetoNextTabGroup");
            this.defaultItems.Add("Window.MovetoPreviousTabGroup");
            this.defaultItems.Add("Window.MoveToMainDocumentGroup");
            this.defaultItems.Add("OtherContextMenus.EasyMDIToolWindow.MoveAlltoNextTabGroup");
            this.defaultItems.Add("OtherContextMenus.EasyMDIToolWindow.MoveAlltoPreviousTabGroup");
            this.defaultItems.Add("OtherContextMenus.EasyMDIToolWindow.TfsAnnotateCopyFullPath");
            this.defaultItems.Add("OtherContextMenus.EasyMDIToolWindow.CloseAllButPinned");
        }

        /// <summary>
        /// Must run before either menu event fires, since the handlers rely on dte and commandInfo
        /// set here.
        /// </summary>
        public void OnConnection(ITabsStudioEngine engine_, DTE2 dte_, IVsPackage package_)
        {
            this.engine = engine_;
            this.dte = dte_;
            this.package = package_;

            this.commandInfo = new CommandInfo(this.dte);

            this.engine.OpeningTabExtensionContextMenu += new OpeningTabExtensionContextMenuEventHandler(this.OpeningTabExtensionContextMenu);
            this.engine.OpeningTabContextMenu += new OpeningTabContextMenuEventHandler(this.OpeningTabContextMenu);
        }

        public void OnDisconnection()
        {
            // A new delegate instance still removes the earlier one, because delegate equality
            // compares target and method.
            this.engine.OpeningTabExtensionContextMenu -= new OpeningTabExtensionContextMenuEventHandler(this.OpeningTabExtensionContextMenu);
            this.engine.OpeningTabContextMenu -= new OpeningTabContextMenuEventHandler(this.OpeningTabContextMenu);
        }

        private void OpeningTabExtensionContextMenu(object sender, OpeningTabExtensionContextMenuEventArgs e)
        {
            // All three conditions must hold; for an inactive extension nothing is added.
            if (!e.Tabs.IsGroupSelected || !e.Tab.IsTabSelected || !e.TabExtension.IsExtensionActive)
                return;

            this.AddExternalCommands(e.ContextMenu, this.IsDocumentWindow(e.TabExtension.Window));
        }

        private void OpeningTabContextMenu(object sender, OpeningTabContextMenuEventArgs e)
        {
            if (!e.Tabs.IsGroupSelected || !e.Tab.IsTabSelected)
                return;
            // The first active extension decides the window type; the break stops the commands
            // being added twice when several are active.
            foreach (TabExtension tabExtension in e.Tab.TabExtensions)
            {
                if (tabExtension.IsExtensionActive)
                {
                    this.AddExternalCommands(e.ContextMenu, this.IsDocumentWindow(tabExtension.Window));
                    break;
                }
            }
        }
        /// <summary>
        /// Copies Visual Studio's own tab menu for the kind of window into the menu, before the
        /// host's separator.
        /// </summary>
        private void AddExternalCommands(System.Windows.Controls.ContextMenu menu, bool isDocumentWindow)
        {
            // The command bar is looked up by name, and the window type chooses which one.
            CommandBar commandBar = ((CommandBars)this.dte.CommandBars)[isDocumentWindow ? "Easy MDI Document Window" : "Easy MDI Tool Window"];
            // Each item is inserted at the separator's current index, which places it after the
            // one inserted before it, so the built order is kept.
            foreach (object item in this.CreateExternalMenuItems(commandBar.Controls))
                this.PlaceMenuItem(item, menu);
        }
        private ArrayList CreateExternalMenuItems(CommandBarControls controls)
        {
            ArrayList menuItems = new ArrayList();
            // CommandBarControls is indexed from 1 up to Count inclusive.
            for (int index = 1; index <= controls.Count; ++index)
            {
                CommandBarControl control = controls[index];
                CommandStatus commandStatus = this.commandInfo.GetCommandStatus(control);
                // Control kinds other than buttons and popups are skipped even when visible.
                if (commandStatus.IsVisible && !this.IsDefaultCommand(control) && (control is CommandBarButton || control is CommandBarPopup))
                {
                    MenuItem menuItem = new MenuItem();
                    menuItem.Header = this.FormatMenuItemCaption(control.Caption);
                    menuItem.IsEnabled = commandStatus.IsEnabled;
                    menuItem.IsChecked = commandStatus.IsChecked;
                    if (control is CommandBarButton)
                    {
                        CommandBarButton commandBarButton = control as CommandBarButton;
                        // A new VsVersion is built per button. In WPF shells only the picture is
                        // read, through the alpha-keeping DIB route, and a failed read just leaves
                        // the item without an icon. Other shells pass picture and mask.
                        if (new VsVersion(this.dte).IsWpfShell())
                        {
                            stdole.StdPicture picture = null;
                            try
                            {
                                picture = ((_CommandBarButton)commandBarButton).Picture;
                            }
                            catch (Exception) { }

                            menuItem.Icon = StdOLEHelper.PictureToImage(picture);
                        }
                        else
                            menuItem.Icon = StdOLEHelper.PictureToImage(((_CommandBarButton)commandBarButton).Picture, ((_CommandBarButton)commandBarButton).Mask);
                        // control is declared inside the loop body, so each closure captures its
                        // own control rather than the last one.
                        menuItem.Click += (sender, e) => control.Execute();
                    }
                    if (control is CommandBarPopup)
                    {
                        ArrayList externalMenuItems = this.CreateExternalMenuItems((control as CommandBarPopup).Controls);
                        // A popup whose children were all filtered out adds nothing, not even its
                        // separator.
                        if (externalMenuItems.Count == 0)
                            continue;
                        foreach (object obj in externalMenuItems)
                            menuItem.Items.Add(obj);
                    }
                    // A separator goes only before a BeginGroup control and never first: for items
                    // A, then B with BeginGroup set, the list becomes A, Separator, B.
                    if (menuItems.Count != 0 && control.BeginGroup)
                        menuItems.Add(new Separator());
                    menuItems.Add(menuItem);
                }
            }
            return menuItems;
        }
        /// <summary>
        /// If the menu has no control named TabsStudioSeparator, the item is dropped; breaking
        /// right after the insert avoids enumerating the items collection after it has changed.
        /// </summary>
        private void PlaceMenuItem(object menuItem, System.Windows.Controls.ContextMenu menu)
        {
            foreach (object obj in menu.Items)
            {
                if (obj is System.Windows.Controls.Control && (obj as System.Windows.Controls.Control).Name.Equals("TabsStudioSeparator"))
                {
                    menu.Items.Insert(menu.Items.IndexOf(obj), menuItem);
                    break;
                }
            }
        }
        private string FormatMenuItemCaption(string s)
        {
            // Removes '&' access-key markers and doubles '_' so WPF shows it literally instead of
            // as an access key: "Save &All_x" becomes "Save All__x".
            return s.Replace("&", "").Replace("_", "__");
        }
        private bool IsDefaultCommand(CommandBarControl c)
        {
            return this.defaultItems.Contains(this.commandInfo.GetCommandName(c));
        }
        private bool IsDocumentWindow(EnvDTE.Window w)
        {
            return w.Type == EnvDTE.vsWindowType.vsWindowTypeDocument;
        }
    }
}
