using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LiveUpdate.ControlPanel;
using WUL.Reg;

namespace LiveUpdate.Tests
{
    /// <summary>
    /// A host application for the tests that need one started from the folder that holds
    /// LiveUpdate.exe and iMate.ini: "outproc PRODUCT EMAIL" asks for an automatic out-of-process
    /// check; "setup" checks, clicks Setup on What's New and answers OK to the restart question
    /// ("setup registered": as a registered product); "show" shows the update window and collects
    /// the garbage.
    /// </summary>
    public static class Host
    {
        [STAThread]
        public static void Main(string[] args)
        {
            if (args[0] == "outproc")
            {
                LiveUpdate.OutprocCheckAppUpdate(CheckUpdateMethod.cumAuto, args[1], args[2]);
                return;
            }
            if (args[0] == "show")
            {
                new UpdateMainForm().Show();
                Application.DoEvents();
                GC.Collect();
                GC.WaitForPendingFinalizers();
                return;
            }
            WSProductReg.Registered = Array.IndexOf(args, "registered") > 0;
            LiveUpdate.CheckAppUpdate(null, CheckUpdateMethod.cumManual, "1", "host@example.com");
            WhatNewControl panel = TestSupport.Field<WhatNewControl>(LiveUpdate.updateForm, "WhatNewPanel");
            Timer timer = new Timer();
            TestSupport.AnswerMessageBoxes(timer, DialogResult.OK, new List<string>());
            timer.Tick += delegate
            {
                if (LiveUpdate.updateForm.UpdateStep == UpdateUtils.UpdateStep.usWhatsNew)
                {
                    panel.btnSetUp.PerformClick();
                }
            };
            Application.Run();
        }
    }
}
