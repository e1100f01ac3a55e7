/*
 * Subclasses AxHost only to reach its protected conversion from an OLE picture to a System.Drawing
 * image.
 */
using System.Windows.Forms;
using System.Drawing;
using stdole;

namespace TabsStudioXMenu
{
    internal class AxHostConverter : AxHost
    {
        private AxHostConverter() : base("") {}

        public static Image PictureFromIPicture(StdPicture image)
        {
            return AxHost.GetPictureFromIPicture(image);
        }
    }
}
