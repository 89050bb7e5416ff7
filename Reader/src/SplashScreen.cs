/*
 * Shows the embedded splash image in a borderless window of the same size, kept out of the taskbar
 * and centred on its parent.
 */
using System.Drawing;
using System.Windows.Forms;
using Reader.Helpers;

namespace Reader
{
    public class SplashScreen : Form
    {
        public SplashScreen()
        {
            // Get throws when the image is not embedded, so the window can't be built without it.
            BackgroundImage = Image.FromStream(AssemblyFileStream.Get("splash.png", ".png"));
            ClientSize = BackgroundImage.Size;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
        }
    }
}
