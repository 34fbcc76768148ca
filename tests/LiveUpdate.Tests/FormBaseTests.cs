/*
 * Checks LiIMateFormBase windows: where Show places them against their owner, how Animate reports
 * its end and disposes a closed window, and that activating the owner brings a minimized window
 * back. The fixture from TestSupport disposes every form left open after each test.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace LiveUpdate.Tests
{
    public class FormBaseTests : TestSupport
    {
        [Fact]
        public void ShowCentresOverTheOwnerKeptOnScreen()
        {
            Form owner = new Form { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(100, 100, 600, 400) };
            owner.Show();
            LiIMateFormBase form = new LiIMateFormBase { OwnerForm = owner };
            form.Show();
            // Owner bounds 100,100,600,400 put its centre at (400, 300), so the form's top-left is
            // that centre less half the form's size.
            Assert.Equal(new Point(400 - form.Width / 2, 300 - form.Height / 2), form.Location);
            form.Hide();

            // The owner's centre is now at (screen width + 200, -100), so a centred form would
            // leave the screen and is pushed back to the right and top edges of the primary
            // screen.
            owner.Location = new Point(Screen.PrimaryScreen.Bounds.Width - 100, -300);
            form.Show();
            Assert.Equal(new Point(Screen.PrimaryScreen.Bounds.Width - form.Width, 0), form.Location);
        }

        [Fact]
        public void AnimateFoldsOpenThenClosed()
        {
            LiIMateFormBase form = new LiIMateFormBase();
            form.Show();
            List<bool> ends = new List<bool>();
            form.AnimateEnd += delegate(object sender, AnimateEventArgs e) { ends.Add(e.Show); };
            // A frame that touched the window off the UI thread would throw, and never end.
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                // With the third argument true the first end event must report Show as true and
                // leave the form alive; the closing style that follows must report false and
                // dispose it.
                form.Animate(200, FlashStyle.ExtendCenter, true);
                WaitFor(() => ends.Count == 1);
                Assert.True(ends[0]);
                Assert.False(form.IsDisposed);

                form.Animate(200, FlashStyle.CloseLeftRight);
                WaitFor(() => form.IsDisposed);
                Assert.Equal(new[] { true, false }, ends);
            }
            finally
            {
                // The flag is static, so it is put back for the tests that follow.
                Control.CheckForIllegalCrossThreadCalls = false;
            }
        }

        [Fact]
        public void OwnerActivationRestoresTheWindow()
        {
            Form owner = new Form();
            owner.Show();
            LiIMateFormBase form = new LiIMateFormBase { OwnerForm = owner };
            form.Show();
            form.WindowState = FormWindowState.Minimized;

            owner.Activate();
            WaitFor(() => form.WindowState == FormWindowState.Normal);
        }
    }
}
