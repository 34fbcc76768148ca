/*
 * Runs a live update dialog that queries an update URL read from configuration, shows the answer
 * on one of three panels stacked at the same place, then downloads or reuses a setup file and
 * launches it once the user confirms. CheckUpdate starts the query, and LiveUpdateMgr reports back
 * through OnGetUpdate, which passes the response to CheckResponse. CheckResponse chooses a buy
 * page, a what's-new page or, for manual checks only, an up-to-date notice. Panels are switched
 * through the UpdateStep setter. Installing goes through DownloadUpdate, then either the real
 * download callbacks or VirtualDownLoad, and ends in SetUpdate, which reads back the values that
 * OnDownloadFileComplete stored in the ini file's downloaded-update section.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Net;
using WUL.Forms;
using WUL.Reg;
using WUL.Localization;
using System.Runtime.InteropServices;
using LiveUpdate.Properties;
using System.Collections.Generic;
using System.IO.Compression;
using LiveUpdate.ControlPanel;

namespace LiveUpdate 
{
    public partial class UpdateMainForm : LiIMateFormBase 
    {
        /// <summary>
        /// Pairs an UpdateStep value, stored as an int, with the panel shown for that step; pages
        /// holds one entry per panel.
        /// </summary>
        public struct panelMap
        {
            public int index;
            public Control control;
            public panelMap(int index, Control control)
            {
                this.control = control;
                this.index = index;
            }
        };

        /// <summary>
        /// Flag passed to MoveFileEx in SetUpdate to delay the file operation until the next
        /// restart.
        /// </summary>
        private const uint MOVEFILE_DELAY_UNTIL_REBOOT = 4;

		private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Set by CheckUpdate when the ini records a downloaded version newer than the running one
        /// and its setup file still exists; DownloadUpdate then considers reusing that file.
        /// </summary>
        private bool checkFileEx = false;
        /// <summary>
        /// Read through DownLoading; CheckUpdate resets it to false at the start of each check.
        /// </summary>
        private bool downLoading = false;

        /// <summary>
        /// Performs the query and the download; its UpdateResponse and FileName are read after its
        /// callbacks fire.
        /// </summary>
        internal LiveUpdateMgr liveUpdateMgr;
        List<panelMap> pages;

        /// <summary>
        /// pages must be filled before the last line sets UpdateStep, because the setter finds the
        /// panel to show by searching pages.
        /// </summary>
        public UpdateMainForm()
        {
            liveUpdateMgr = new LiveUpdateMgr();
            InitializeComponent();
            this.pages = new List<panelMap>();
            panelMap item = new panelMap((int)UpdateUtils.UpdateStep.usCheckUpdate, this.CheckPanel);
            this.pages.Add(item);
            item = new panelMap((int)UpdateUtils.UpdateStep.usWhatsNew, this.WhatNewPanel);
      		this.pages.Add(item);
            item = new panelMap((int)UpdateUtils.UpdateStep.usInformation, this.InformationPanel);
            this.pages.Add(item);
            // The form attaches its own handlers to the panels' public buttons: WhatNewPanel's
            // cancel and InformationPanel's close both just close the form, while CheckPanel's
            // button asks for confirmation first.
            this.WhatNewPanel.btnBuy.Click += new EventHandler(btnBuy_Click);
            this.WhatNewPanel.btnSetUp.Click += new EventHandler(btnSetUp_Click);
            this.InformationPanel.btnClose.Click += new EventHandler(btnClose_Click);
            this.WhatNewPanel.btnCancel.Click += new EventHandler(btnClose_Click);
            this.CheckPanel.btnClose1.Click += new EventHandler(btnClose1_Click);
            this.WhatNewPanel.btnVersion.Click += new EventHandler(btnVersion_Click);
            this.UpdateStep = UpdateUtils.UpdateStep.usCheckUpdate;
        }

        /// <summary>
        /// Aborts the manager's pending check or download before the panels and components are
        /// released.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
            liveUpdateMgr.Abort();
            this.pages.Clear();
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        #region 页面成员
        /// <summary>
        /// 正在下载
        /// </summary>
        public bool DownLoading
        {
            get { return downLoading; }
        }

        CheckUpdateMethod checkUpdateMethod;//检测更新方式
        public CheckUpdateMethod CheckUpdateMethod
        {
            get { return checkUpdateMethod; }
        }

        UpdateUtils.UpdateStep updateStep;
        public UpdateUtils.UpdateStep UpdateStep
        {
            get { return updateStep; }
            // Acts only when the step changes, so setting the current step again does nothing.
            // Example: setting usWhatsNew hides CheckPanel and InformationPanel, then shows
            // WhatNewPanel and brings it to the front over the other panels at the same location.
            set
            {
                if (updateStep != value)
                {
                    updateStep = value;
                    HideOldPage(updateStep);
                    Control control = GetMapControl(updateStep);
                    if (control != null)
                    {
                        control.Show();
                        control.BringToFront();
                    }
                }
            }
        }
        
        // 根据状态号获得指定的面板对象
        Control GetMapControl(UpdateUtils.UpdateStep updateStep)
        {
            // Linear scan that returns the first matching panel, or null when no entry has that
            // index; the setter then shows nothing, although HideOldPage has already hidden every
            // other page.
            foreach(panelMap p in this.pages)
            {
                if (p.index == (int)updateStep)
                    return p.control;
            }
           
            return null;
        }

        /// <summary>
        /// Hides every page except the target and leaves the target's visibility as it was; the
        /// setter shows it afterwards.
        /// </summary>
        void HideOldPage(UpdateUtils.UpdateStep updateStep)
        {
            foreach (panelMap p in this.pages)
            {
                if (p.index != (int)updateStep)
                    p.control.Hide();
            }
        }

        #endregion

        #region 下载升级档专用 相关方法
        /// <summary>
        /// Does nothing when the response carries no ExeUrl. It caches the localized status text
        /// and percent format here so the progress handlers can reuse them.
        /// </summary>
        public void DownloadUpdate()
        {
            if (!string.IsNullOrEmpty(liveUpdateMgr.UpdateResponse.ExeUrl))
            {
                saveDownLoadingText = ML.GetText("INF_UpdateDownloading", Resources.INF_UpdateDownloading);
                saveDownLoadingPercent = ML.GetText("INF_DownloadingPercent", Resources.INF_DownloadingPercent);                
                CheckPanel.lblProgressMsg.Text = saveDownLoadingText;

                if (!checkFileEx || new Version(liveUpdateMgr.UpdateResponse.NewestVersion).CompareTo(new Version(LiveUpdate.iniConfig.ReadValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SVersion, string.Empty))) > 0)
                    liveUpdateMgr.DownloadUpdateFile(new System.Net.DownloadProgressChangedEventHandler(OnDownloadProgressChanged),
                    new System.ComponentModel.AsyncCompletedEventHandler(OnDownloadFileComplete));
                else
                    VirtualDownLoad();
            }
        }

        /// <summary>
        /// Replays progress from 0 to 100 for the already saved setup file without touching the
        /// network, then hands the file to SetUpdate. Example: for a 2,000,000-byte file, step 50
        /// reports 1,000,000 of 2,000,000 bytes; the product is computed as long because
        /// FileInfo.Length is long.
        /// </summary>
        private void VirtualDownLoad()//充当下载更新档
        {
            string fileName = LiveUpdate.iniConfig.ReadValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SSetupFile, string.Empty);
            FileInfo file = new FileInfo(fileName);
            for (int i = 0; i <= 100; ++i)
            {
                this.CheckPanel.progressBar.Style = ProgressBarStyle.Blocks;
                this.CheckPanel.lblProgressMsg.Text = saveDownLoadingText + string.Format(saveDownLoadingPercent, UpdateUtils.GetFileSizeStr((i * file.Length / 100)),
                    UpdateUtils.GetFileSizeStr(file.Length));
                this.CheckPanel.progressBar.Value = i;
            }
            SetUpdate(fileName);
        }

        private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // The bar keeps its marquee style until the first nonzero percentage arrives, then
            // switches to blocks and shows received and total bytes.
            if (e.ProgressPercentage > 0)
            {
                this.CheckPanel.progressBar.Style = ProgressBarStyle.Blocks;
                this.CheckPanel.lblProgressMsg.Text =
                                saveDownLoadingText + string.Format(saveDownLoadingPercent,
                                                                    UpdateUtils.GetFileSizeStr(e.BytesReceived),
                                                                    UpdateUtils.GetFileSizeStr(e.TotalBytesToReceive));
            }
            this.CheckPanel.progressBar.Value = e.ProgressPercentage;
        }

        private void OnDownloadFileComplete(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
		    try
            {
                // Success needs both a full bar and no error. Otherwise the user is told, the form
                // closes, and any partial file is deleted.
                if (!(this.CheckPanel.progressBar.Value == 100 && e.Error == null))
                {
                	MessageBox.Show(this, ML.GetText("INF_DownloadUpdateFileFail", "Failed to download file.Please check if the Internet connection is correct."), String.Empty, MessageBoxButtons.OK);
                
                    Close();
                    if (File.Exists(liveUpdateMgr.FileName))
                        File.Delete(liveUpdateMgr.FileName);
                    return;
                }

                // Records the finished download so a later CheckUpdate can set checkFileEx and
                // SetUpdate can read back the email and key code; newEmail is the address that was
                // passed to CheckUpdate.
                LiveUpdate.iniConfig.WriteValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SEmail, newEmail);
                LiveUpdate.iniConfig.WriteValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SRegkeyCode, liveUpdateMgr.UpdateResponse.RegKeyCode);
                LiveUpdate.iniConfig.WriteValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SRegConfirmUrl, liveUpdateMgr.UpdateResponse.Confirm);
                LiveUpdate.iniConfig.WriteValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SVersion, liveUpdateMgr.UpdateResponse.NewestVersion);
                LiveUpdate.iniConfig.WriteBool(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SAutoInstall, false);
                LiveUpdate.iniConfig.WriteValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SSetupFile, liveUpdateMgr.FileName);
                SetUpdate(liveUpdateMgr.FileName);
            }
            catch (Exception)
            {}
        }
        #endregion

        #region 是否有新版本 相关方面
        /// <summary>
        /// Returns silently when no ini file is configured. The result arrives asynchronously in
        /// OnGetUpdate.
        /// </summary>
        public void CheckUpdate(CheckUpdateMethod method, string productId, string version, string email)
	    {	
            this.downLoading = false;
            this.checkUpdateMethod = method;
            if (String.IsNullOrEmpty(LiveUpdate.iniConfig.FileName))
                return;
            String saveVersion = LiveUpdate.iniConfig.ReadValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SVersion, "0.0.0.0");
            if (new Version(saveVersion).CompareTo(new Version(version)) > 0)
            {
                string saveFile = LiveUpdate.iniConfig.ReadValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SSetupFile, string.Empty);
                if (!string.IsNullOrEmpty(saveFile) && File.Exists(saveFile))
                    checkFileEx = true;
            }

            string url = GetUpdateUrl();
            if (!string.IsNullOrEmpty(url))
		    {
                newEmail = email;
                this.InformationPanel.lblInformation.Text = ML.GetText("INF_UpdateConnectServer", "Checking new version.");
			    // The configured URL is a format string filled with the product id, the version
			    // and the URL-encoded email; for example, a space in the email becomes + and @
			    // becomes %40.
			    url = string.Format(url, productId, version, WebUtility.UrlEncode(email));
			    liveUpdateMgr.CheckUpdate(url, new LiveUpdateMgr.LiveUpdateDoneHandler(OnGetUpdate));
			}
            else
            {
                // With no URL in either section, the dialog reports an invalid configuration and
                // closes.
                MessageBox.Show(ML.GetText("INF_LiveUpdateConfigInvalid", Resources.SLiveUpdateConfigInvalid), null
                                , MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this.Close();
            }
	    }

        /// <summary>
        /// Returns null without an ini file; it tries the HTTP section first and falls back to the
        /// system section.
        /// </summary>
        private string GetUpdateUrl()
        {
            if (string.IsNullOrEmpty(LiveUpdate.iniConfig.FileName))
                return null;

            string url = PrjUtil.ReadSystemEncryptStr(UpdateConsts.SHttpSec, UpdateConsts.SUpdateUrl);
            if (string.IsNullOrEmpty(url))
                url = PrjUtil.ReadSystemEncryptStr(UpdateConsts.SSystemSec, UpdateConsts.SUpdateUrl);
            return url;
        }

        /// <summary>
        /// Wraps a value in double quotes after removing any quotes inside it, so the value stays
        /// one argument; null becomes an empty quoted string. Example: He said "hi" becomes "He
        /// said hi".
        /// </summary>
        private static string QuoteArg(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", string.Empty) + "\"";
        }

        /// <summary>
        /// Cancel only closes the form. OK closes it and then asks the application to exit; the
        /// installer is launched only if no form vetoes the exit.
        /// </summary>
        private void SetUpdate(string fileName)
        {
            DialogResult result = MessageBox.Show(this, String.Format(Resources.INF_DownCompleted,
                ML.GetText("INF_ProductName", "ProductName")), "Information", MessageBoxButtons.OKCancel);
            if (result == DialogResult.OK)
            {
                Close();
                bool ex = false;
                bool cancel = false;
                try
                {
                    // Application.Exit with CancelEventArgs raises FormClosing on open forms and
                    // reports whether any of them cancelled.
                    System.ComponentModel.CancelEventArgs exitArgs = new System.ComponentModel.CancelEventArgs(cancel);
                    Application.Exit(exitArgs);
                    cancel = exitArgs.Cancel;
                }
                catch (Exception)
                {
                    ex = true;
                }
                finally
                {
                    if (!cancel)
                    {
                        // If the first exit attempt threw, a plain Application.Exit is tried
                        // before launching.
                        if (ex)
                            Application.Exit();

                        if (File.Exists(fileName))
                        {
			                string email = LiveUpdate.iniConfig.ReadValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SEmail, "");
			                string regKeyCode = LiveUpdate.iniConfig.ReadValue(UpdateConsts.SDownloadedUpdateSec,  UpdateConsts.SRegkeyCode,  "");
                            // With a null target and the delay-until-reboot flag, Windows is asked
                            // to remove the setup file at the next restart, so it can still be
                            // started from its current path now.
                            Win32NativeMethods.MoveFileEx(fileName, null, MOVEFILE_DELAY_UNTIL_REBOOT);
                            string args = null;
                            // Registered products pass the saved email and key code after
                            // /RegCode; both paths install silently into the application's startup
                            // folder.
                            if (WSProductReg.Registered)
                                args = string.Format("/SILENT /LiveUpdate /RegCode {0:s} {1:s} /DIR={2:s}", QuoteArg(email), QuoteArg(regKeyCode), QuoteArg(Application.StartupPath));
                            else
                                args = string.Format("/SILENT /LiveUpdate /DIR={0:s}", QuoteArg(Application.StartupPath));

	                        System.Diagnostics.Process.Start(fileName, args);
                        }
                    }
                }
            }
            Close();
        }

        public void OnGetUpdate(object sender, bool exception, UpdateResponse response)
        {
            // On failure the check panel shows the error, stops the marquee animation and relabels
            // its button.
            if (exception)
            {
                this.CheckPanel.lblProgressMsg.Text = ML.GetText("INF_UpdateFaildToDownladXML", "Update failed.Please check if the Internet connection is correct.");
                this.CheckPanel.progressBar.Style = ProgressBarStyle.Blocks;//结束进度条读动画
                this.CheckPanel.btnClose1.Text = "OK";

            }
            else
                this.CheckResponse(response);
        }

		private void CheckResponse(UpdateResponse response)
		{
            // Setup is only possible when the server returned an installer URL.
            this.WhatNewPanel.btnSetUp.Enabled = !String.IsNullOrEmpty(response.ExeUrl);

            //是否更新
            if (this.CheckUpdateMethod == CheckUpdateMethod.cumAuto)
            {
                // Automatic checks stop silently once the skip flag is set; otherwise btnVersion
                // is shown, and it sets that flag.
                if (LiveUpdate.iniConfig.ReadBool(UpdateConsts.SSystemSec, UpdateConsts.SSkipCheck, false))
                    return;
                this.WhatNewPanel.btnVersion.Visible = true;
            }

            string sUpdate;
            // Two or more listed versions select the multi-version headline.
            if (response.VersionList.Count > 1)
                sUpdate = Resources.INF_Multi_version;
            else
                sUpdate = Resources.INF_OneVersion;

            //buy
            if (!(string.IsNullOrEmpty(response.BuyUrl) || !String.IsNullOrEmpty(response.ExeUrl)))
            {
                this.WhatNewPanel.btnSetUp.Visible = false;
                this.WhatNewPanel.btnBuy.Visible = true;
                this.WhatNewPanel.btnBuy.Enabled = true;
                this.UpdateStep = UpdateUtils.UpdateStep.usWhatsNew;
                this.Show();
                string sHead = String.Format("<h5><b>{0:s}</b></h5>", ML.GetText("INF_BuyNewVersion", sUpdate));
                // The BuyUrl text is placed into the page between the headline and the what's-new
                // HTML.
                this.WhatNewPanel.WhatNewWEB.DocumentText = sHead + response.BuyUrl + response.WhatsNewHtml;
                this.Update();
            } 
            else //update
            {
                if (!string.IsNullOrEmpty(response.ExeUrl))
                {
                    this.WhatNewPanel.btnSetUp.Enabled = true;
                    this.WhatNewPanel.btnSetUp.Visible = true;
                    this.WhatNewPanel.btnBuy.Visible = false;
                    this.Show();
                    this.UpdateStep = UpdateUtils.UpdateStep.usWhatsNew;

                    string sHead = String.Format("<h5><b>{0:s}</b></h5>", ML.GetText("INF_UpdateNewVersion", sUpdate));
                    this.WhatNewPanel.WhatNewWEB.DocumentText = sHead + response.WhatsNewHtml;
                   
                    this.Update();
                }
                else
                {
                    // With neither an installer nor a buy page, only manual checks show the
                    // latest-version notice; automatic checks show nothing. Exceptions from
                    // Invoke, for example when the window has no handle, are ignored.
                    if (CheckUpdateMethod == CheckUpdateMethod.cumManual)
                    {
                        // 这里处于非UI线程，所以设置位置的情况无法反映。
                        try
                        {
                            this.Invoke(new UIdelegate(UIProgressBar));
                        }
                        catch (System.Exception)
                        { }
                    }
                }
            }
		}

        public delegate void UIdelegate();
        /// <summary>
        /// Runs on the UI thread through Invoke; it shows the form with the information panel
        /// carrying the latest-version text.
        /// </summary>
        public void UIProgressBar()
        {
            this.Show();
            this.InformationPanel.lblInformation.Text = ML.GetText("INF_UpdateLastVersion", Resources.INF_UpdateLastVersion);
            this.UpdateStep = UpdateUtils.UpdateStep.usInformation;
            this.Update();
        }
        #endregion

        #region 按钮事件
        private void btnSetUp_Click(object sender, EventArgs e)
        {
            // Switches to the check panel first so the download progress is visible.
            this.UpdateStep = UpdateUtils.UpdateStep.usCheckUpdate;
            DownloadUpdate();
        }

        private void btnBuy_Click(object sender, EventArgs e)
        {
            // Opens the purchase URL with the shell's default handler.
            if (!string.IsNullOrEmpty(liveUpdateMgr.UpdateResponse.BuyUrl))
                System.Diagnostics.Process.Start(liveUpdateMgr.UpdateResponse.BuyUrl);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnClose1_Click(object sender, EventArgs e)
        {
            // After confirmation, it aborts the manager, closes the form and removes any partly
            // downloaded file.
            DialogResult result = MessageBox.Show(this, "Are you sure to cancel?", "Information", MessageBoxButtons.OKCancel);
            if (result == DialogResult.OK)
            {
                liveUpdateMgr.Abort();
			    this.Close();
                if (File.Exists(liveUpdateMgr.FileName))
                    File.Delete(liveUpdateMgr.FileName);
            }
        }

        private void btnVersion_Click(object sender, EventArgs e)
        {
            // Saves the skip flag that CheckResponse reads to suppress later automatic checks.
            LiveUpdate.iniConfig.WriteBool(UpdateConsts.SSystemSec, UpdateConsts.SSkipCheck, true);
            Close();
        }
        #endregion

        private void UpdateMainForm_Load(object sender, EventArgs e)
        {
            this.Icon = Resources.mainicon;
        }
    }
}
