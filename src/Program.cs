using System;
using System.Windows.Forms;

namespace LiveUpdate
{
    /// <summary>
    /// LiveUpdate.exe: checks for an update with the product id and email that
    /// LiveUpdate.OutprocCheckAppUpdate wrote into the settings file; "-auto" runs an automatic
    /// check.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            CheckUpdateMethod method = Array.IndexOf(args, "-auto") >= 0 ? CheckUpdateMethod.cumAuto : CheckUpdateMethod.cumManual;
            LiveUpdate.CheckAppUpdate(null, method,
                LiveUpdate.iniConfig.ReadValue(UpdateConsts.SSystemSec, UpdateConsts.SProductId, string.Empty),
                LiveUpdate.iniConfig.ReadValue(UpdateConsts.SSystemSec, UpdateConsts.SEmail, string.Empty));
            UpdateMainForm form = LiveUpdate.updateForm;
            // Runs until the update window closes, or while it stays hidden with no request under
            // way: an automatic check that shows nothing.
            Application.Idle += delegate
            {
                if (form.IsDisposed || !(form.Visible || form.liveUpdateMgr.IsBusy))
                {
                    Application.ExitThread();
                }
            };
            Application.Run();
        }
    }
}
