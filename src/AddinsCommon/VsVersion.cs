/*
 * Works out once, from the DTE host's name and version string, which host shell is running, and
 * keeps that single value so the two query methods are plain comparisons on it. Detection runs in
 * the constructor, so an instance reflects the host as it was when built.
 */
using System;
using EnvDTE80;

namespace AddinsCommon
{
    internal class VsVersion
    {
        private DTE2 dte;
        private VsVersion.Version version;

        public VsVersion(DTE2 dte_)
        {
            this.dte = dte_;
            version = this.DetectVersion();
        }

        public bool IsWpfShell()
        {
            // True for VS2010, VS11, VS14, SSMS2012 and SSMS2016; only VS2008 and SSMS answer
            // false.
            if (version != VsVersion.Version.VS2010 && version != VsVersion.Version.VS11 && version != VsVersion.Version.VS14 && version != VsVersion.Version.SSMS2012)
                return version == VsVersion.Version.SSMS2016;
            else
                return true;
        }

        public bool IsExtension()
        {
            // Narrower than IsWpfShell: only VS14 and SSMS2016 answer true.
            if (version != VsVersion.Version.VS14)
                return version == VsVersion.Version.SSMS2016;
            else
                return true;
        }

        private VsVersion.Version DetectVersion()
        {
            if (dte.Name.Equals("Microsoft SQL Server Management Studio"))
            {
                // The major number is taken as the two characters at index 6 of the version string
                // and compared as text.
                string majorVersion = dte.Version.Substring(6, 2);
                if (majorVersion.Equals("13"))
                    return VsVersion.Version.SSMS2016;
                if (majorVersion.Equals("11") || majorVersion.Equals("12"))
                    return VsVersion.Version.SSMS2012;
                else
                    return VsVersion.Version.SSMS;
            }
            if (dte.Version.Equals("10.0"))
                return VsVersion.Version.VS2010;
            if (dte.Version.Equals("11.0") || dte.Version.Equals("12.0"))
                return VsVersion.Version.VS11;
            // Both "14.0" and "15.0" map to VS14; any version string not matched above falls
            // through to VS2008.
            if (dte.Version.Equals("14.0") || dte.Version.Equals("15.0"))
                return VsVersion.Version.VS14;
            else
                return VsVersion.Version.VS2008;
        }

        private enum Version
        {
            VS2008,
            VS2010,
            VS11,
            VS14,
            SSMS,
            SSMS2012,
            SSMS2016,
        }
    }
}
