using System;
using System.Windows.Forms;

using LiveUpdate.Properties;
using WUL.Forms;
using WUL.Localization;

namespace LiveUpdate.ControlPanel
{
    public partial class CheckUpdateControl : WSUserControl
    {
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnClose1 = new WUL.Forms.WSButton();
            this.lblProgressMsg = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // btnClose1
            // 
            this.btnClose1.BackColor = System.Drawing.Color.Transparent;
            this.btnClose1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.btnClose1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(53)))), ((int)(((byte)(68)))));
            this.btnClose1.GlyphSkin = "";
            this.btnClose1.Location = new System.Drawing.Point(327, 205);
            this.btnClose1.Margin = new System.Windows.Forms.Padding(4);
            this.btnClose1.Name = "btnClose1";
            this.btnClose1.Size = new System.Drawing.Size(85, 34);
            this.btnClose1.TabIndex = 5;
            this.btnClose1.Text = "Cancel";
            this.btnClose1.UseVisualStyleBackColor = true;
            this.btnClose1.Click += new System.EventHandler(this.btnClose1_Click);
            // 
            // lblProgressMsg
            // 
            this.lblProgressMsg.BackColor = System.Drawing.Color.Transparent;
            this.lblProgressMsg.Font = new System.Drawing.Font("Tahoma", 8F);
            this.lblProgressMsg.ForeColor = System.Drawing.Color.Silver;
            this.lblProgressMsg.Location = new System.Drawing.Point(21, 60);
            this.lblProgressMsg.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblProgressMsg.Name = "lblProgressMsg";
            this.lblProgressMsg.Size = new System.Drawing.Size(377, 36);
            this.lblProgressMsg.TabIndex = 6;
            this.lblProgressMsg.Text = "Checking new version.";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(21, 100);
            this.progressBar.Margin = new System.Windows.Forms.Padding(4);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(377, 24);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 7;
            this.progressBar.Click += new System.EventHandler(this.progressBar_Click);
            // 
            // CheckUpdateControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.lblProgressMsg);
            this.Controls.Add(this.btnClose1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "CheckUpdateControl";
            this.Size = new System.Drawing.Size(424, 252);
            this.Transparent = true;
            this.ResumeLayout(false);

        }

        #endregion
    }
}
