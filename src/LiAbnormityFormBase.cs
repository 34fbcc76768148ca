using System.Drawing;
using System.Windows.Forms;

namespace LiveUpdate
{
    /// <summary>
    /// Base of the update window: a form with the skin settings that its designer code sets.
    /// </summary>
    public class LiAbnormityFormBase : Form
    {
        public string BackgroundSkin { get; set; }

        public int CaptionHeight { get; set; }

        public Rectangle CloseButtonBounds { get; set; }
    }
}
