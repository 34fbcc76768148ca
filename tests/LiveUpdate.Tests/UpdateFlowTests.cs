/*
 * Runs the whole update flow against UpdateServer.UpdateServer on a free loopback port.
 * StartServer writes this test's releases.xml and stores the encrypted update URL; tests then
 * either call CheckAppUpdate in process through ManualCheck and inspect the UpdateMainForm left in
 * LiveUpdate.updateForm, or start the test executable as a separate host beside LiveUpdate.exe
 * with a copy of the ini file. The console is redirected into serverLog for the whole test, so the
 * requests the server logs can be asserted on. Dispose puts the console back and stops the server
 * before the base cleanup.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml.Linq;
using LiveUpdate.ControlPanel;
using WUL.Configuration;
using Xunit;

namespace LiveUpdate.Tests
{
    /// <summary>
    /// The update flow against the update-server stand-in, started here on a free port with this
    /// test's own release data.
    /// </summary>
    public class UpdateFlowTests : TestSupport
    {
        private static readonly Version Current = new Version(LiveUpdate.GetProcductVer());
        private static readonly string Newer = new Version(Current.Major + 1, 0, 0, 0).ToString();
        private static readonly string Older = new Version(Current.Major - 1, 0, 0, 0).ToString();
        private readonly StringWriter serverLog = new StringWriter();
        private readonly TextWriter console = Console.Out;
        private UpdateServer.UpdateServer server;
        private string serverUrl;

        public UpdateFlowTests()
        {
            // Synchronized serializes writes arriving from any thread.
            Console.SetOut(TextWriter.Synchronized(serverLog));
        }

        public override void Dispose()
        {
            Console.SetOut(console);
            server.Stop();
            base.Dispose();
        }

        /// <summary>
        /// Starts the server with releases given as version, setup file (null: to be bought).
        /// </summary>
        private void StartServer(params string[] releases)
        {
            // A second call replaces the running server, so a test can change the releases midway.
            if (server != null)
            {
                server.Stop();
            }
            XElement data = new XElement("Releases");
            // Arguments come in version and setup-file pairs: StartServer(Older, "Setup.exe",
            // Newer, null) gives two Release elements, the second without a Setup attribute
            // because XElement skips null content; the notes go in as escaped text.
            for (int i = 0; i < releases.Length; i += 2)
            {
                data.Add(new XElement("Release", new XAttribute("Version", releases[i]), releases[i + 1] == null ? null : new XAttribute("Setup", releases[i + 1]), "<p>Notes of " + releases[i] + "</p>"));
            }
            string file = Path.Combine(Dir, "releases.xml");
            data.Save(file);
            // Port 0 lets the system pick a free port, which is read back and released so the
            // server can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            serverUrl = string.Format("http://localhost:{0}/", port);
            server = new UpdateServer.UpdateServer(port, file);
            server.Start();
            // The placeholders take product, version and email, as in the logged request
            // product=1&version=...&email=me%40example.com.
            WriteUpdateUrl(serverUrl + "update?product={0}&version={1}&email={2}");
        }

        private UpdateMainForm ManualCheck()
        {
            LiveUpdate.CheckAppUpdate(null, CheckUpdateMethod.cumManual, "1", "me@example.com");
            UpdateMainForm form = LiveUpdate.updateForm;
            // WaitFor pumps messages until the manager is no longer busy with the check.
            WaitFor(() => !form.liveUpdateMgr.IsBusy);
            return form;
        }

        /// <summary>
        /// Starts the test build as the host application, beside LiveUpdate.exe and a copy of this
        /// test's iMate.ini, and waits for it to end.
        /// </summary>
        private int RunHost(string args)
        {
            // The host reads iMate.ini from the output folder, so this test's file overwrites any
            // left there by an earlier run.
            File.Copy(Ini.FileName, Path.Combine(OutputDir, "iMate.ini"), true);
            using (Process host = Process.Start(new ProcessStartInfo(Path.Combine(OutputDir, "LiveUpdate.Tests.exe"), args) { UseShellExecute = false }))
            {
                // A host still running after 60 seconds fails the test.
                Assert.True(host.WaitForExit(60000), "the host application hangs");
                return host.ExitCode;
            }
        }

        [Fact]
        public void AShownUpdateWindowLeavesNoDeviceContextOpen()
        {
            // One left open made the Graphics finalizer end the application under Mono.
            StartServer();
            Assert.Equal(0, RunHost("show"));
        }

        [Fact]
        public void ManualCheckShowsWhatsNewForAnOlderVersionAndInformationForTheNewest()
        {
            StartServer(Older, "Setup.exe", Newer, "Setup.exe");
            UpdateMainForm form = ManualCheck();
            WhatNewControl whatsNew = Field<WhatNewControl>(form, "WhatNewPanel");
            Assert.True(form.Visible);
            Assert.Equal(UpdateUtils.UpdateStep.usWhatsNew, form.UpdateStep);
            Assert.True(whatsNew.btnSetUp.Visible && whatsNew.btnSetUp.Enabled);
            Assert.False(whatsNew.btnBuy.Visible || whatsNew.btnVersion.Visible);
            // Only releases newer than Current are listed, and only their notes reach
            // WhatsNewHtml.
            Assert.Equal(new[] { Newer }, form.liveUpdateMgr.UpdateResponse.VersionList);
            Assert.Contains("Notes of " + Newer, form.liveUpdateMgr.UpdateResponse.WhatsNewHtml);
            Assert.DoesNotContain("Notes of " + Older, form.liveUpdateMgr.UpdateResponse.WhatsNewHtml);
            // The email is percent-encoded in the query.
            Assert.Contains("GET /update?product=1&version=" + Current + "&email=me%40example.com", serverLog.ToString());
            form.Close();

            // When the newest release equals Current, no update is offered and the Information
            // step is shown.
            StartServer(Older, "Setup.exe", Current.ToString(), "Setup.exe");
            form = ManualCheck();
            Assert.Equal(UpdateUtils.UpdateStep.usInformation, form.UpdateStep);
            Assert.Equal("Detect Update.....", Field<InformationControl>(form, "InformationPanel").lblInformation.Text);
        }

        [Fact]
        public void ANewerVersionToBuyShowsTheBuyButton()
        {
            // A null setup file marks a release to buy, so Buy replaces Setup and the buy URL
            // points at the server's /buy page.
            StartServer(Newer, null);
            UpdateMainForm form = ManualCheck();
            WhatNewControl whatsNew = Field<WhatNewControl>(form, "WhatNewPanel");
            Assert.Equal(UpdateUtils.UpdateStep.usWhatsNew, form.UpdateStep);
            Assert.True(whatsNew.btnBuy.Visible && whatsNew.btnBuy.Enabled);
            Assert.False(whatsNew.btnSetUp.Visible);
            Assert.Equal(serverUrl + "buy", form.liveUpdateMgr.UpdateResponse.BuyUrl);
            Assert.Contains("Buy", new WebClient().DownloadString(form.liveUpdateMgr.UpdateResponse.BuyUrl));
        }

        [Theory]
        [InlineData("setup", "/SILENT /LiveUpdate /DIR=")]
        [InlineData("setup registered", "/SILENT /LiveUpdate /RegCode host@example.com  /DIR=")]
        public void SetupDownloadsTheFileAndStartsItAfterTheRestartQuestion(string hostArgs, string setupArgs)
        {
            StartServer(Newer, "Setup.exe");
            File.Copy(Path.Combine(OutputDir, "Setup.exe"), Path.Combine(Dir, "Setup.exe"));
            string log = Path.Combine(OutputDir, "Setup.log");
            // A log left by an earlier run would satisfy WaitFor before this run's setup writes.
            File.Delete(log);

            RunHost(hostArgs);

            IniConfig hostIni = new IniConfig(Path.Combine(OutputDir, "iMate.ini"));
            string setupFile = Path.Combine(Path.GetTempPath(), "Setup.exe");
            Assert.Equal(Newer, hostIni.ReadValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SVersion, null));
            Assert.Equal(setupFile, hostIni.ReadValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SSetupFile, null));
            Assert.Equal("host@example.com", hostIni.ReadValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SEmail, null));
            // The default of true makes a missing AutoInstall key fail the check.
            Assert.False(hostIni.ReadBool(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SAutoInstall, true));
            Assert.Equal(File.ReadAllBytes(Path.Combine(Dir, "Setup.exe")), File.ReadAllBytes(setupFile));
            // The setup program may still be writing after the host ends, so the wait lasts until
            // its line is complete.
            WaitFor(() => File.Exists(log) && File.ReadAllText(log).EndsWith(Environment.NewLine));
            Assert.Equal(setupArgs + OutputDir, File.ReadAllText(log).Trim());
            File.Delete(log);
            File.Delete(setupFile);
        }

        [Fact]
        public void AFailedDownloadShowsItsMessageAndDeletesTheFile()
        {
            StartServer(Newer, "Missing.exe");
            string partial = Path.Combine(Path.GetTempPath(), "Missing.exe");
            // A file already at the download target must be gone after the failure.
            File.WriteAllText(partial, "partial");
            UpdateMainForm form = ManualCheck();
            AnswerMessageBoxes(DialogResult.OK);

            Field<WhatNewControl>(form, "WhatNewPanel").btnSetUp.PerformClick();
            // The click moves back to the CheckUpdate step at once while the download goes on.
            Assert.Equal(UpdateUtils.UpdateStep.usCheckUpdate, form.UpdateStep);
            WaitFor(() => form.IsDisposed);
            // Exactly one message box, the download error, is shown before the form closes.
            Assert.Equal(new[] { "Failed to download file.Please check if the Internet connection is correct." }, MessageBoxTexts);
            Assert.False(File.Exists(partial));
            // A failed download records no version.
            Assert.Null(Ini.ReadValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SVersion, null));
        }

        [Fact]
        public void ASetupAlreadyDownloadedIsReused()
        {
            StartServer(Newer, "Setup.exe");
            string setupFile = Path.Combine(Dir, "Downloaded.exe");
            File.WriteAllText(setupFile, "setup");
            Ini.WriteValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SVersion, Newer);
            Ini.WriteValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SSetupFile, setupFile);
            UpdateMainForm form = ManualCheck();
            // Cancel answers the one box, which reports the finished download.
            AnswerMessageBoxes(DialogResult.Cancel);

            // The ini already names Newer and an existing file, so the click reports success
            // without a request for /files/, fills the progress bar and closes the form.
            Field<WhatNewControl>(form, "WhatNewPanel").btnSetUp.PerformClick();
            Assert.Contains("downloaded Successfully!", Assert.Single(MessageBoxTexts));
            Assert.Equal(100, Field<CheckUpdateControl>(form, "CheckPanel").progressBar.Value);
            Assert.DoesNotContain("/files/", serverLog.ToString());
            Assert.True(form.IsDisposed);

            // A release newer than the download is fetched, though its minor number has more digits.
            StartServer(new Version(Current.Major + 1, 10, 0, 0).ToString(), "Missing.exe");
            Ini.WriteValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SVersion, new Version(Current.Major + 1, 9, 0, 0).ToString());
            form = ManualCheck();
            Field<WhatNewControl>(form, "WhatNewPanel").btnSetUp.PerformClick();
            WaitFor(() => form.IsDisposed);
            Assert.Contains("GET /files/Missing.exe", serverLog.ToString());
        }

        [Fact]
        public void OutprocCheckWritesTheProductAndStartsLiveUpdateExe()
        {
            StartServer(Older, "Setup.exe");
            // With a period of 1 and the last check two days back, a check is due.
            LiveUpdate.SetUpdatePeriod(1);
            DateTime lastCheck = DateTime.Today.AddDays(-2);

            // A check is due with no last-check time, as on a fresh install, and with an old one.
            foreach (bool stored in new[] { false, true })
            {
                if (stored)
                {
                    Ini.WriteDateTime(UpdateConsts.SSystemSec, UpdateConsts.SLastUpdateTime, lastCheck);
                }
                RunHost("outproc 7 host@example.com");

                IniConfig hostIni = new IniConfig(Path.Combine(OutputDir, "iMate.ini"));
                // The host writes the product id and email from its command line into the System
                // section.
                Assert.Equal("7", hostIni.ReadValue(UpdateConsts.SSystemSec, UpdateConsts.SProductId, null));
                Assert.Equal("host@example.com", hostIni.ReadValue(UpdateConsts.SSystemSec, UpdateConsts.SEmail, null));
                // LiveUpdate.exe asks with its own version and the settings that the host wrote.
                WaitFor(() => serverLog.ToString().Contains("GET /update?product=7&version=1.0.0.0&email=host%40example.com"));
                // In the first pass the default lastCheck comes back if the key is missing, so a
                // time must have been written.
                Assert.NotEqual(lastCheck, hostIni.ReadDateTime(UpdateConsts.SSystemSec, UpdateConsts.SLastUpdateTime, lastCheck));
                // Emptied so the next pass cannot match the request of this one.
                serverLog.GetStringBuilder().Clear();
            }
        }
    }
}
