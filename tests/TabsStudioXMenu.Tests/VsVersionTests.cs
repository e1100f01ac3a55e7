/*
 * Checks how VsVersion classifies a host from DTE2.Name and DTE2.Version alone, using Moq mocks
 * that set up only those two properties.
 */
using System;
using EnvDTE80;
using Moq;
using Xunit;
using AddinsCommon;

namespace TabsStudioXMenu.Tests
{
    public class VsVersionTests
    {
        private const string VisualStudio = "Microsoft Visual Studio";
        private const string ManagementStudio = "Microsoft SQL Server Management Studio";

        private static DTE2 Host(string name, string version)
        {
            Mock<DTE2> dte = new Mock<DTE2>();
            dte.Setup(d => d.Name).Returns(name);
            dte.Setup(d => d.Version).Returns(version);
            return dte.Object;
        }

        /// <summary>
        /// In these rows, Visual Studio 10.0 and 12.0 count as a WPF shell only, 14.0 and 15.0
        /// count as both, and 9.0 and 16.0 count as neither. The Management Studio rows cover the
        /// same three outcomes with their own version strings.
        /// </summary>
        [Theory]
        [InlineData(VisualStudio, "9.0", false, false)]
        [InlineData(VisualStudio, "10.0", true, false)]
        [InlineData(VisualStudio, "12.0", true, false)]
        [InlineData(VisualStudio, "14.0", true, true)]
        [InlineData(VisualStudio, "15.0", true, true)]
        [InlineData(VisualStudio, "16.0", false, false)]
        [InlineData(ManagementStudio, "2007.0100.1600.22", false, false)]
        [InlineData(ManagementStudio, "2011.0110.2100.60", true, false)]
        [InlineData(ManagementStudio, "2015.0130.1601.5", true, true)]
        public void MapsHostAndVersionOntoShellGeneration(string name, string version, bool isWpfShell, bool isExtension)
        {
            VsVersion vsVersion = new VsVersion(Host(name, version));

            Assert.Equal(isWpfShell, vsVersion.IsWpfShell());
            Assert.Equal(isExtension, vsVersion.IsExtension());
        }

        [Fact]
        public void ShortManagementStudioVersionThrows()
        {
            // The constructor itself throws for this shorter Management Studio version string,
            // before either query is made.
            Assert.Throws<ArgumentOutOfRangeException>(() => new VsVersion(Host(ManagementStudio, "2011.1")));
        }
    }
}
