/*
 * Tests the update check as started by LiveUpdate.CheckAppUpdate, and the window it leaves in
 * LiveUpdate.updateForm. The check is pointed at a local port where nothing answers, so every
 * request fails. Where a test needs a server's answer, it waits for that failed request to end. It
 * then hands a made-up UpdateResponse to the window's OnGetUpdate, shaped like LiveUpdateMgr's
 * done handler: the manager as sender, no exception, the response.
 */
using System;
using System.Windows.Forms;
using LiveUpdate.ControlPanel;
using Xunit;

namespace LiveUpdate.Tests
{
    public class CheckTests : TestSupport
    {
        // Port 1 refuses at once: a server that doesn't answer.
        private const string NoServer = "http://localhost:1/update?product={0}&version={1}&email={2}";

        [Fact]
        public void ManualCheckWithoutAnAddressShowsTheConfigurationErrorAndCloses()
        {
            // Set before the call because the configuration error box comes up while
            // CheckAppUpdate runs, with no update address written yet.
            AnswerMessageBoxes(DialogResult.OK);
            LiveUpdate.CheckAppUpdate(null, CheckUpdateMethod.cumManual, "1", "me@example.com");

            Assert.Equal(new[] { "Live update configuration error" }, MessageBoxTexts);
            Assert.True(LiveUpdate.updateForm.IsDisposed);
        }

        [Fact]
        public void ManualCheckWithNoAnswerShowsTheFailureOnTheCheckPanel()
        {
            WriteUpdateUrl(NoServer);
            LiveUpdate.CheckAppUpdate(null, CheckUpdateMethod.cumManual, "1", "me@example.com");
            UpdateMainForm form = LiveUpdate.updateForm;
            Assert.True(form.Visible);

            // LiveUpdateMgr clears its client in the completion delegate just before calling the
            // handler, so IsBusy turning false marks the failed request as handed on.
            WaitFor(() => !form.liveUpdateMgr.IsBusy);
            CheckUpdateControl panel = Field<CheckUpdateControl>(form, "CheckPanel");
            Assert.Equal(UpdateUtils.UpdateStep.usCheckUpdate, form.UpdateStep);
            Assert.StartsWith("Update failed.", panel.lblProgressMsg.Text);
            Assert.Equal("OK", panel.btnClose1.Text);
        }

        [Fact]
        public void AutomaticCheckIsDueOnlyAfterTheUpdatePeriod()
        {
            WriteUpdateUrl(NoServer);
            DateTime yesterday = DateTime.Today.AddDays(-1);
            // With the last check a day ago, each period is traced against one elapsed day: 0
            // means never, 2 is not yet due, and 1 is due.
            Ini.WriteDateTime(UpdateConsts.SSystemSec, UpdateConsts.SLastUpdateTime, yesterday);

            // A period of zero turns automatic checks off; one of two days isn't due yet.
            foreach (int period in new[] { 0, 2 })
            {
                LiveUpdate.SetUpdatePeriod(period);
                LiveUpdate.CheckAppUpdate(null, CheckUpdateMethod.cumAuto, "1", "me@example.com");
                Assert.False(LiveUpdate.updateForm.liveUpdateMgr.IsBusy);
                // A check that is not due leaves the stored time untouched.
                Assert.Equal(yesterday, Ini.ReadDateTime(UpdateConsts.SSystemSec, UpdateConsts.SLastUpdateTime, DateTime.MinValue));
            }

            LiveUpdate.SetUpdatePeriod(1);
            LiveUpdate.CheckAppUpdate(null, CheckUpdateMethod.cumAuto, "1", "me@example.com");
            UpdateMainForm form = LiveUpdate.updateForm;
            Assert.True(form.liveUpdateMgr.IsBusy);
            // A due check stamps the current time when it starts, not when it ends, so the stamp
            // is already within the last minute while the request is still busy.
            Assert.True(Ini.ReadDateTime(UpdateConsts.SSystemSec, UpdateConsts.SLastUpdateTime, DateTime.MinValue) > DateTime.Now.AddMinutes(-1));

            // A failed automatic check shows nothing.
            WaitFor(() => !form.liveUpdateMgr.IsBusy);
            // A hidden window with no request under way is also what makes Program's idle loop
            // exit.
            Assert.False(form.Visible);
        }

        [Fact]
        public void AutomaticCheckShowsANewerVersionUntilItIsSkipped()
        {
            WriteUpdateUrl(NoServer);
            LiveUpdate.SetUpdatePeriod(1);
            UpdateResponse newer = new UpdateResponse { NewestVersion = "9.0.0.0", ExeUrl = "http://localhost:1/files/Setup.exe", WhatsNewHtml = "<p>New</p>" };
            newer.VersionList.Add("9.0.0.0");

            LiveUpdate.CheckAppUpdate(null, CheckUpdateMethod.cumAuto, "1", "me@example.com");
            UpdateMainForm form = LiveUpdate.updateForm;
            WaitFor(() => !form.liveUpdateMgr.IsBusy);
            form.OnGetUpdate(form.liveUpdateMgr, false, newer);
            WhatNewControl panel = Field<WhatNewControl>(form, "WhatNewPanel");
            Assert.True(form.Visible);
            Assert.Equal(UpdateUtils.UpdateStep.usWhatsNew, form.UpdateStep);
            // The designer hides btnVersion; the automatic check shows it.
            Assert.True(panel.btnVersion.Visible);
            Assert.True(panel.btnSetUp.Visible);

            panel.btnVersion.PerformClick();
            // The skip click stores SkipCheck and closes the window.
            Assert.True(Ini.ReadBool(UpdateConsts.SSystemSec, UpdateConsts.SSkipCheck, false));
            Assert.True(form.IsDisposed);

            // Backdating by two days makes the period-1 check due again, so the only difference
            // from the first run is the stored SkipCheck.
            Ini.WriteDateTime(UpdateConsts.SSystemSec, UpdateConsts.SLastUpdateTime, DateTime.Now.AddDays(-2));
            LiveUpdate.CheckAppUpdate(null, CheckUpdateMethod.cumAuto, "1", "me@example.com");
            form = LiveUpdate.updateForm;
            WaitFor(() => !form.liveUpdateMgr.IsBusy);
            form.OnGetUpdate(form.liveUpdateMgr, false, newer);
            // With SkipCheck set, the same answer no longer shows the window.
            Assert.False(form.Visible);
        }
    }
}
