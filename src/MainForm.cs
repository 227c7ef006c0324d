using System;
using System.Windows.Forms;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Security;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using System.Diagnostics;
using System.IO;

namespace DiskAudit
{
	/// <summary>
	/// A form supplying a GUI to the estimation classes.
	/// </summary>
	public class MainForm : Form
	{
		#region GUI Members

		/// <summary>
		/// A <c>BackgroundWorker</c> used to set up and analyse disk usage.
		/// </summary>
		private System.ComponentModel.BackgroundWorker nodeWorker;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
		private System.Windows.Forms.ColumnHeader itemAuditHeader;
		private System.Windows.Forms.ColumnHeader driveAuditColumnHeader;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripMenuItem saveSnapshotToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem openSnapshotToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem openInWindowsExplorerToolStripMenuItem;
		private System.Windows.Forms.ContextMenuStrip listContextMenuStrip;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ColumnHeader driveNameColumnHeader;
		private System.Windows.Forms.ColumnHeader driveTotalSizeColumnHeader;
		private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
		private System.Windows.Forms.ColumnHeader itemPercentageHeader;
		private System.Windows.Forms.ColumnHeader diskPercentageHeader;
		private System.Windows.Forms.ContextMenuStrip treeNodeContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem refreshToolStripMenuItem;
		private System.Windows.Forms.ToolStripComboBox sizeFormatComboBox;
		private System.Windows.Forms.ToolStripLabel toolStripLabel1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton refreshButton;
		private System.Windows.Forms.ToolStripButton upButton;
		private System.Windows.Forms.ToolStrip toolStrip;
		private System.Windows.Forms.SplitContainer mainSplit;
		private System.Windows.Forms.TreeView treeView;
		private System.Windows.Forms.Panel dataPanel;
		private System.Windows.Forms.ListView dataView;
		private System.Windows.Forms.ListView driveView;
		private System.Windows.Forms.ColumnHeader nameHeader;
		private System.Windows.Forms.ColumnHeader sizeHeader;
		private System.Windows.Forms.ColumnHeader foldersHeader;
		private System.Windows.Forms.ColumnHeader filesHeader;
		private System.Windows.Forms.StatusStrip statusStrip;
		private System.Windows.Forms.ToolStripStatusLabel statusLabel;
		private System.Windows.Forms.MenuStrip menuStrip;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem viewSizesAsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem refreshSelectionToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripProgressBar statusProgressBar;
		
		#endregion

		#region Member Variables

		/// <summary>
		/// The root of the audit tree, describing the local computer.
		/// </summary>
		private ComputerAuditNode m_rootItem;

		/// <summary>
		/// The tree node that represents the root of the audit tree.
		/// </summary>
		private TreeNode m_rootNode;

		/// <summary>
		/// Sorts the folder contents list.
		/// </summary>
		private ListViewSorter m_dataViewSorter;

		/// <summary>
		/// Sorts the drive list.
		/// </summary>
		private ListViewSorter m_driveViewSorter;

		/// <summary>
		/// The size format currently used to report sizes.
		/// </summary>
		private AuditSizeFormat m_currentSizeFormat;

		/// <summary>
		/// The size formats that the user can choose from.
		/// </summary>
		private ArrayList m_sizeFormats = new ArrayList();

		#endregion
		
		#region Construction


		/// <summary>
		/// Instantiates a MainForm object.
		/// </summary>
		public MainForm()
		{
			// Required for Windows Form Designer support
			InitializeComponent();
			// The enabled state of commands is recomputed whenever the message queue empties.
			Application.Idle += onIdle;
			this.Text = Application.ProductName;
			
			// add the sizes that we want to display
			m_sizeFormats.Add(new ByteSizeFormat());
			// The add order sets the order in the combo box and menu; index 2, megabytes, becomes
			// the default below.
			m_sizeFormats.Add(new KilobyteSizeFormat());
			m_sizeFormats.Add(new MegabyteSizeFormat());
			m_sizeFormats.Add(new GigabyteSizeFormat());

			// set up the size formats

			sizeFormatComboBox.ComboBox.DataSource = m_sizeFormats;

			ToolStripMenuItem viewItem;
			foreach(AuditSizeFormat sizeFormat in m_sizeFormats)
			{
				// Menu text equals the format's ToString, which SetSizeFormat(string) and the
				// checkmark logic match on, so each format's name must be distinct.
				viewItem = new ToolStripMenuItem(sizeFormat.ToString());
				viewItem.Click += new EventHandler(OnSelectSizeType);
				viewItem.Tag = sizeFormat;
				viewSizesAsToolStripMenuItem.DropDownItems.Add(viewItem);
			}

			// set up the form defaults

			SetSizeFormat(m_sizeFormats[2] as AuditSizeFormat);

			// All three controls share one image list, so an AuditNode image index means the same
			// icon everywhere.
			treeView.ImageList = AuditNode.ImageList;
			dataView.SmallImageList = AuditNode.ImageList;
			driveView.SmallImageList = AuditNode.ImageList;

			// numeric columns: folders, files, size, % of selection, % of disk
			m_dataViewSorter = new ListViewSorter(dataView);
			m_dataViewSorter.Comparers[1] = new NumericComparer();
			m_dataViewSorter.Comparers[2] = new NumericComparer();
			m_dataViewSorter.Comparers[3] = new NumericComparer();
			m_dataViewSorter.Comparers[4] = new NumericComparer();
			m_dataViewSorter.Comparers[5] = new NumericComparer();
			// The initial sort is on the size column, index 3. It needs the list's handle, so it
			// waits for the form to load: under Mono a list whose handle is made before its
			// panel's stays outside the window once hidden.
			Load += delegate { m_dataViewSorter.SetSorting(3, false); };

			// numeric column: total capacity
			m_driveViewSorter = new ListViewSorter(driveView);
			m_driveViewSorter.Comparers[1] = new NumericComparer();

			statusStrip.Renderer = new StatusStripRenderer();
			statusProgressBar.Visible = false;

			// set up the tree with the initial situation
			string openFile = "";
			string openPath = "";
			string[] args = Environment.GetCommandLineArgs();
			// args[0] is the executable itself, so args[1] is the first user argument. An existing
			// file is opened as a snapshot, and anything else is treated as a path to select.
			if (args.Length > 1)
			{
				string candidate = args[1];
				if (File.Exists(candidate))
				{
					openFile = candidate;
				}
				else
				{
					openPath = candidate;
				}
			}
			
			if (openFile.Length == 0)
			{
				SetNewRoot(new ComputerAuditNode());
			}
			else
			{
				try
				{
                    Snapshot s = new Snapshot();
					SetNewRoot(s.Load(openFile));
				}
				catch (Exception)
				{
					// A failed load still installs a fresh computer root, so the tree always has a
					// root before the message is shown.
					SetNewRoot(new ComputerAuditNode());
					MessageBox.Show( string.Format("The specified snapshot file could not be loaded:\n\n{0}", openFile), "Could Not Open File");
				}
			}

			// if we have a folder, select it
			if (openPath.Length > 0)
			{
				try
				{
					TreeNode treeNode = GetTreeNode(openPath);
					treeNode.EnsureVisible();
					treeView.SelectedNode = treeNode;
				}
				catch (Exception)
				{
					MessageBox.Show(string.Format("The specified path could not be found:\n\n{0}", openPath), "Path Not Found");
				}
			}
        }

		#endregion
		
		#region MainForm Helpers

        /// <summary>
        /// Sets th size format to use for subsequent size reporting, selecting
        /// the appropriate one by user-readable name.
        /// </summary>
        /// <param name="sizeName">The user-readable name of the new size
        /// format to use.</param>
		void SetSizeFormat(string sizeName)
		{
			AuditSizeFormat asf = null;
			foreach(AuditSizeFormat sizeFormat in m_sizeFormats)
			{
				// An unknown name matches nothing and leaves the current format unchanged.
				if (sizeFormat.ToString() == sizeName)
				{
					asf = sizeFormat;
					break;
				}
			}

			if (asf != null)
			{
				SetSizeFormat(asf);
			}
		}

        /// <summary>
        /// Sets th size format to use for subsequent size reporting, updating
        /// the columns accordingly.
        /// </summary>
        /// <param name="sizeFormat">The new size format to use.</param>
        void SetSizeFormat(AuditSizeFormat sizeFormat)
		{
			m_currentSizeFormat = sizeFormat;
			sizeHeader.Text = string.Format("Size ({0})", m_currentSizeFormat.GetShortName());
			driveTotalSizeColumnHeader.Text = string.Format("Total Capacity ({0})", m_currentSizeFormat.GetShortName());
			// In a drop-down list, setting Text can raise SelectedIndexChanged and re-enter
			// through OnSelectSizeType. The repeat sets the same text again, so it stops there.
			sizeFormatComboBox.Text = m_currentSizeFormat.ToString();

            // When the worker is busy, the completion handler redisplays the results with the new
            // format. Before anything is selected the call does nothing.
            if (!nodeWorker.IsBusy)
            {
                AnalyseSelectedNode();
            }
		}


		/// <summary>
		/// Creates a <c>TreeNode</c> that represents a given <c>AuditNode</c>.
		/// </summary>
		/// <param name="auditNode">The <c>AuditNode</c> that the <c>TreeNode</c> represents.</param>
		/// <returns>Returns a <c>TreeNode</c> instance that represents the given <c>AuditNode</c>.</returns>
		private TreeNode CreateNode(AuditNode auditNode)
		{
			TreeNode node = new TreeNode();
			node.Tag = auditNode;
			node.Text = auditNode.DisplayName;
			node.ImageIndex = auditNode.ImageIndex;
			node.SelectedImageIndex = auditNode.ImageIndex;
            node.ContextMenuStrip = treeNodeContextMenuStrip;
			return node;
		}

		/// <summary>
		/// Populates a <c>TreeNode</c> that is passed by iteration over the <c>AuditNode</c>
		/// that it represents.
		/// </summary>
		/// <param name="node">The <c>TreeNode</c> to populate.</param>
		private void PopulateNode(TreeNode node)
		{
			treeView.BeginUpdate();
			AuditNode auditNode = (AuditNode)node.Tag;
			node.Text = auditNode.DisplayName;
			// A node is only filled when it has no children yet, so repeated calls on each expand
			// add no duplicates. The text is still refreshed on every call.
			if (node.Nodes.Count == 0)
			{
				ArrayList children = auditNode.Children;
				if (children.Count > 0)
				{
					TreeNode[] childNodes = new TreeNode[children.Count];
					ulong i = 0;
					foreach(AuditNode child in children)
					{
						childNodes[i] = CreateNode(child);
						++i;
					}
					node.Nodes.AddRange(childNodes);
				}
			}
			treeView.EndUpdate();
		}

		/// <summary>
		/// Populates the child nodes of a given <c>TreeNode</c>, keeping in mind
		/// that the function used to speed up initial simulation of structure
		/// does not actually create nodes for the next layer of information. Thus,
		/// this function is used to make sure that we can wait until the nodes
		/// are expanded before creating them.
		/// </summary>
		/// <param name="node">The <c>TreeNode</c> whose children should be populated.</param>
		private void PopulateChildren(TreeNode node)
		{
			foreach(TreeNode child in node.Nodes)
			{
				PopulateNode(child);
			}
		}

		/// <summary>
		/// Returns a string representing the date of a given <c>AuditNode</c> object.
		/// </summary>
		/// <param name="item">The <c>AuditNode</c> object whose audit date is 
		/// to be converted into a string.</param>
		/// <returns>Returns the audit date of the <c>AuditNode</c>.</returns>
		string GetAuditDate(AuditNode item)
		{
			// Nodes whose information has not been built show "Never".
			string auditDate = "Never";
			if (item.HasBuiltInformation)
			{
				auditDate = item.AuditDate.ToShortDateString() + ", " + item.AuditDate.ToShortTimeString();
			}
			return auditDate;
		}

		/// <summary>
		/// Adds all the child nodes of a given <c>AuditNode</c> to the data
		/// view object so that they can be shown in a list view.
		/// </summary>
		/// <param name="item">The <c>AuditNode</c> whose children are to be displayed.</param>
		private void DisplayItemInformation(AuditNode item)
		{
			// if we are on the root, we should only show the drives available
			if (item == m_rootItem)
			{
				driveView.BeginUpdate();
				driveView.Items.Clear();

				ArrayList drives = m_rootItem.Drives;
				if (drives.Count > 0)
				{
					ListViewItem[] driveItems = new ListViewItem[drives.Count];
					ulong i = 0;
					foreach(DriveAuditNode currentNode in drives)
					{
						ListViewItem driveItem = new ListViewItem(currentNode.DisplayName, currentNode.ImageIndex);
						driveItem.Tag = currentNode;
						driveItem.SubItems.Add(currentNode.IsCapacityAvailable ?
							m_currentSizeFormat.GetSizeString(currentNode.Capacity) : "?");
						driveItem.SubItems.Add(GetAuditDate(currentNode));
						driveItems[i] = driveItem;
						++i;
					}
					driveView.Items.AddRange(driveItems);
				}
				driveView.EndUpdate();
				statusLabel.Text = "Please select a drive or folder to begin analysis.";
				driveView.Show();
				// Both lists share dataPanel, so only one of them is visible at a time.
				dataView.Hide();
			}
			else
			{
				dataView.BeginUpdate();
				dataView.Items.Clear();

				// Index 0 is "Contents" and index 1 is "Totals", in the order InitializeComponent
				// adds them; reordering those groups swaps the rows.
				ListViewGroup groupItems = dataView.Groups[0];
				ListViewGroup groupTotals = dataView.Groups[1];
				DriveAuditNode driveNode = m_rootItem.GetOwnerDrive(item);
				ulong totalFiles = 0;
				ulong totalFolders = 0;
				ulong totalSize = 0;

				// we will be showing the percentage of disk 
				bool hasCapacity = (driveNode.IsCapacityAvailable && (driveNode.Capacity != 0));
				ulong selectionSize = item.TotalFileSize;
				// Percentages are worked out as a factor times the size, so the divide happens
				// once. Example: a 200-byte selection gives a factor of 0.5, and a 50-byte child
				// shows 50 * 0.5 = 25.00. A zero-sized selection uses a factor of 0, so every row
				// shows 0.00 rather than dividing by zero.
				float sizePercentage = selectionSize != 0 ? (100.0f / selectionSize) : 0;
				// The same factor approach applies to disk capacity. Example: a 1,000,000-byte
				// drive gives 0.0001, so a 250,000-byte folder shows 25.00. The factor is only
				// used when hasCapacity is true, which excludes unknown and zero capacities.
				float diskPercentage = hasCapacity ? (100.0f / driveNode.Capacity) : 0;

				ArrayList children = item.Children;
				if (children.Count > 0)
				{
					ListViewItem[] nodeItems = new ListViewItem[children.Count];
					ulong i = 0;
					foreach (AuditNode child in children)
					{
						ulong fileSize = child.TotalFileSize;
                        ListViewItem childItem = new ListViewItem(child.DisplayName, child.ImageIndex);
						childItem.Tag = child;
						childItem.SubItems.Add(child.TotalFolderCount.ToString());
						childItem.SubItems.Add(child.TotalFileCount.ToString());
						childItem.SubItems.Add(m_currentSizeFormat.GetSizeString(fileSize));
						childItem.SubItems.Add((fileSize * sizePercentage).ToString("0.00"));
						childItem.SubItems.Add(hasCapacity ? (fileSize * diskPercentage).ToString("0.00") : "?");
						childItem.SubItems.Add(GetAuditDate(child));
						childItem.Group = groupItems;
						totalFolders += child.TotalFolderCount + 1;
						totalFiles += child.TotalFileCount;
						totalSize += fileSize;
						nodeItems[i] = childItem;
						++i;
					}
					dataView.Items.AddRange(nodeItems);
				}

				// add a summary so it's clear what the totals are
				{
					ulong fileSize = item.LocalFileSize;
					ListViewItem localFilesItem = new ListViewItem("<local files>");
					localFilesItem.ImageIndex = AuditNode.FilesIconIndex;
					// This row covers only the files directly inside the selection, so it never
					// counts folders.
					localFilesItem.SubItems.Add("0");
					localFilesItem.SubItems.Add(item.LocalFileCount.ToString());
					localFilesItem.SubItems.Add(m_currentSizeFormat.GetSizeString(fileSize));
					localFilesItem.SubItems.Add((fileSize * sizePercentage).ToString("0.00"));
					localFilesItem.SubItems.Add(hasCapacity ? (item.LocalFileSize * diskPercentage).ToString("0.00") : "?");
					localFilesItem.SubItems.Add(GetAuditDate(item));
					localFilesItem.Group = groupItems;
					dataView.Items.Add(localFilesItem);

					totalFiles += item.LocalFileCount;
					totalSize += fileSize;

					// only add the totals line if we are using a theme (as we will use a group rendering)
					if (OSFeature.Feature.IsPresent(OSFeature.Themes))
					{
						ListViewItem totalsItem = new ListViewItem(item.DisplayName, item.ImageIndex);
						totalsItem.SubItems.Add(totalFolders.ToString());
						totalsItem.SubItems.Add(totalFiles.ToString());
						totalsItem.SubItems.Add(m_currentSizeFormat.GetSizeString(totalSize));
						// The totals row is the whole selection, so its share is written as fixed
						// text. It is 0.00 only when nothing was counted.
						totalsItem.SubItems.Add(totalSize > 0 ? "100.00" : "0.00");
						totalsItem.SubItems.Add(hasCapacity ? (totalSize * diskPercentage).ToString("0.00") : "?");
						totalsItem.SubItems.Add(GetAuditDate(item));
						totalsItem.Group = groupTotals;
						dataView.Items.Add(totalsItem);
					}
				}

				dataView.EndUpdate();
				statusLabel.Text = "Viewing results for: " + item.FullPath;
				dataView.Show();
				driveView.Hide();
			}

			dataPanel.Show();
		}

		/// <summary>
		/// A public function that will ensure that a node has been initialized. If the node doesn't,
		/// this function will then call BuildInformation() on all the nodes that haven't been initialized.
		/// </summary>
		/// <param name="auditNode">The <c>AuditNode</c> that should be initialized.</param>
		private void PrepareItem(AuditNode auditNode)
		{
			PrepareItem(auditNode, new ProgressHierarchy());
		}

		/// <summary>
		/// The recursive version of the PrepareItem function. This version takes a
		/// an additional parameter that reflects the progress hierarchy with which
		/// to the node's parent.
		/// </summary>
		/// <param name="auditNode">The <c>AuditNode</c> that should be initialized.</param>
		/// <param name="progress">A <c>ProgressHierarchy</c> object that represent the <c>ProgressHierarchy</c>
		/// to the node's parent.</param>
		private void PrepareItem(AuditNode auditNode, ProgressHierarchy progress)
		{
			// bail if the user has canceled
			if (nodeWorker.CancellationPending)
			{
				// The exception unwinds the whole recursion at once; nodeWorker_DoWork swallows
				// it, so a cancelled run ends with no result and no message.
				throw new Exception("Analysis was cancelled.");
			}

			// Nodes that already hold information are skipped, so re-analysing a partly built
			// subtree only builds what is missing. Children are prepared before their parent's
			// BuildInformation runs.
			if (!auditNode.HasBuiltInformation)
			{
				// get the children of the node
				ArrayList children = auditNode.Children;

				// add a child progress hierarchy for each node
				for (int i = 0; i < children.Count; ++i)
				{
					// Every child hierarchy is added before any child is built, so
					// progress.Children[i] always lines up with children[i] in the loop below.
					progress.Add(new ProgressHierarchy());
				}

				// initiate building of their information
				for (int i = 0; i < children.Count; ++i)
				{
					AuditNode child = (AuditNode)children[i];
					PrepareItem(child, (ProgressHierarchy)progress.Children[i]);
				}

				// initiate the node's building
				auditNode.BuildInformation();
			}
			// This is set even for nodes that were already built, so skipped subtrees still count
			// as finished.
			progress.Progress = 100;

			// update the progress bar
			nodeWorker.ReportProgress((int)progress.Parent.Progress, "Analysing: " + auditNode.FullPath);
		}

		/// <summary>
		/// Returns a TreeNode that represents the path given, completely populating
		/// the tree to this point for further use. This should be used to make sure
		/// that a path (selected by the user on the command line) can be seen.
		/// </summary>
		/// <param name="path">
		/// The full path of the resource that should be found.
		/// </param>
		/// <returns>
		/// Returns the node that represents the resource at the given path.
		/// </returns>
		/// <exception cref="Exception">
		/// If the given path was not absolute (i.e. the path has to at least start with a drive or UNC is not rooted
		/// by this function), or if the path could not be found.
		/// </exception>
		private TreeNode GetTreeNode(string path)
		{
			TreeNode treeNode = null;

			// make sure it is a full path
			if (Path.IsPathRooted(path))
			{
				// this tree supports relative paths on UNC and drives only
				char[] delimeters = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
				// The first split element is replaced by the full root, so every cumulative path
				// is rooted. Example: "C:\Data\Logs" splits to "C:", "Data", "Logs"; after the
				// replacement the sequence becomes "C:\", "C:\Data", "C:\Data\Logs".
				string[] pathBreakdown = path.Split(delimeters);
				pathBreakdown[0] = Path.GetPathRoot(path);

				// create an array for which nodes should be retrieved
				ArrayList nodeSequence = new ArrayList();
				string currentPath = null;
				foreach (string breakdown in pathBreakdown)
				{
					// an empty segment, as after a trailing separator, adds no level
					if (breakdown.Length == 0)
						continue;
					// build up the cumulative path for each level
					currentPath = currentPath == null ? breakdown : Path.Combine(currentPath, breakdown);
					nodeSequence.Add(currentPath);
				}

				// begin at the root node
				treeNode = m_rootNode;

				// keep on cycling until we've got the route
				while (nodeSequence.Count > 0)
				{
					// look for the section we're after in the children of the node
					bool keepSearching = false;
					foreach (TreeNode child in treeNode.Nodes)
					{
						AuditNode auditNode = (AuditNode)child.Tag;
						// The node's path is normalised and compared case-insensitively, matching
						// how Windows treats paths.
						string comparePath = Path.GetFullPath(auditNode.FullPath);
						string target = (string)nodeSequence[0];
						if (string.Compare(comparePath, target, true) == 0)
						{
							// found it - move onto the child and remove this
							// entry from the sequence
							treeNode = child;
							// Tree nodes are created lazily, so each matched node must be
							// populated before the next level can be searched among its children.
							PopulateNode(treeNode);
							nodeSequence.RemoveAt(0);
							keepSearching = true;
							break;
						}
					}

					// if we haven't found the node, abort
					if (!keepSearching)
					{
						// An unmatched segment stops the search. The caller in the constructor
						// catches this and the unrooted case below, and reports both with the same
						// message.
						throw new Exception();
					}
				}
			}
			else
			{
				throw new Exception();
			}

			// return the node we've found (or populated)
			return treeNode;
		}

		/// <summary>
		/// Returns the <c>TreeNode</c> that represents the specified <c>AuditNode</c>
		/// object.
		/// </summary>
		/// <param name="auditNode">The <c>AuditNode</c> to be found.</param>
        /// <returns>The <c>TreeNode</c> reference to <c>auditNode</c>.</returns>
        private TreeNode GetTreeNode(AuditNode auditNode)
        {
            return GetTreeNode(m_rootNode, auditNode);
        }

		/// <summary>
		/// Returns the <c>TreeNode</c> that represents the specified <c>AuditNode</c>
		/// object.
		/// </summary>
		/// <param name="treeNode">The <c>TreeNode</c> to search under.</param>
		/// <param name="auditNode">The <c>AuditNode</c> to return the tree node for.</param>
		/// <returns>The <c>TreeNode</c> reference to <c>auditNode</c>.</returns>
		private TreeNode GetTreeNode(TreeNode treeNode, AuditNode auditNode)
		{
			TreeNode result = null;
			// This is a depth-first search over tree nodes that already exist. Audit nodes in
			// unexpanded, unpopulated parts are not found, and null is returned.
			if (treeNode.Tag == auditNode)
			{
				result = treeNode;
			}
			else
			{
				foreach (TreeNode node in treeNode.Nodes)
				{
					result = GetTreeNode(node, auditNode);
					if (result != null)
					{
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Selects an <c>AuditNode</c> (and its corresponding <c>Node</c>)
		/// in the tree.
		/// </summary>
		/// <param name="auditNode">The <c>AuditNode</c> to be selected.</param>
		private void SelectNode(AuditNode auditNode)
		{
			// locate the tree node that represents the audit node
			if (auditNode != null)
			{
				TreeNode treeNode = GetTreeNode(auditNode);
				if (treeNode != null)
				{
					// select the tree node
					treeView.SelectedNode = treeNode;
				}
			}
		}

		/// <summary>
		/// Uses a <c>BackgroundWorker</c> to analyse the 
		/// node that is currently selected.
		/// </summary>
		private void AnalyseSelectedNode()
		{
			// cancel the current running threads
			if (nodeWorker.IsBusy)
			{
				// While a run is in progress this only requests cancellation and returns;
				// nodeWorker_RunWorkerCompleted calls back in here, so the node selected by then
				// is displayed or analysed once the old run has stopped.
				nodeWorker.CancelAsync();
				return;
			}

			AuditNode auditNode = treeView.SelectedNode == null ? null : (AuditNode)treeView.SelectedNode.Tag;
			if (auditNode != null)
			{
				// The root is never sent to the worker; it only lists the drives.
				if ((auditNode == m_rootItem) || (auditNode.HasBuiltInformation))
				{
					DisplayItemInformation(auditNode);
				}
				else
				{
					// Results are hidden during a run so figures from the previous selection are
					// not left on screen; DisplayItemInformation shows the panel again.
					dataPanel.Hide();
					statusLabel.Text = "Analysing: " + auditNode.FullPath;
					statusProgressBar.Value = 0;
					statusProgressBar.Visible = true;
					nodeWorker.RunWorkerAsync(auditNode);
				}
			}
		}

		/// <summary>
		/// Removes all the children of the specified node, and then refreshes the
		/// node so that it can be expanded.
		/// </summary>
		/// <param name="node">The <c>TreeNode</c> that should be refreshed.</param>
		private void RefreshNode(TreeNode node)
		{
			AuditNode auditNode = (AuditNode)node.Tag;
			bool wasExpanded = node.IsExpanded;
			treeView.BeginUpdate();
			if (auditNode == m_rootItem)
			{
				// The root re-reads its drive list; every other node discards its gathered
				// information so it is rebuilt on the next analysis.
				m_rootItem.RefreshDrives();
			}
			else
			{
				auditNode.Clear();
			}
			// The children must be removed first, because PopulateNode leaves nodes that already
			// have children untouched.
			node.Nodes.Clear();
			PopulateNode(node);

			// put back the expanded state
			if (wasExpanded)
			{
				// Restoring the expanded state needs the grandchildren populated first, as
				// treeView_BeforeExpand would do.
				PopulateChildren(node);
				node.Expand();
			}
			treeView.EndUpdate();
			AnalyseSelectedNode();
		}

		/// <summary>
		/// Sets the new root of the tree view and the data information, thus clearing all nodes.
		/// </summary>
		/// <param name="node">The <c>ComputerAuditNode</c> that becomes the new root.</param>
		private void SetNewRoot(ComputerAuditNode node)
		{
			// remove the old tree of nodes if it exists (ie. this is a session
			// prior to the first call).
			if (m_rootItem != null)
			{
				// Both the old tree nodes and the old audit data are discarded before the new root
				// takes over.
				treeView.Nodes.Clear();
				m_rootItem.Clear();
			}
			m_rootItem = node;
			m_rootNode = CreateNode(m_rootItem);
			// The root is populated before it is added, so it appears with its drives. Selecting
			// it raises AfterSelect, which shows the drive list.
			PopulateNode(m_rootNode);
			treeView.Nodes.Add(m_rootNode);
			SelectNode(m_rootItem);
			m_rootNode.Expand();
		}

		/// <summary>
		/// Launches an instance of Windows Explorer at a specifed node, thus revealing all
		/// the contents of that node. Specifying the root node will open up Microsoft
		/// Windows Explorer at the c:\ drive.
		/// </summary>
		/// <param name="auditNode">The <c>AuditNode</c> to open.</param>
		private void OpenNodeInWindowsExplorer(AuditNode auditNode)
		{
			if (auditNode != null)
			{
				if (auditNode == m_rootItem)
				{
					// if it's the root node, specify opening at c:/
					Process.Start("explorer.exe", @"/n, /e, /select, c:\");
				}
				else
				{
					// specify a path to the target location
					Process.Start("explorer.exe", "\"" + auditNode.FullPath + "\"");
				}
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// A private event handler relaying clicks on the controls 'View As' options.
		/// </summary>
		/// <param name="sender">The object sending the event.</param>
		/// <param name="e">Arguments describing the event.</param>
		private void OnSelectSizeType(object sender, EventArgs e)
		{
			// The sender is either a "Show Sizes As" menu item or the toolbar combo box; both
			// expose the format's display name as Text.
			ToolStripItem item = sender as ToolStripItem;
			SetSizeFormat(item.Text);
		}


		/// <summary>
		/// Selects the tree node under the mouse when the right button is pressed.
		/// </summary>
		/// <param name="sender">The <c>TreeView</c> that was clicked.</param>
		/// <param name="e">Arguments describing the mouse event.</param>
		private void treeView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// select the item under the mouse if the right-button is used
			if (e.Button == MouseButtons.Right)
			{
				// Point where the mouse is clicked.
				Point p = new Point(e.X, e.Y);

				// Get the node at the current mouse pointer location.
				TreeNode theNode = this.treeView.GetNodeAt(p);
				// Right-clicking selects the node first, because the context menu commands act on
				// treeView.SelectedNode.
				if (theNode != null)
				{
					// Set selection.
					treeView.SelectedNode = theNode;
				}
			}
		}

		/// <summary>
		/// A private event handler designed to cause a revaluation of the 
		/// selected node upon selection being changed.
		/// </summary>
		/// <param name="sender">The object that caused the event.</param>
		/// <param name="e">Event arguments describing the event.</param>
		private void treeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			AnalyseSelectedNode();
		}

		/// <summary>
		/// A private event handler designed to populate the tree view nodes as
		/// the user expands them.
		/// </summary>
		/// <param name="sender">The object initiating the event.</param>
		/// <param name="e">The arguments associated with the event.</param>
		private void treeView_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			// The children's own children are filled before expanding, so each visible child that
			// has contents shows an expand glyph.
			PopulateChildren(e.Node);
		}

		/// <summary>
		/// Adjust the image that is shown in the item label when the node is expanded.
		/// </summary>
		/// <param name="sender">The <c>TreeView</c> control on which the <c>AfterExpand</c> event occured.</param>
		/// <param name="e">The <c>TreeViewEventArgs</c> containing data related to this event.</param>
		private void treeView_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// update the image so that it appears to be open
			AuditNode auditNode = (AuditNode)e.Node.Tag;
			// The open-folder image is used while the node is expanded; treeView_AfterCollapse
			// restores the closed one.
			e.Node.ImageIndex = auditNode.OpenImageIndex;
			e.Node.SelectedImageIndex = auditNode.OpenImageIndex;
		}

		/// <summary>
		/// Adjust the image that is shown in the item label when the node is collapsed.
		/// </summary>
		/// <param name="sender">The <c>TreeView</c> control on which the <c>AfterCollapse</c> event occured.</param>
		/// <param name="e">The <c>TreeViewEventArgs</c> containing data related to this event.</param>
		private void treeView_AfterCollapse(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// update the image so that it appears to be collapsed
			AuditNode auditNode = (AuditNode)e.Node.Tag;
			e.Node.ImageIndex = auditNode.ImageIndex;
			e.Node.SelectedImageIndex = auditNode.ImageIndex;
		}

		/// <summary>
		/// A private event handler designed to look up information on items listed within
		/// the list view.
		/// </summary>
		/// <param name="sender">The object initiating the event.</param>
		/// <param name="e">The arguments associated with the event.</param>
		private void dataView_ItemActivate(object sender, System.EventArgs e)
		{
			if (dataView.SelectedItems.Count == 1)
			{
				SelectNode(dataView.SelectedItems[0].Tag as AuditNode);
			}
		}

		/// <summary>
		/// Called when the user wants to view the details of a drive.
		/// </summary>
		/// <param name="sender">The <c>ListView</c> that called this method.</param>
		/// <param name="e">Empty arguments describing the event.</param>
		private void OnActivateDrive(object sender, System.EventArgs e)
		{
			if (driveView.SelectedItems.Count == 1)
			{
				SelectNode(driveView.SelectedItems[0].Tag as AuditNode);
			}
		}

		private void OnOpeningListContextMenu(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// dataView and driveView share this menu, so the list is taken from whichever control
			// opened it.
			ListView list = listContextMenuStrip.SourceControl as ListView;
			bool showMenu = false;
			if (list.SelectedItems.Count == 1)
			{
				AuditNode item = list.SelectedItems[0].Tag as AuditNode;
				// The local files and totals rows carry no Tag, so the menu is suppressed for
				// them. The same null reaches SelectNode on activation, which ignores it.
				showMenu = (item != null);
			}

			if (!showMenu)
			{
				e.Cancel = true;
			}
		}


		/// <summary>
		/// Designed to handle the main background worker that causes
		/// the crawling and indexing of information within the file system.
		/// </summary>
		/// <param name="sender">The object sending the event.</param>
		/// <param name="e">Arguments describing the event.</param>
		private void nodeWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			AuditNode auditNode = (AuditNode)e.Argument;
			try
			{
				PrepareItem(auditNode);
				// Any exception, including cancellation, leaves Result unset. The completion
				// handler never reads Result; it re-checks the current selection instead.
				e.Result = auditNode;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Event handler designed to show the user the data when the background
		/// worker has completed.
		/// </summary>
		/// <param name="sender">The object that sent the event.</param>
		/// <param name="e">Arguments describing the event.</param>
		private void nodeWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			// The bar is hidden before re-analysing, because AnalyseSelectedNode shows it again if
			// it starts a new run.
			statusProgressBar.Visible = false;
			// Re-analysing here either shows the freshly built node or starts a new run for a
			// selection that changed while the worker was busy.
			AnalyseSelectedNode();
		}

		/// <summary>
		/// Event handler designed to show progress on the background worker
		/// as it is being run.
		/// </summary>
		/// <param name="sender">The object that sent the event.</param>
		/// <param name="e">Arguments describing the event.</param>
		private void nodeWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			statusLabel.Text = (string)e.UserState;
			// Progress is only written while the hosted bar exists.
			if (statusProgressBar.ProgressBar != null)
			{
				statusProgressBar.Value = e.ProgressPercentage;
			}
		}

		/// <summary>
		/// Closes the form, thus resulting in application termination.
		/// </summary>
		/// <param name="sender">The <c>ToolStripMenuItem</c> that was used to trigger this event.</param>
		/// <param name="e">Empty arguments associated with this event..</param>
		private void exitToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// displays the about box to the user. This box displays information about
		/// the application.
		/// </summary>
		/// <param name="sender">The <c>ToolStripMenuItem</c> that was used to trigger this event.</param>
		/// <param name="e">Empty arguments associated with this event.</param>
		private void aboutToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			using (AboutBox aboutBox = new AboutBox())
			{
				aboutBox.ShowDialog(this);
			}
		}

        /// <summary>
        /// Called when the Options menu is being opened on the application. 
        /// </summary>
        /// <param name="sender">The main menu control.</param>
        /// <param name="e">Empty event arguments.</param>
        private void optionsToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
		{
            foreach (ToolStripMenuItem item in viewSizesAsToolStripMenuItem.DropDownItems)
			{
				item.Checked = (item.Text == m_currentSizeFormat.ToString());
			}
		}

		/// <summary>
		/// Event handler for when the refresh button is clicked.
		/// </summary>
		/// <param name="sender">The <c>ToolStripButton</c> sending the event.</param>
		/// <param name="e">Event descriptors.</param>
		private void refreshSelection_Click(object sender, System.EventArgs e)
		{
			RefreshNode(this.treeView.SelectedNode);
		}

		/// <summary>
		/// A private event handler designed to handle the user selecting to open
		/// the current selection in Windows Explorer.
		/// </summary>
		/// <param name="sender">The object that caused the event.</param>
		/// <param name="e">Parameters associated with the event.</param>
		private void OnOpenSelectionInWindowsExplorer(object sender, System.EventArgs e)
		{
			AuditNode auditNode = this.treeView.SelectedNode.Tag as AuditNode;
			OpenNodeInWindowsExplorer(auditNode);
		}
        
		/// <summary>
		/// A private event handler designed to handle the user selecting to open
		/// the selected list item in Windows Explorer.
		/// </summary>
		/// <param name="sender">The object that caused the event.</param>
		/// <param name="e">Parameters associated with the event.</param>
		private void OnOpenListSelectionInWindowsExplorer(object sender, System.EventArgs e)
		{
			ListView list = listContextMenuStrip.SourceControl as ListView;
			if (list.SelectedItems.Count == 1)
			{
				AuditNode auditNode = list.SelectedItems[0].Tag as AuditNode;
				OpenNodeInWindowsExplorer(auditNode);
			}
		}

		/// <summary>
		/// A private event handler designed to cause an upward navigation at the clicking
		/// of the up arrow.
		/// </summary>
		/// <param name="sender">The object that sent the event.</param>
		/// <param name="e">Arguments describing the event.</param>
		private void upButton_Click(object sender, System.EventArgs e)
		{
			// Changing the selection raises AfterSelect, which analyses the parent.
			treeView.SelectedNode = treeView.SelectedNode.Parent;
		}

		private void OnNewAudit(object sender, EventArgs e)
		{
			SetNewRoot(new ComputerAuditNode());
		}

		private void OnOpenSnapshot(object sender, EventArgs e)
		{
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = "Open Snaphot";
            dlg.Filter = "Disk Audit Snapshot (*.diskaudit)|*.diskaudit|All Files (*.*)|*.*";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    Snapshot s = new Snapshot();
                    // Load runs before SetNewRoot, so a file that fails to load leaves the current
                    // tree in place.
                    SetNewRoot(s.Load(dlg.FileName));
                }
                catch (Exception)
                {
                    MessageBox.Show("There was a problem opening the file. Please ensure that it is a valid Disk Audit snapshot and that it is not corrupt.", "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void OnSaveSnapshot(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = "Save Snaphot";
            dlg.Filter = "Disk Audit Snapshot (*.diskaudit)|*.diskaudit|All Files (*.*)|*.*";
            dlg.DefaultExt = "diskaudit";
            dlg.AddExtension = true;
            // The timestamp runs from year to second, so default names sort chronologically.
            dlg.FileName = "Audit_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The whole tree from the computer root is saved, not just the selection.
                    Snapshot s = new Snapshot(m_rootItem);
                    s.Save(dlg.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("There was a problem saving the file:\n\n" + ex.Message, "Error Saving File", MessageBoxButtons.OK, MessageBoxIcon.Error); 
                }
            }
        }

        /// <summary>
        /// Called when the main window class has finished processing all queued messages.
        /// </summary>
        /// <param name="sender">The class that has finished processing it's messages queue.</param>
        /// <param name="e">Arguments sent with this notification.</param>
        private void onIdle(object sender, EventArgs e)
        {
            // The up button is disabled when nothing is selected, and at the root, whose node has no parent.
            upButton.Enabled = (treeView.SelectedNode != null) && (treeView.SelectedNode.Parent != null);
            bool enabled = !nodeWorker.IsBusy && (treeView.SelectedNode != null);
            refreshButton.Enabled = enabled;
			refreshToolStripMenuItem.Enabled = enabled;
			refreshSelectionToolStripMenuItem.Enabled = enabled;
			bool nodeSelected = (treeView.SelectedNode != null);
			openToolStripMenuItem.Enabled = nodeSelected;
			// New, open and save are blocked while the worker is building nodes in the tree being
			// replaced or written.
			newToolStripMenuItem.Enabled = !nodeWorker.IsBusy;
			openSnapshotToolStripMenuItem.Enabled = !nodeWorker.IsBusy;
			saveSnapshotToolStripMenuItem.Enabled = !nodeWorker.IsBusy;
		}

        #endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">Whether managed resources should be disposed.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.ListViewGroup listViewGroup1 = new System.Windows.Forms.ListViewGroup("Contents", System.Windows.Forms.HorizontalAlignment.Left);
			System.Windows.Forms.ListViewGroup listViewGroup2 = new System.Windows.Forms.ListViewGroup("Totals", System.Windows.Forms.HorizontalAlignment.Left);
			this.mainSplit = new System.Windows.Forms.SplitContainer();
			this.treeView = new System.Windows.Forms.TreeView();
			this.dataPanel = new System.Windows.Forms.Panel();
			this.dataView = new System.Windows.Forms.ListView();
			this.nameHeader = new System.Windows.Forms.ColumnHeader();
			this.foldersHeader = new System.Windows.Forms.ColumnHeader();
			this.filesHeader = new System.Windows.Forms.ColumnHeader();
			this.sizeHeader = new System.Windows.Forms.ColumnHeader();
			this.itemPercentageHeader = new System.Windows.Forms.ColumnHeader();
			this.diskPercentageHeader = new System.Windows.Forms.ColumnHeader();
			this.itemAuditHeader = new System.Windows.Forms.ColumnHeader();
			this.listContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.openInWindowsExplorerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.driveView = new System.Windows.Forms.ListView();
			this.driveNameColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.driveTotalSizeColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.driveAuditColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.statusProgressBar = new System.Windows.Forms.ToolStripProgressBar();
			this.nodeWorker = new System.ComponentModel.BackgroundWorker();
			this.menuStrip = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.openSnapshotToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveSnapshotToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.viewSizesAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.refreshSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
			this.sizeFormatComboBox = new System.Windows.Forms.ToolStripComboBox();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.refreshButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.upButton = new System.Windows.Forms.ToolStripButton();
			this.treeNodeContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mainSplit.Panel1.SuspendLayout();
			this.mainSplit.Panel2.SuspendLayout();
			this.mainSplit.SuspendLayout();
			this.dataPanel.SuspendLayout();
			this.listContextMenuStrip.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.menuStrip.SuspendLayout();
			this.toolStrip.SuspendLayout();
			this.treeNodeContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainSplit
			// 
			this.mainSplit.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.mainSplit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainSplit.Location = new System.Drawing.Point(0, 55);
			this.mainSplit.Name = "mainSplit";
			// 
			// mainSplit.Panel1
			// 
			this.mainSplit.Panel1.Controls.Add(this.treeView);
			// 
			// mainSplit.Panel2
			// 
			this.mainSplit.Panel2.Controls.Add(this.dataPanel);
			this.mainSplit.Size = new System.Drawing.Size(892, 489);
			this.mainSplit.SplitterDistance = 236;
			this.mainSplit.TabIndex = 0;
			// 
			// treeView
			// 
			this.treeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView.HideSelection = false;
			this.treeView.Location = new System.Drawing.Point(0, 0);
			this.treeView.Name = "treeView";
			this.treeView.Size = new System.Drawing.Size(232, 485);
			this.treeView.TabIndex = 0;
			this.treeView.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterCollapse);
			this.treeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
			this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
			this.treeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView_MouseDown);
			this.treeView.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterExpand);
			// 
			// dataPanel
			// 
			this.dataPanel.Controls.Add(this.dataView);
			this.dataPanel.Controls.Add(this.driveView);
			this.dataPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataPanel.Location = new System.Drawing.Point(0, 0);
			this.dataPanel.Name = "dataPanel";
			this.dataPanel.Size = new System.Drawing.Size(648, 485);
			this.dataPanel.TabIndex = 1;
			this.dataPanel.Visible = false;
			// 
			// dataView
			// 
			this.dataView.AllowColumnReorder = true;
			this.dataView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.nameHeader,
				this.foldersHeader,
				this.filesHeader,
				this.sizeHeader,
				this.itemPercentageHeader,
				this.diskPercentageHeader,
				this.itemAuditHeader});
			this.dataView.ContextMenuStrip = this.listContextMenuStrip;
			this.dataView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataView.FullRowSelect = true;
			listViewGroup1.Header = "Contents";
			listViewGroup1.Name = "listViewItemsGroup";
			listViewGroup2.Header = "Totals";
			listViewGroup2.Name = "listViewTotalGroup";
			this.dataView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
				listViewGroup1,
				listViewGroup2});
			this.dataView.Location = new System.Drawing.Point(0, 0);
			this.dataView.MultiSelect = false;
			this.dataView.Name = "dataView";
			this.dataView.Size = new System.Drawing.Size(648, 485);
			this.dataView.TabIndex = 0;
			this.dataView.UseCompatibleStateImageBehavior = false;
			this.dataView.View = System.Windows.Forms.View.Details;
			this.dataView.ItemActivate += new System.EventHandler(this.dataView_ItemActivate);
			// 
			// nameHeader
			// 
			this.nameHeader.Text = "Name";
			this.nameHeader.Width = 150;
			// 
			// foldersHeader
			// 
			this.foldersHeader.Text = "Folders";
			this.foldersHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.foldersHeader.Width = 55;
			// 
			// filesHeader
			// 
			this.filesHeader.Text = "Files";
			this.filesHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.filesHeader.Width = 55;
			// 
			// sizeHeader
			// 
			this.sizeHeader.Text = "Size";
			this.sizeHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.sizeHeader.Width = 90;
			// 
			// itemPercentageHeader
			// 
			this.itemPercentageHeader.Text = "% of Selection";
			this.itemPercentageHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.itemPercentageHeader.Width = 85;
			// 
			// diskPercentageHeader
			// 
			this.diskPercentageHeader.Text = "% of Disk";
			this.diskPercentageHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.diskPercentageHeader.Width = 85;
			// 
			// itemAuditHeader
			// 
			this.itemAuditHeader.Text = "Last Full Audit";
			this.itemAuditHeader.Width = 110;
			// 
			// listContextMenuStrip
			// 
			this.listContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.openInWindowsExplorerToolStripMenuItem});
			this.listContextMenuStrip.Name = "listContextMenuStrip";
			this.listContextMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.listContextMenuStrip.Size = new System.Drawing.Size(214, 26);
			this.listContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.OnOpeningListContextMenu);
			// 
			// openInWindowsExplorerToolStripMenuItem
			// 
			this.openInWindowsExplorerToolStripMenuItem.Image = global::DiskAudit.Properties.Resources.open;
			this.openInWindowsExplorerToolStripMenuItem.Name = "openInWindowsExplorerToolStripMenuItem";
			this.openInWindowsExplorerToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
			this.openInWindowsExplorerToolStripMenuItem.Text = "Open In Windows Explorer";
			this.openInWindowsExplorerToolStripMenuItem.Click += new System.EventHandler(this.OnOpenListSelectionInWindowsExplorer);
			// 
			// driveView
			// 
			this.driveView.AllowColumnReorder = true;
			this.driveView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.driveNameColumnHeader,
				this.driveTotalSizeColumnHeader,
				this.driveAuditColumnHeader});
			this.driveView.ContextMenuStrip = this.listContextMenuStrip;
			this.driveView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.driveView.FullRowSelect = true;
			this.driveView.Location = new System.Drawing.Point(0, 0);
			this.driveView.MultiSelect = false;
			this.driveView.Name = "driveView";
			this.driveView.Size = new System.Drawing.Size(648, 485);
			this.driveView.TabIndex = 1;
			this.driveView.UseCompatibleStateImageBehavior = false;
			this.driveView.View = System.Windows.Forms.View.Details;
			this.driveView.ItemActivate += new System.EventHandler(this.OnActivateDrive);
			// 
			// driveNameColumnHeader
			// 
			this.driveNameColumnHeader.Text = "Name";
			this.driveNameColumnHeader.Width = 410;
			// 
			// driveTotalSizeColumnHeader
			// 
			this.driveTotalSizeColumnHeader.Text = "Total Capacity";
			this.driveTotalSizeColumnHeader.Width = 120;
			// 
			// driveAuditColumnHeader
			// 
			this.driveAuditColumnHeader.Text = "Last Full Audit";
			this.driveAuditColumnHeader.Width = 110;
			// 
			// statusStrip
			// 
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.statusLabel,
				this.statusProgressBar});
			this.statusStrip.Location = new System.Drawing.Point(0, 544);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new System.Drawing.Size(892, 22);
			this.statusStrip.TabIndex = 1;
			// 
			// statusLabel
			// 
			this.statusLabel.AutoSize = false;
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(775, 17);
			this.statusLabel.Spring = true;
			this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// statusProgressBar
			// 
			this.statusProgressBar.Name = "statusProgressBar";
			this.statusProgressBar.Size = new System.Drawing.Size(100, 16);
			// 
			// nodeWorker
			// 
			this.nodeWorker.WorkerReportsProgress = true;
			this.nodeWorker.WorkerSupportsCancellation = true;
			this.nodeWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.nodeWorker_DoWork);
			this.nodeWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.nodeWorker_RunWorkerCompleted);
			this.nodeWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.nodeWorker_ProgressChanged);
			// 
			// menuStrip
			// 
			this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.fileToolStripMenuItem,
				this.optionsToolStripMenuItem,
				this.helpToolStripMenuItem});
			this.menuStrip.Location = new System.Drawing.Point(0, 0);
			this.menuStrip.Name = "menuStrip";
			this.menuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.menuStrip.Size = new System.Drawing.Size(892, 24);
			this.menuStrip.TabIndex = 2;
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.newToolStripMenuItem,
				this.toolStripSeparator5,
				this.openSnapshotToolStripMenuItem,
				this.saveSnapshotToolStripMenuItem,
				this.toolStripSeparator4,
				this.exitToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
			this.fileToolStripMenuItem.Text = "File";
			// 
			// newToolStripMenuItem
			// 
			this.newToolStripMenuItem.Image = global::DiskAudit.Properties.Resources._new;
			this.newToolStripMenuItem.Name = "newToolStripMenuItem";
			this.newToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			this.newToolStripMenuItem.Text = "New";
			this.newToolStripMenuItem.Click += new System.EventHandler(this.OnNewAudit);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(156, 6);
			// 
			// openSnapshotToolStripMenuItem
			// 
			this.openSnapshotToolStripMenuItem.Image = global::DiskAudit.Properties.Resources.open;
			this.openSnapshotToolStripMenuItem.Name = "openSnapshotToolStripMenuItem";
			this.openSnapshotToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			this.openSnapshotToolStripMenuItem.Text = "Open Snapshot";
			this.openSnapshotToolStripMenuItem.Click += new System.EventHandler(this.OnOpenSnapshot);
			// 
			// saveSnapshotToolStripMenuItem
			// 
			this.saveSnapshotToolStripMenuItem.Image = global::DiskAudit.Properties.Resources.save;
			this.saveSnapshotToolStripMenuItem.Name = "saveSnapshotToolStripMenuItem";
			this.saveSnapshotToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			this.saveSnapshotToolStripMenuItem.Text = "Save Snapshot";
			this.saveSnapshotToolStripMenuItem.Click += new System.EventHandler(this.OnSaveSnapshot);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(156, 6);
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Image = global::DiskAudit.Properties.Resources.exit;
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			this.exitToolStripMenuItem.Text = "Exit";
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			// 
			// optionsToolStripMenuItem
			// 
			this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.viewSizesAsToolStripMenuItem,
				this.toolStripSeparator1,
				this.refreshSelectionToolStripMenuItem});
			this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
			this.optionsToolStripMenuItem.Size = new System.Drawing.Size(56, 20);
			this.optionsToolStripMenuItem.Text = "Options";
			this.optionsToolStripMenuItem.DropDownOpening += new System.EventHandler(this.optionsToolStripMenuItem_DropDownOpening);
			// 
			// viewSizesAsToolStripMenuItem
			// 
			this.viewSizesAsToolStripMenuItem.Name = "viewSizesAsToolStripMenuItem";
			this.viewSizesAsToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
			this.viewSizesAsToolStripMenuItem.Text = "Show Sizes As";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(166, 6);
			// 
			// refreshSelectionToolStripMenuItem
			// 
			this.refreshSelectionToolStripMenuItem.Image = global::DiskAudit.Properties.Resources.refresh;
			this.refreshSelectionToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.refreshSelectionToolStripMenuItem.Name = "refreshSelectionToolStripMenuItem";
			this.refreshSelectionToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
			this.refreshSelectionToolStripMenuItem.Text = "Refresh Selection";
			this.refreshSelectionToolStripMenuItem.Click += new System.EventHandler(this.refreshSelection_Click);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.aboutToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(40, 20);
			this.helpToolStripMenuItem.Text = "Help";
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Image = global::DiskAudit.Properties.Resources.about;
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
			this.aboutToolStripMenuItem.Text = "About...";
			this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
			// 
			// toolStrip
			// 
			this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.toolStripLabel1,
				this.sizeFormatComboBox,
				this.toolStripSeparator2,
				this.refreshButton,
				this.toolStripSeparator3,
				this.upButton});
			this.toolStrip.Location = new System.Drawing.Point(0, 24);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStrip.Size = new System.Drawing.Size(892, 31);
			this.toolStrip.TabIndex = 3;
			// 
			// toolStripLabel1
			// 
			this.toolStripLabel1.Name = "toolStripLabel1";
			this.toolStripLabel1.Size = new System.Drawing.Size(73, 28);
			this.toolStripLabel1.Text = "Show Sizes In";
			// 
			// sizeFormatComboBox
			// 
			this.sizeFormatComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.sizeFormatComboBox.Name = "sizeFormatComboBox";
			this.sizeFormatComboBox.Size = new System.Drawing.Size(121, 31);
			this.sizeFormatComboBox.SelectedIndexChanged += new System.EventHandler(this.OnSelectSizeType);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 31);
			// 
			// refreshButton
			// 
			this.refreshButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.refreshButton.Image = global::DiskAudit.Properties.Resources.refresh;
			this.refreshButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.refreshButton.Name = "refreshButton";
			this.refreshButton.Size = new System.Drawing.Size(28, 28);
			this.refreshButton.Text = "Refresh";
			this.refreshButton.ToolTipText = "Refresh Selection";
			this.refreshButton.Click += new System.EventHandler(this.refreshSelection_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 31);
			// 
			// upButton
			// 
			this.upButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.upButton.Image = global::DiskAudit.Properties.Resources.up;
			this.upButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.upButton.Name = "upButton";
			this.upButton.Size = new System.Drawing.Size(28, 28);
			this.upButton.Text = "Up";
			this.upButton.ToolTipText = "Up One Level";
			this.upButton.Click += new System.EventHandler(this.upButton_Click);
			// 
			// treeNodeContextMenuStrip
			// 
			this.treeNodeContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.refreshToolStripMenuItem,
				this.openToolStripMenuItem});
			this.treeNodeContextMenuStrip.Name = "treeNodeMenuStrip";
			this.treeNodeContextMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.treeNodeContextMenuStrip.Size = new System.Drawing.Size(214, 48);
			// 
			// refreshToolStripMenuItem
			// 
			this.refreshToolStripMenuItem.Image = global::DiskAudit.Properties.Resources.refresh;
			this.refreshToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
			this.refreshToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
			this.refreshToolStripMenuItem.Text = "Refresh";
			this.refreshToolStripMenuItem.Click += new System.EventHandler(this.refreshSelection_Click);
			// 
			// openToolStripMenuItem
			// 
			this.openToolStripMenuItem.Image = global::DiskAudit.Properties.Resources.open;
			this.openToolStripMenuItem.Name = "openToolStripMenuItem";
			this.openToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
			this.openToolStripMenuItem.Text = "Open In Windows Explorer";
			this.openToolStripMenuItem.Click += new System.EventHandler(this.OnOpenSelectionInWindowsExplorer);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(892, 566);
			this.Controls.Add(this.mainSplit);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.toolStrip);
			this.Controls.Add(this.menuStrip);
			this.Icon = global::DiskAudit.Properties.Resources.app;
			this.MainMenuStrip = this.menuStrip;
			this.Name = "MainForm";
			this.mainSplit.Panel1.ResumeLayout(false);
			this.mainSplit.Panel2.ResumeLayout(false);
			this.mainSplit.ResumeLayout(false);
			this.dataPanel.ResumeLayout(false);
			this.listContextMenuStrip.ResumeLayout(false);
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.menuStrip.ResumeLayout(false);
			this.menuStrip.PerformLayout();
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.treeNodeContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
    }
}
