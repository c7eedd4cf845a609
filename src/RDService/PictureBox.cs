/*
 * An empty class whose name hides the Windows Forms PictureBox inside RDService.
 */
using System.Windows.Forms;

namespace RDService
{
    class PictureBox
    {
        public PictureBox()
        {
        }
    }
}
