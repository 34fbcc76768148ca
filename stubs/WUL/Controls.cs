// Stand-ins for WUL's skinned controls. No skin art exists, so they draw as a plain Button
// and UserControl; the skin names are kept for the designer code that sets them.
using System.Windows.Forms;

namespace WUL.Forms
{
    public class WSButton : Button
    {
        public string GlyphSkin { get; set; }
    }

    public class WSUserControl : UserControl
    {
        public string BackgroundSkin { get; set; }

        public bool Transparent { get; set; }
    }
}
