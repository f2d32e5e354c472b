/*
 * Runs the desktop's private Main through reflection on an empty configuration folder and checks
 * that it reports a critical error in a message box. A WinForms timer polls the open forms every
 * 100 ms. When it finds the message box, it reads the box's text from the private msgbox_text
 * field and its caption, then sets DialogResult to OK so the box closes and Main can return.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sage.Applications.Desktop.Tests
{
    /// <summary>
    /// The desktop's start, run as the program runs it, on a configuration parent folder of its own.
    /// </summary>
    public class DesktopStartTests
    {
        [Fact]
        public void AStartWithoutTheApplicationFileShowsTheCriticalError()
        {
            // A new, empty folder, so the application file the desktop looks for is not there.
            string folder = Path.Combine(Path.GetTempPath(), "desktoptest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("LIBRARY_MANIFEST_PARENT_FOLDER", folder);
            string text = null, caption = null;
            Timer closer = new Timer();
            closer.Interval = 100;
            closer.Tick += delegate
            {
                // The message box is matched by its type name, since the test has no reference to
                // that type.
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box != null)
                {
                    text = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                    caption = box.Text;
                    box.DialogResult = DialogResult.OK;
                }
            };
            closer.Start();
            try
            {
                // Main blocks while the message box is open, and the timer ticks inside that box's
                // message loop.
                typeof(Desktop).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                // Runs even if Main throws, so neither the timer nor the temporary folder outlives
                // the test.
                closer.Dispose();
                Directory.Delete(folder, true);
            }
            Assert.StartsWith("A critical error has occurred", text);
            Assert.Equal("Sage.Applications.Desktop", caption);
        }
    }
}
