/*
 * Reads update settings from an INI file in the application's startup folder and decides whether
 * an update check is due, then runs it either in-process through an UpdateMainForm or by launching
 * LiveUpdate.exe. An automatic check is due only when the stored period in days is positive and at
 * least that many whole days have passed since the stored last-check time; any other method is
 * always due. All members share the one static iniConfig. The class also exposes readers and
 * writers for the downloaded-update registration details and the System settings.
 */
namespace LiveUpdate
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using WUL.Configuration;
    using WUL.Forms;

    public class LiveUpdate
    {
        /// <summary>
        /// Built once when the type initializes, from the startup folder plus the file name in
        /// UpdateConsts, and used by every member below.
        /// </summary>
        internal static WUL.Configuration.IniConfig iniConfig = new WUL.Configuration.IniConfig(Path.Combine(Application.StartupPath, UpdateConsts.SLiveUpdateConfigFile));
        internal static IAsyncResult ar = null;
        /// <summary>
        /// Replaced on each CheckUpdate call, so after a call that was not due it refers to a
        /// disposed form.
        /// </summary>
        internal static UpdateMainForm updateForm;

        /// <summary>
        /// Passes the running executable's four-part file version to CheckUpdate as the version
        /// string.
        /// </summary>
        public static void CheckAppUpdate(Form owner, CheckUpdateMethod method, string productId, string email)
        {
            string productVer = GetProcductVer();
            CheckUpdate(owner, method, productId, productVer, email);
        }

        public static string GetProcductVer()
        {
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Application.ExecutablePath);
            return string.Format("{0}.{1}.{2}.{3}", new object[] { versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart, versionInfo.FilePrivatePart });
        }

        /// <summary>
        /// This creates a new UpdateMainForm on every call, even when no check is due. Only a due
        /// check shows or uses the form; otherwise it is disposed at once.
        /// </summary>
        private static void CheckUpdate(Form owner, CheckUpdateMethod method, string productId, string version, string email)
        {
           
                bool checkDue = false;
                if (method == CheckUpdateMethod.cumAuto)
                {
                    // A missing period reads as 0, which turns automatic checks off.
                    int updatePeriod = iniConfig.ReadInt(UpdateConsts.SSystemSec, UpdateConsts.SUpdatePeriod, 0);
                    DateTime lastUpdateTime = new DateTime();
                    // If parsing fails, TryParse sets lastUpdateTime to DateTime.MinValue. That
                    // value then becomes the default when no last-check time is stored.
                    DateTime.TryParse("0", out lastUpdateTime);
                    lastUpdateTime = iniConfig.ReadDateTime(UpdateConsts.SSystemSec, UpdateConsts.SLastUpdateTime, lastUpdateTime);
                    TimeSpan span = DateTime.Now - lastUpdateTime;
                    // span.Days counts whole days only, so with a period of 7 a last check 6 days
                    // 23 hours ago gives 6 and no check; a last-check time in the future gives a
                    // negative span and no check.
                    checkDue = (updatePeriod > 0) && (span.Days >= updatePeriod);
                }
                else
                {
                    checkDue = true;
                }
                updateForm = new UpdateMainForm();
                updateForm.Owner = owner;
                updateForm.StartPosition = FormStartPosition.WindowsDefaultLocation;
                if (checkDue)
                {
                    // Only a manual check is shown and activated, and Update paints it before the
                    // check starts; every other due method runs with the form hidden.
                    if (method == CheckUpdateMethod.cumManual)
                    {
                        updateForm.Show();
                        Win32NativeMethods.SetActiveWindow(new HandleRef(null,updateForm.Handle));
                        updateForm.Update();
                    }
                    else
                    {
                        updateForm.Hide();
                    }
                    updateForm.CheckUpdate(method, productId, version, email);
                }
                else
                {
                    updateForm.Dispose();
                }
                
            // The time is stored once the check has been started, whatever its outcome, and any
            // write failure is swallowed so the caller never sees it.
            if (checkDue)
            {
                try
                {
                    iniConfig.WriteDateTime(UpdateConsts.SSystemSec, UpdateConsts.SLastUpdateTime, DateTime.Now);
                }
                catch (Exception)
                {
                }
            }

        }

        /// <summary>
        /// Uses the same due test as CheckUpdate but hands the work to a separate process instead
        /// of a form.
        /// </summary>
        public static void OutprocCheckAppUpdate(CheckUpdateMethod method, string productId, string email)
        {
            int updatePeriod;
            DateTime lastUpdateTime;
            bool checkDue = false;

            if (method == CheckUpdateMethod.cumAuto)
            {
                updatePeriod = iniConfig.ReadInt(UpdateConsts.SSystemSec, UpdateConsts.SUpdatePeriod, 0);
                // A missing last-check time makes a check due, as in CheckUpdate. This method never
                // writes the last-check time: LiveUpdate.exe does when it checks.
                lastUpdateTime = iniConfig.ReadDateTime(UpdateConsts.SSystemSec, UpdateConsts.SLastUpdateTime, DateTime.MinValue);
                TimeSpan span = DateTime.Now - lastUpdateTime;
                checkDue = (updatePeriod > 0) && (span.Days >= updatePeriod);
            }
            else
            {
                checkDue = true;
            }
            if (checkDue)
            {
                // The product id and email go into the shared INI file before the process is
                // started.
                iniConfig.WriteValue(UpdateConsts.SSystemSec, UpdateConsts.SProductId, productId);
                iniConfig.WriteValue(UpdateConsts.SSystemSec, UpdateConsts.SEmail, email);
                string autoArg = string.Empty;
                if (method == CheckUpdateMethod.cumAuto)
                {
                    autoArg = "-auto";
                }
                // Formatting a string with "s" yields the string unchanged, so the arguments are
                // "-auto" for automatic checks and empty otherwise.
                string parameters = string.Format("{0:s}", autoArg);
                string file = "LiveUpdate.exe";
                // Starts the program from the startup folder with that folder as its working
                // directory; 1 is the Win32 normal-window show command.
                Win32NativeMethods.ShellExecute(new HandleRef(), "open", Path.Combine(Application.StartupPath, file), parameters, Application.StartupPath, 1);
            }
        }

        /// <summary>
        /// All four outputs are assigned even when the result is false, with missing keys read as
        /// empty strings; true needs only a key code and a version, so email and confirm URL may
        /// still be empty.
        /// </summary>
        public static bool GetDownloadedVersionRegInfo(ref string version, ref string email, ref string keyCode, ref string regConfirmUrl)
        {
            version = iniConfig.ReadValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SVersion, string.Empty);
            email = iniConfig.ReadValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SEmail, string.Empty);
            keyCode = iniConfig.ReadValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SRegkeyCode, string.Empty);
            regConfirmUrl = iniConfig.ReadValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SRegConfirmUrl, string.Empty);
            return ((!string.IsNullOrEmpty(keyCode) && !string.IsNullOrEmpty(version)) );
        }

        /// <summary>
        /// Looks only at the email in the downloaded-update section, not at the key code.
        /// </summary>
        public static bool IsRegistedUpdate
        {
            get
            {
                string email = iniConfig.ReadValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SEmail, string.Empty);
                return !string.IsNullOrEmpty(email);
            }
        }

        /// <summary>
        /// After this, GetDownloadedVersionRegInfo returns false and IsRegistedUpdate returns
        /// false, since every key then reads as empty.
        /// </summary>
        public static void ClearDownloadedVersionRegInfo()
        {
            iniConfig.DeleteSection(UpdateConsts.SDownloadedUpdateSec);
        }

        public static int GetProductId()
        {
            return iniConfig.ReadInt(UpdateConsts.SSystemSec, UpdateConsts.SProductId, 0);
        }

        public static string GetAppExeName()
        {
            return iniConfig.ReadValue(UpdateConsts.SSystemSec, UpdateConsts.SAppExeName, string.Empty);
        }

        /// <summary>
        /// The value is in days; 0 or below disables automatic checks in both check methods.
        /// </summary>
        public static int GetUpdatePeriod()
        {
            return iniConfig.ReadInt(UpdateConsts.SSystemSec, UpdateConsts.SUpdatePeriod, 0);
        }

        public static void SetUpdatePeriod(int value)
        {
            iniConfig.WriteInt(UpdateConsts.SSystemSec, UpdateConsts.SUpdatePeriod, value);
        }
    }
}
