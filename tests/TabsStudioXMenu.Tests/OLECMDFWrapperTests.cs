/*
 * Checks that each OLECMDFWrapper query reads only its own flag. The two wrappers split the five
 * flags between them, so each query must be true on exactly one wrapper and false on the other.
 */
using Microsoft.VisualStudio.OLE.Interop;
using Xunit;

namespace TabsStudioXMenu.Tests
{
    public class OLECMDFWrapperTests
    {
        [Fact]
        public void EachQuestionReadsItsOwnBit()
        {
            OLECMDFWrapper supportedAndLatched = new OLECMDFWrapper(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_LATCHED);
            OLECMDFWrapper enabledHidden = new OLECMDFWrapper(OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_INVISIBLE | OLECMDF.OLECMDF_DEFHIDEONCTXTMENU);

            Assert.True(supportedAndLatched.IsSupported());
            Assert.True(supportedAndLatched.IsLatched());
            Assert.False(supportedAndLatched.IsEnabled());
            Assert.False(supportedAndLatched.IsInvisible());
            Assert.False(supportedAndLatched.IsDefHide());

            // False here shows that IsSupported and IsLatched ignore the three bits set on this
            // wrapper.
            Assert.False(enabledHidden.IsSupported());
            Assert.False(enabledHidden.IsLatched());
            Assert.True(enabledHidden.IsEnabled());
            Assert.True(enabledHidden.IsInvisible());
            Assert.True(enabledHidden.IsDefHide());
        }
    }
}
