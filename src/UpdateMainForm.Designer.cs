using System;
using System.Drawing;
using System.Windows.Forms;
using LiveUpdate.ControlPanel;
using LiveUpdate.Properties;

namespace LiveUpdate
{
    partial class UpdateMainForm
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.CheckPanel = new CheckUpdateControl();
            this.InformationPanel = new InformationControl();
            this.WhatNewPanel = new WhatNewControl();
            this.SuspendLayout();
            // 
            // CheckPanel
            // 
            this.CheckPanel.BackColor = System.Drawing.Color.Transparent;
            this.CheckPanel.BackgroundSkin = "";
            this.CheckPanel.Location = new System.Drawing.Point(2, 26);
            this.CheckPanel.Margin = new System.Windows.Forms.Padding(4);
            this.CheckPanel.Name = "CheckPanel";
            this.CheckPanel.Size = new System.Drawing.Size(424, 252);
            this.CheckPanel.TabIndex = 2;
            this.CheckPanel.Transparent = true;
            // 
            // InformationPanel
            // 
            this.InformationPanel.BackColor = System.Drawing.Color.Transparent;
            this.InformationPanel.BackgroundSkin = "";
            this.InformationPanel.Location = new System.Drawing.Point(2, 26);
            this.InformationPanel.Margin = new System.Windows.Forms.Padding(4);
            this.InformationPanel.Name = "InformationPanel";
            this.InformationPanel.Size = new System.Drawing.Size(424, 252);
            this.InformationPanel.TabIndex = 1;
            this.InformationPanel.Transparent = true;
            // 
            // WhatNewPanel
            // 
            this.WhatNewPanel.BackColor = System.Drawing.Color.Transparent;
            this.WhatNewPanel.BackgroundSkin = "";
            this.WhatNewPanel.Location = new System.Drawing.Point(2, 26);
            this.WhatNewPanel.Name = "WhatNewPanel";
            this.WhatNewPanel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 54);
            this.WhatNewPanel.Size = new System.Drawing.Size(424, 252);
            this.WhatNewPanel.TabIndex = 0;
            this.WhatNewPanel.Transparent = true;
            // 
            // UpdateMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(166)))), ((int)(((byte)(171)))), ((int)(((byte)(190)))));
            this.BackgroundSkin = "HelpSkinForm";
            this.CaptionHeight = 0;
            this.ClientSize = new System.Drawing.Size(428, 278);
            this.Controls.Add(this.CheckPanel);
            this.Controls.Add(this.InformationPanel);
            this.Controls.Add(this.WhatNewPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateMainForm";
            this.Text = "Live Update";
            this.TransparencyKey = System.Drawing.Color.FromArgb(((int)(((byte)(166)))), ((int)(((byte)(171)))), ((int)(((byte)(190)))));
            this.Load += new System.EventHandler(this.UpdateMainForm_Load);
            this.ResumeLayout(false);

        }

        #endregion

        //panel
        private WhatNewControl WhatNewPanel;
        private InformationControl InformationPanel;
        private CheckUpdateControl CheckPanel;

        string saveDownLoadingText;
        string saveDownLoadingPercent;
        private string newEmail;
    }
}
