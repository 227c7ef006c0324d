using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Xml;
using System.IO;

namespace DiskAudit
{
    /// <summary>
    /// Audit node which represents a computer
    /// </summary>
    internal class ComputerAuditNode : AuditNode
    {
        // the display name of the node
        private string m_displayName;

        // the list of child nodes
        private ArrayList m_drives;

        /// <summary>
        /// Creates a new <see cref="ComputerAuditNode"/>
        /// </summary>
        public ComputerAuditNode(string name)
        {
            // This overload sets the name directly without asking the shell. It is used when a
            // name comes from elsewhere, and m_drives stays null until Drives is read.
            m_displayName = name;
        }

        /// <summary>
        /// Creates a new <see cref="ComputerAuditNode"/>
        /// </summary>
        public ComputerAuditNode()
        {
            SetName();
        }

        /// <summary>
        /// Gets the child <see cref="DriveAuditNode"/> matching the drive name
        /// </summary>
        public DriveAuditNode GetDrive(string name)
        {
            DriveAuditNode foundDrive = null;
            foreach (DriveAuditNode drive in this.Drives)
            {
                // Names are compared exactly and case-sensitively, in the form DriveInfo.Name
                // gives them, such as "C:\".
                if (drive.DriveName == name)
                {
                    foundDrive = drive;
                    break;
                }
            }
            return foundDrive;
        }

        /// <summary>
        /// Gets the <see cref="DriveAuditNode"/> that owns the node specified
        /// </summary>
        /// <param name="node">the node to get the owning drive node for</param>
        public DriveAuditNode GetOwnerDrive(AuditNode node)
        {
            // get the drive info for the path of the node
            DriveInfo info = new DriveInfo(node.FullPath);

            // get the drive node matching the drive info name
            DriveAuditNode foundDrive = null;
            foreach (DriveAuditNode drive in this.Drives)
            {
                if (drive.DriveName == info.Name)
                {
                    foundDrive = drive;
                    break;
                }
            }

            return foundDrive;
        }

        /// <summary>
        /// Refresh the list of drives on this computer
        /// </summary>
        public void RefreshDrives()
        {
            // remove drives that are not available
            ArrayList removeDrives = new ArrayList();
            // Reading Drives here fills the list on first use. The unavailable drives are
            // collected first and removed afterwards, because removing from an ArrayList while
            // enumerating it throws.
            foreach (DriveAuditNode drive in this.Drives)
            {
                if (!drive.IsAvailable)
                {
                    // the drive has been removed, add it to the list to remove
                    removeDrives.Add(drive);
                }
            }

            // remove the drives specified from the list maintained
            foreach (DriveAuditNode drive in removeDrives)
            {
                // This uses the field directly, which the Drives read above guarantees is not
                // null.
                m_drives.Remove(drive);
            }

            // add any drives that are new
            foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
            {
                if (this.GetDrive(driveInfo.Name) == null)
                {
                    // new drive has been added
                    m_drives.Add(new DriveAuditNode(driveInfo));
                }
            }

            // refresh the status of each item
            foreach (DriveAuditNode drive in this.Drives)
            {
                drive.RefreshStatus();
            }

            // update our display name in case there was a change of catalog
            this.SetName();
        }

        #region IXmlSerializable Members

        /// <summary>
        /// Writes the <see cref="ComputerAuditNode"/> element
        /// </summary>
        /// <param name="writer">the open XML writer which is currently at the start of the node element</param>
        public override void WriteXml(XmlWriter writer)
        {
            // Base attributes must be written before WriteStartElement; once a child element
            // starts, attributes can no longer be added to this one.
            this.WriteXmlAttributes(writer);
            writer.WriteAttributeString("name", m_displayName);
            writer.WriteStartElement("drives");
            // A null list and an empty list are stored differently, "no" versus "yes" with no
            // children. That lets a reload tell an unscanned computer apart from one that has no
            // drives.
            if (m_drives == null)
            {
                // mark that the node has not been populated yet
                writer.WriteAttributeString("indexed", "no");
            }
            else
            {
                writer.WriteAttributeString("indexed", "yes");
                foreach (DriveAuditNode node in this.m_drives)
                {
                    writer.WriteStartElement("drive");
                    node.WriteXml(writer);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the <see cref="ComputerAuditNode"/> element
        /// </summary>
        /// <param name="reader">the open XML reader which is currently at the start of the node element</param>
        public override void ReadXml(XmlReader reader)
        {
            if (reader.MoveToContent() == XmlNodeType.Element)
            {
                // This is captured before ReadStartElement moves the reader past the element,
                // since an empty element has no end tag to consume.
                bool isEmpty = reader.IsEmptyElement;
                this.ReadXmlAttributes(reader);
                // Attributes must be read while the reader is still on the start tag.
                m_displayName = reader["name"];
                reader.ReadStartElement();
                if ((reader.MoveToContent() == XmlNodeType.Element) && (reader.LocalName == "drives"))
                {
                    bool isDrivesEmpty = reader.IsEmptyElement;
                    // When "indexed" is "no", m_drives is left null, so the next read of Drives
                    // enumerates the live drives.
                    bool isIndexed = (reader["indexed"] == "yes");
                    reader.ReadStartElement();
                    if (isIndexed)
                    {
                        m_drives = new ArrayList();
                        while ((reader.MoveToContent() == XmlNodeType.Element) && (reader.LocalName == "drive"))
                        {
                            DriveAuditNode node = new DriveAuditNode();
                            node.ReadXml(reader);
                            m_drives.Add(node);
                        }
                    }
                    if (!isDrivesEmpty)
                    {
                        reader.ReadEndElement();
                    }
                }
                else
                {
                    // something closed when it should not have
                    throw new XmlException();
                }
                if (!isEmpty)
                {
                    reader.ReadEndElement();
                }
            }
            else
            {
                // something closed when it should not have
                throw new XmlException();
            }
        }

        #endregion

        #region AuditNode Members

        /// <summary>
        /// Gets the child drive audit nodes
        /// </summary>
        public ArrayList Drives
        {
            get
            {
                if (m_drives == null)
                {
                    m_drives = new ArrayList();
                    foreach (DriveInfo info in DriveInfo.GetDrives())
                    {
                        m_drives.Add(new DriveAuditNode(info));
                    }
                }
                return m_drives;
            }
        }

        /// <summary>
        /// Erases the tree audit information, freeing its resources
        /// </summary>
        protected override void DoClear()
        {
            // m_drives is null until Drives or ReadXml fills it.
            if (m_drives != null)
                m_drives.Clear();
            m_drives = null;
            // Clearing also replaces any name loaded from XML with the live shell name.
            SetName();
        }

        /// <summary>
        /// Gets the display name of this node
        /// </summary>
        protected override string DoGetDisplayName()
        {
            return m_displayName;
        }

        /// <summary>
        /// Gets the display path of this node
        /// </summary>
        protected override string DoGetFullPath()
        {
            // the computer does not have a path
            return "";
        }

        /// <summary>
        /// Gets the child audit nodes
        /// </summary>
        protected override ArrayList DoGetChildren()
        {
            return this.Drives;
        }

        /// <summary>
        /// Sets the small and open icons for this node
        /// </summary>
        protected override void DoSetIcons()
        {
            // we fetch the windows My Computer icon
            IntPtr myComp = IntPtr.Zero;
            // The pidl is allocated by the shell and released with FreeCoTaskMem below once the
            // icon has been taken.
            NativeMethods.SHGetSpecialFolderLocation(IntPtr.Zero, NativeMethods.CSIDL_DRIVES, ref myComp);
            NativeMethods.SHFILEINFO fileInfo = new NativeMethods.SHFILEINFO();
            NativeMethods.SHGetFileInfo(myComp, 0, ref fileInfo,
                NativeMethods.cbFileInfo, NativeMethods.SHGFI_PIDL | NativeMethods.SHGFI_ICON | NativeMethods.SHGFI_SMALLICON);
            // The handle is cloned before being destroyed, for the same reason as in
            // AuditNode.SetIcons. A zero handle here would make Icon.FromHandle throw.
            base.SetIcons(System.Drawing.Icon.FromHandle(fileInfo.hIcon).Clone() as System.Drawing.Icon);
            NativeMethods.DestroyIcon(fileInfo.hIcon);
            Marshal.FreeCoTaskMem(myComp);
        }

        #endregion

        /// <summary>
        /// Gets the computer display name for the first time
        /// </summary>
        private void SetName()
        {
            // we fetch the windows My Computer name
            IntPtr myComp = IntPtr.Zero;
            NativeMethods.SHGetSpecialFolderLocation(IntPtr.Zero, NativeMethods.CSIDL_DRIVES, ref myComp);
            NativeMethods.SHFILEINFO fileInfo = new NativeMethods.SHFILEINFO();
            NativeMethods.SHGetFileInfo(myComp, 0, ref fileInfo,
                NativeMethods.cbFileInfo, NativeMethods.SHGFI_PIDL | NativeMethods.SHGFI_DISPLAYNAME);
            Marshal.FreeCoTaskMem(myComp);
            // The name is read only after the pidl is freed; the display name was already copied
            // into the struct's string.
            m_displayName = fileInfo.szDisplayName;
        }
    }
}
