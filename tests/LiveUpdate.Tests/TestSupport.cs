/*
 * Base fixture for every test class here: xUnit makes a new instance for each test, whose
 * constructor gives it a fresh temporary folder with its own iMate.ini and points the static
 * LiveUpdate.iniConfig at it, and whose Dispose stops message-box answering, disposes all open
 * forms and deletes the folder. Because that static setting and Application.OpenForms are shared,
 * the assembly attribute turns off parallel test runs. The helpers drive the UI from the test
 * thread by pumping the message loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using WUL.Configuration;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LiveUpdate.Tests
{
    /// <summary>
    /// Gives each test its own settings file in a folder of its own, and closes what it opened.
    /// </summary>
    public abstract class TestSupport : IDisposable
    {
        /// <summary>
        /// The test build's folder, beside LiveUpdate.exe and the stand-ins (not its shadow copy).
        /// </summary>
        protected static readonly string OutputDir = Path.GetDirectoryName(new Uri(typeof(TestSupport).Assembly.CodeBase).LocalPath);
        /// <summary>
        /// The GUID in N format gives 32 hex digits, so each test instance gets a folder of its
        /// own.
        /// </summary>
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "LiveUpdate.Tests." + Guid.NewGuid().ToString("N"));
        protected readonly IniConfig Ini;
        protected readonly List<string> MessageBoxTexts = new List<string>();
        private readonly Timer messageBoxTimer = new Timer();

        protected TestSupport()
        {
            Directory.CreateDirectory(Dir);
            Ini = LiveUpdate.iniConfig = new IniConfig(Path.Combine(Dir, "iMate.ini"));
        }

        public virtual void Dispose()
        {
            messageBoxTimer.Dispose();
            // Disposing a form removes it from Application.OpenForms, so a copy is walked instead
            // of the live collection.
            foreach (Form form in CopyOpenForms())
            {
                form.Dispose();
            }
            Directory.Delete(Dir, true);
        }

        internal static Form[] CopyOpenForms()
        {
            List<Form> forms = new List<Form>();
            foreach (Form form in Application.OpenForms)
            {
                forms.Add(form);
            }
            return forms.ToArray();
        }

        /// <summary>
        /// Answers every message box that comes up from now on, keeping its text.
        /// </summary>
        protected void AnswerMessageBoxes(DialogResult answer)
        {
            AnswerMessageBoxes(messageBoxTimer, answer, MessageBoxTexts);
        }

        internal static void AnswerMessageBoxes(Timer timer, DialogResult answer, List<string> texts)
        {
            // Every 100 ms each visible open form with a private msgbox_text field counts as a
            // message box: its text is recorded, and setting DialogResult closes it with the given
            // answer.
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form form in CopyOpenForms())
                {
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (text != null && form.Visible)
                    {
                        texts.Add((string)text.GetValue(form));
                        form.DialogResult = answer;
                    }
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Runs the message loop until the condition holds; fails after ten seconds.
        /// </summary>
        protected static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                // DoEvents lets timers and queued work run on this thread between checks; the
                // short sleep keeps the loop from spinning.
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        internal static T Field<T>(object owner, string name)
        {
            // Both public and non-public instance fields can be read by name.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        protected void WriteUpdateUrl(string url)
        {
            // The URL is encrypted with the same key that is stored under the code-key entry, so
            // ReadSystemEncryptStr can decrypt it.
            Ini.WriteValue(UpdateConsts.SSystemSec, UpdateConsts.StrCodeKey2Ident, "TestKey");
            Ini.WriteValue(UpdateConsts.SHttpSec, UpdateConsts.SUpdateUrl, PrjUtil.EncryStr(url, "TestKey").TrimEnd('\0'));
        }
    }
}
