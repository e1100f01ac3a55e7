/*
 * Resolves a command-bar control to its DTE command and reports whether it should be shown,
 * enabled and checked. The host's command dispatcher is fetched once, through the DTE's OLE
 * service provider. Each query first asks that dispatcher for the command's OLECMDF flags. If
 * there is no dispatcher or the query fails, the control's own Visible and Enabled values are
 * used, and the command is reported unchecked.
 */
using System;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using AddinsCommon;

namespace TabsStudioXMenu
{
    internal class CommandInfo
    {
        private DTE2 dte;
        private IOleCommandTarget hostCommandDispatcher;

        public CommandInfo(DTE2 dte_)
        {
            this.dte = dte_;

            ServiceProvider serviceProvider = new ServiceProvider(this.dte as Microsoft.VisualStudio.OLE.Interop.IServiceProvider);
            if (serviceProvider != null)
                this.hostCommandDispatcher = serviceProvider.GetService(typeof (SUIHostCommandDispatcher)) as IOleCommandTarget;
        }

        public CommandStatus GetCommandStatus(CommandBarControl c)
        {
            OLECMDFWrapper commandStatus = this.QueryStatus(c);
            if (commandStatus != null)
                return new CommandStatus(commandStatus.IsSupported() && !commandStatus.IsInvisible() && !commandStatus.IsDefHide(), commandStatus.IsEnabled(), commandStatus.IsLatched());
            else
                return new CommandStatus(c.Visible, c.Enabled, false);
        }
        public string GetCommandName(CommandBarControl c)
        {
            return this.GetCommand(c).Name;
        }
        private Command GetCommand(CommandBarControl c)
        {
            // The DTE maps the control to a command group GUID string and numeric ID, which then
            // look up the Command object.
            string guid;
            int id;
            dte.Commands.CommandInfo(c, out guid, out id);
            return dte.Commands.Item(guid, id);
        }
        private OLECMDFWrapper QueryStatus(CommandBarControl c)
        {
            if (this.hostCommandDispatcher != null)
            {
                Command command = this.GetCommand(c);
                OLECMD olecmd = new OLECMD();
                olecmd.cmdID = (uint) command.ID;
                OLECMD[] rgCmds = new OLECMD[1] {olecmd};
                // The command's GUID string becomes the command group, and its ID becomes the
                // single entry in the one-element query array.
                Guid cmdGroup = new Guid(command.Guid);
                // Any failure HRESULT drops to the fallback status.
                if (this.hostCommandDispatcher.QueryStatus(ref cmdGroup, 1U, rgCmds, IntPtr.Zero) == VSConstants.S_OK)
                    return new OLECMDFWrapper((OLECMDF) rgCmds[0].cmdf);
            }
            // Also reached when no dispatcher was found, which sends GetCommandStatus to the
            // control's own properties.
            return null;
        }
    }
}
