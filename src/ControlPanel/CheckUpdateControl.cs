/*
 * Provides the progress view shown while an update is checked for and downloaded: a status label,
 * a progress bar that starts in marquee style, and a cancel button. They are public fields, so the
 * hosting form can set their text and progress and attach its own click handler.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using WUL.Forms;

namespace LiveUpdate.ControlPanel
{
	[ToolboxItem(true)]
    public partial class CheckUpdateControl : WUL.Forms.WSUserControl
	{
		private System.ComponentModel.IContainer components = null;
        public WSButton btnClose1;
        public Label lblProgressMsg;
        public ProgressBar progressBar;

		public CheckUpdateControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        private void btnClose1_Click(object sender, EventArgs e)
        {
         }

        private void progressBar_Click(object sender, EventArgs e)
        {
        }
	}
}
