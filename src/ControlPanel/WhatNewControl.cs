/*
 * A panel for the update window's what's-new step: a WebBrowser docked to fill the control shows a
 * page, and four buttons sit in the 54-pixel strip that the bottom padding keeps free below it
 * (252 high minus 54 leaves the browser's 198). btnVersion (Skip) and btnBuy start hidden. The
 * parts are public fields, so code outside the control sets them directly.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using WUL.Forms;

namespace LiveUpdate.ControlPanel
{
    [ToolboxItem(true)]
    public class WhatNewControl : WSUserControl
    {
        private System.ComponentModel.IContainer components = null;
        public WebBrowser WhatNewWEB;
        public WSButton btnVersion;
        public WSButton btnBuy;
        public WSButton btnSetUp;
        public WSButton btnCancel;

        public WhatNewControl()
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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.WhatNewWEB = new System.Windows.Forms.WebBrowser();
            this.btnVersion = new WUL.Forms.WSButton();
            this.btnBuy = new WUL.Forms.WSButton();
            this.btnSetUp = new WUL.Forms.WSButton();
            this.btnCancel = new WUL.Forms.WSButton();
            this.SuspendLayout();
            // 
            // WhatNewWEB
            // 
            this.WhatNewWEB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WhatNewWEB.Location = new System.Drawing.Point(0, 0);
            this.WhatNewWEB.MinimumSize = new System.Drawing.Size(20, 20);
            this.WhatNewWEB.Name = "WhatNewWEB";
            this.WhatNewWEB.Size = new System.Drawing.Size(424, 198);
            this.WhatNewWEB.TabIndex = 0;
            // 
            // btnVersion
            // 
            this.btnVersion.BackColor = System.Drawing.Color.Transparent;
            this.btnVersion.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.btnVersion.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(53)))), ((int)(((byte)(68)))));
            this.btnVersion.GlyphSkin = "";
            this.btnVersion.Location = new System.Drawing.Point(12, 205);
            this.btnVersion.Margin = new System.Windows.Forms.Padding(4);
            this.btnVersion.Name = "btnVersion";
            this.btnVersion.Size = new System.Drawing.Size(122, 34);
            this.btnVersion.TabIndex = 1;
            this.btnVersion.Text = "Skip";
            this.btnVersion.UseVisualStyleBackColor = true;
            this.btnVersion.Visible = false;
            // 
            // btnBuy
            // 
            this.btnBuy.BackColor = System.Drawing.Color.Transparent;
            this.btnBuy.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.btnBuy.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(53)))), ((int)(((byte)(68)))));
            this.btnBuy.GlyphSkin = "";
            this.btnBuy.Location = new System.Drawing.Point(141, 205);
            this.btnBuy.Margin = new System.Windows.Forms.Padding(4);
            this.btnBuy.Name = "btnBuy";
            this.btnBuy.Size = new System.Drawing.Size(85, 34);
            this.btnBuy.TabIndex = 2;
            this.btnBuy.Text = "Buy";
            this.btnBuy.UseVisualStyleBackColor = true;
            this.btnBuy.Visible = false;
            // 
            // btnSetUp
            // 
            this.btnSetUp.BackColor = System.Drawing.Color.Transparent;
            this.btnSetUp.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.btnSetUp.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(53)))), ((int)(((byte)(68)))));
            this.btnSetUp.GlyphSkin = "";
            this.btnSetUp.Location = new System.Drawing.Point(234, 205);
            this.btnSetUp.Margin = new System.Windows.Forms.Padding(4);
            this.btnSetUp.Name = "btnSetUp";
            this.btnSetUp.Size = new System.Drawing.Size(85, 34);
            this.btnSetUp.TabIndex = 3;
            this.btnSetUp.Text = "Setup";
            this.btnSetUp.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.btnCancel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(53)))), ((int)(((byte)(68)))));
            this.btnCancel.GlyphSkin = "";
            this.btnCancel.Location = new System.Drawing.Point(327, 205);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(85, 34);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // WhatNewControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.WhatNewWEB);
            this.Controls.Add(this.btnVersion);
            this.Controls.Add(this.btnBuy);
            this.Controls.Add(this.btnSetUp);
            this.Controls.Add(this.btnCancel);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "WhatNewControl";
            this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 54);
            this.Size = new System.Drawing.Size(424, 252);
            this.Transparent = true;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
