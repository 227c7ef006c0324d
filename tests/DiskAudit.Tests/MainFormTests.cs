/*
 * Builds a MainForm and reaches its private members by reflection to check the totals row, path
 * lookup and command state. CreateForm hooks Application.Idle only while the constructor runs, so
 * any message box the constructor shows is closed from that box's own loop and the constructor can
 * return. Field and Call look up non-public instance members by name, so renaming a member in
 * MainForm breaks these tests at run time rather than at compile time.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DiskAudit.Tests
{
    public class MainFormTests
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        // The test host's first argument is taken as a path to open, so the form shows
        // "Path Not Found"; the message box's own loop raises Idle, which closes it.
        static void CloseMessageBoxes(object sender, EventArgs e)
        {
            // Closes every open form except the main one; the list is copied first because closing
            // a form changes Application.OpenForms during the loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => !(f is MainForm)).ToList())
                form.Close();
        }

        static MainForm CreateForm()
        {
            Application.Idle += CloseMessageBoxes;
            try
            {
                return new MainForm();
            }
            finally
            {
                // Unhooked in finally so the handler never outlives the constructor, even if the
                // constructor throws.
                Application.Idle -= CloseMessageBoxes;
            }
        }

        static T Field<T>(MainForm form, string name)
        {
            // GetField returns null for an unknown name, so a wrong name fails here with a
            // NullReferenceException.
            return (T)typeof(MainForm).GetField(name, Private).GetValue(form);
        }

        static void Call(MainForm form, string name, params object[] args)
        {
            typeof(MainForm).GetMethod(name, Private).Invoke(form, args);
        }

        [Fact]
        public void TheTotalsRowCountsEveryFolderOfTheSelection()
        {
            using (TempFolder temp = new TempFolder())
            using (MainForm form = CreateForm())
            {
                Directory.CreateDirectory(Path.Combine(temp.Path, "a", "nested"));
                Directory.CreateDirectory(Path.Combine(temp.Path, "b"));
                AuditNode root = new DirectoryAuditNode(new DirectoryInfo(temp.Path));
                root.BuildInformation();

                Call(form, "DisplayItemInformation", root);

                ListView dataView = Field<ListView>(form, "dataView");
                // The second group of dataView must hold exactly one item, the totals row, whose
                // second column is the folder count: a, a/nested and b make 3.
                ListViewItem totals = dataView.Groups[1].Items.Cast<ListViewItem>().Single();
                Assert.Equal("3", totals.SubItems[1].Text);
            }
        }

        [Fact]
        public void APathEndingInASeparatorIsFound()
        {
            using (TempFolder temp = new TempFolder())
            using (MainForm form = CreateForm())
            {
                // The overload taking a single string is picked by its parameter types, so the
                // lookup stays unambiguous if GetTreeNode has other overloads.
                MethodInfo getTreeNode = typeof(MainForm).GetMethod("GetTreeNode", Private, null, new[] { typeof(string) }, null);

                // A path with a trailing separator must still find the folder's node, whose
                // FullPath has no separator.
                TreeNode node = (TreeNode)getTreeNode.Invoke(form, new object[] { temp.Path + Path.DirectorySeparatorChar });

                Assert.Equal(temp.Path, ((AuditNode)node.Tag).FullPath);
            }
        }

        [Fact]
        public void WithNothingSelectedTheCommandsAreOff()
        {
            using (MainForm form = CreateForm())
            {
                Field<TreeView>(form, "treeView").SelectedNode = null;

                // The Idle handler is called directly with no node selected, and it must switch
                // off the Up and Refresh buttons.
                Call(form, "onIdle", form, EventArgs.Empty);

                Assert.False(Field<ToolStripButton>(form, "upButton").Enabled);
                Assert.False(Field<ToolStripButton>(form, "refreshButton").Enabled);
            }
        }
    }
}
