/*
 * Wraps the OLECMDF flag set that a command-status query returns and answers one flag test per
 * method, all through IsSet.
 */
using Microsoft.VisualStudio.OLE.Interop;

namespace TabsStudioXMenu
{
    internal class OLECMDFWrapper
    {
        private OLECMDF value;

        public OLECMDFWrapper(OLECMDF value_)
        {
            value = value_;
        }
        /// <returns>is command supported</returns>
        public bool IsSupported()
        {
            return IsSet(OLECMDF.OLECMDF_SUPPORTED);
        }
        /// <returns>is command enabled</returns>
        public bool IsEnabled()
        {
            return IsSet(OLECMDF.OLECMDF_ENABLED);
        }
        /// <returns>is command checked</returns>
        public bool IsLatched()
        {
            return IsSet(OLECMDF.OLECMDF_LATCHED);
        }
        /// <returns>is command hidden</returns>
        public bool IsInvisible()
        {
            return IsSet(OLECMDF.OLECMDF_INVISIBLE);
        }

        /// <summary>
        /// CommandInfo treats this flag like invisibility when deciding whether a command is shown.
        /// </summary>
        public bool IsDefHide()
        {
             return IsSet(OLECMDF.OLECMDF_DEFHIDEONCTXTMENU);
        }

        private bool IsSet(OLECMDF flag)
        {
            // All bits of the flag must be set; for value SUPPORTED|ENABLED, IsSet(ENABLED) is
            // true and IsSet(LATCHED) is false.
            return (value & flag) == flag;
        }
    }
}
