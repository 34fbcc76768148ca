/*
 * Shows one message with a Close button beneath it, and the label cuts long text short with an
 * ellipsis. Both controls are public fields, so the hosting form sets the text and handles the
 * click itself.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using WUL.Forms;

namespace LiveUpdate.ControlPanel
{
	[ToolboxItem(true)]
	public class InformationControl : WSUserControl
	{
		private System.ComponentModel.IContainer components = null;
        public Label lblInformation;
        public WSButton btnClose;

		public InformationControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Disposes the designer container only on explicit disposal, then passes control to the
		/// base class.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            this.lblInformation = new System.Windows.Forms.Label();
            this.btnClose = new WUL.Forms.WSButton();
            this.SuspendLayout();
            // 
            // lblInformation
            // 
            this.lblInformation.AutoEllipsis = true;
            this.lblInformation.Font = new System.Drawing.Font("Tahoma", 8F);
            this.lblInformation.ForeColor = System.Drawing.Color.Silver;
            this.lblInformation.Location = new System.Drawing.Point(36, 50);
            this.lblInformation.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblInformation.Name = "lblInformation";
            this.lblInformation.Size = new System.Drawing.Size(368, 52);
            this.lblInformation.TabIndex = 5;
            this.lblInformation.Click += new System.EventHandler(this.lblInformation_Click);
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.Color.Transparent;
            this.btnClose.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.btnClose.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(53)))), ((int)(((byte)(68)))));
            this.btnClose.GlyphSkin = "";
            this.btnClose.Location = new System.Drawing.Point(327, 205);
            this.btnClose.Margin = new System.Windows.Forms.Padding(4);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(85, 34);
            this.btnClose.TabIndex = 6;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // InformationControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lblInformation);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "InformationControl";
            this.Size = new System.Drawing.Size(424, 252);
            this.Transparent = true;
            this.Load += new System.EventHandler(this.InformationControl_Load);
            this.ResumeLayout(false);

        }
		#endregion

        private void InformationControl_Load(object sender, EventArgs e)
        {         
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
        }

        private void lblInformation_Click(object sender, EventArgs e)
        {

        }
	}
}
