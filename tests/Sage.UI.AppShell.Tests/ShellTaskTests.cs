/*
 * Tests that drive a ShellMainFrame through the Shell helper, which opens the frame and exposes
 * its task bar and its current content window. Each test opens its own frame in a using block and
 * acts through task execution, window closing, splitter dragging or the image manager. It then
 * checks tree nodes, window visibility, counts and saved settings. TestWindow's static FailShow
 * flag is shared by every test, so the one test that sets it restores it in a finally block. After
 * each test, Dispose removes the folders the shell used.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Sage.UI.AppShell.Tests
{
    public class ShellTaskTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of this class for each test and disposes it afterwards, so
        /// this runs after every test.
        /// </summary>
        public void Dispose()
        {
            Shell.DeleteFolders();
        }

        [Fact]
        public void TaskBarShowsTheDefaultTasksAndTheCatalogFolders()
        {
            using (ShellMainFrame shell = Shell.Open())
            {
                // Single throws unless the task bar holds exactly one TreeView child.
                TreeView tree = ((Control)Shell.TaskBar(shell)).Controls.OfType<TreeView>().Single();
                Assert.Equal(new[] { "A" }, Shell.TaskBar(shell).Tasks.Select(t => t.ID));
                Assert.Equal("Task A", tree.Nodes[0].Text);
                TreeNode catalog = tree.Nodes[1];
                Assert.Equal("Test Catalog", catalog.Text);
                Assert.Equal(new[] { "Open", "Closed" }, catalog.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(new[] { "Task A", "Task B" }, catalog.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                // The first task under the catalog's Closed folder shows the "Unavailable" icon
                // instead of its own.
                Assert.Equal(shell.ImageManager.IndexOfIcon("Unavailable"), catalog.Nodes[1].Nodes[0].ImageIndex);
            }
        }

        [Fact]
        public void RunningATaskShowsItsWindowAndASecondRunShowsTheOpenOne()
        {
            using (ShellMainFrame shell = Shell.Open())
            {
                Assert.True(Shell.TaskBar(shell).ExecuteTask("A"));
                TestWindow window = (TestWindow)Shell.Current(shell);
                Assert.Same(shell.ContentWindows.ItemAt(0), window);
                Assert.Equal(window.GetName(), shell.WindowName.Text);
                Assert.True(window.Panel.Visible);
                Assert.Same(shell, window.Panel.TopLevelControl);

                // Running B and then A again keeps two windows. A's existing window is shown a
                // second time rather than created anew, and B's panel is hidden.
                Assert.True(Shell.TaskBar(shell).ExecuteTask("B"));
                Assert.True(Shell.TaskBar(shell).ExecuteTask("A"));
                Assert.Equal(2, shell.ContentWindows.Count);
                Assert.Same(window, Shell.Current(shell));
                Assert.Equal(2, window.Shows);
                Assert.False(((TestWindow)shell.ContentWindows.ItemAt(1)).Panel.Visible);
            }
        }

        [Fact]
        public void ClosingTheCurrentWindowShowsItsNeighbour()
        {
            using (ShellMainFrame shell = Shell.Open())
            {
                Shell.TaskBar(shell).ExecuteTask("B");
                Shell.TaskBar(shell).ExecuteTask("A");
                TestWindow a = (TestWindow)Shell.Current(shell);
                // Closing A detaches its panel from the frame and makes B current. Closing B then
                // leaves no current window and clears the window name.
                shell.CloseCurrentContentWindow();
                Assert.Equal(1, a.Closes);
                Assert.Null(a.Panel.Parent);
                Assert.Equal("B", shell.ContentWindows.TaskForWindow(Shell.Current(shell).ID).ID);
                shell.CloseCurrentContentWindow();
                Assert.Null(Shell.Current(shell));
                Assert.Equal(string.Empty, shell.WindowName.Text);
            }
        }

        [Fact]
        public void AWindowThatFailedToShowCanBeClosed()
        {
            using (ShellMainFrame shell = Shell.Open())
            {
                TestWindow window = new TestWindow();
                // The flag is static, so it is reset in finally; otherwise later tests would also
                // fail to show their windows.
                TestWindow.FailShow = true;
                try
                {
                    Assert.Throws<InvalidOperationException>(() => shell.ContentWindows.AddWindow(new TestTask(), window));
                }
                finally
                {
                    TestWindow.FailShow = false;
                }
                // Even though AddWindow threw, the test expects the window to be current, so
                // closing calls its Close once and empties the list.
                shell.CloseCurrentContentWindow();
                Assert.Equal(1, window.Closes);
                Assert.Equal(0, shell.ContentWindows.Count);
            }
        }

        [Fact]
        public void StartupTaskRunsOnceTheShellHasLoaded()
        {
            // "-st=B" names a startup task, and the test expects B's window to be current by the
            // time Open returns.
            using (ShellMainFrame shell = Shell.Open("-st=B"))
            {
                Assert.Equal("B", shell.ContentWindows.TaskForWindow(Shell.Current(shell).ID).ID);
            }
        }

        [Fact]
        public void TasksOfAFolderWhosePolicyIsFalseDoNotRun()
        {
            using (ShellMainFrame shell = Shell.Open())
            {
                // ExecuteTask reports false for C and opens no window.
                Assert.False(Shell.TaskBar(shell).ExecuteTask("C"));
                Assert.Equal(0, shell.ContentWindows.Count);
            }
        }

        /// <summary>
        /// Drags the splitter at the task bar's inner edge by the distance, with the mouse as the user does.
        /// </summary>
        private static void DragTaskBarEdge(ShellMainFrame shell, int distance)
        {
            Splitter splitter = shell.Controls.OfType<Splitter>().Single();
            // OnMouseDown, OnMouseMove and OnMouseUp are protected, so they are called through
            // reflection. The mouse goes down at x 1 and is released at 1 + distance. For a
            // distance of 90 that is x 91, which the test below expects to widen the bar to 290.
            foreach (var step in new[] { Tuple.Create("OnMouseDown", 1), Tuple.Create("OnMouseMove", 1 + distance), Tuple.Create("OnMouseUp", 1 + distance) })
            {
                typeof(Splitter).GetMethod(step.Item1, BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(splitter, new object[] { new MouseEventArgs(MouseButtons.Left, 1, step.Item2, 10, 0) });
            }
        }

        [Fact]
        public void WindowStateAndTheDraggedTaskBarWidthSavedOnCloseAreRestored()
        {
            string file;
            using (ShellMainFrame shell = Shell.Open())
            {
                shell.Show();
                shell.Bounds = new Rectangle(40, 50, 700, 500);
                shell.ToolBarVisible = false;
                DragTaskBarEdge(shell, 90);
                Assert.Equal(290, ((Control)Shell.TaskBar(shell)).Width);
                // The settings file path is read before Close, because the frame is disposed when
                // the block ends. The second frame is built with this path as its only argument.
                file = shell.Manager.ApplicationFile;
                shell.Close();
            }
            using (ShellMainFrame shell = new ShellMainFrame(new[] { file }))
            {
                Assert.Equal(new Size(700, 500), shell.Size);
                Assert.Equal(new Point(40, 50), shell.Location);
                Assert.False(shell.ToolBarVisible);
                Assert.Equal(290, ((Control)Shell.TaskBar(shell)).Width);
            }
        }

        [Fact]
        public void AddedIconsFollowTheDefaultIconsAndKeepTheirFirstIndex()
        {
            using (ShellMainFrame shell = Shell.Open())
            using (Icon icon = new Icon(typeof(ShellMainFrame).Assembly.GetManifestResourceStream("Sage.UI.AppShell.Res.Web.ico")))
            {
                int index = shell.ImageManager.AddIconToImageList("Extra", icon.Handle);
                // The first added icon gets index 9 and the list grows to 10, so nine default
                // icons come before it. Adding the same name again returns the same index.
                Assert.Equal(9, index);
                Assert.Equal(10, shell.SmallImages.Images.Count);
                Assert.Equal(index, shell.ImageManager.AddIconToImageList("Extra", icon.Handle));
                Assert.Equal(index, shell.ImageManager.IndexOfIcon("Extra"));
                // The large icon stored for the added entry is 32 pixels wide.
                Assert.Equal(32, ((Sage.Drawing.IIconStore)shell.ImageManager).GetLargeIcon(index).Width);
            }
        }
    }
}
