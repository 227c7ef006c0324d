using System;
using System.Xml;
using System.Xml.Schema;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

namespace DiskAudit
{
    /// <summary>
    /// An item in a file tree
    /// </summary>
    internal abstract class AuditNode : IXmlSerializable
    {
        // image lists to be shared between audit nodes
        private static ImageList m_imageList;
        /// <summary>
        /// Set as a side effect of the first read of ImageList; it stays 0 until that getter has
        /// run, so read ImageList before using these indexes.
        /// </summary>
        private static int m_filesIconIndex;
        private static int m_missingIconIndex;

        // image indexes for this audit node, updated on demand
        private int m_imageIndex = -1;
        /// <summary>
        /// -1 means the icons have not been fetched yet. ImageIndex and OpenImageIndex call
        /// DoSetIcons on the first read after that.
        /// </summary>
        private int m_openImageIndex = -1;

        // time the information for this node was last built, if any
        private DateTime m_auditTime;
        
        // lock to prevent access to resources during reindexing
        private object m_lock = new object();

        // lookups to support common icon actions
        private static Dictionary<int, int> m_imageLookup = new Dictionary<int,int>();
        /// <summary>
        /// Keyed by the system image list index that SHGetFileInfo reports, so nodes sharing a
        /// system icon reuse one slot in the shared list. Closed and open icons are kept apart
        /// because the same system index can map to different slots in each.
        /// </summary>
        private static Dictionary<int, int> m_openImageLookup = new Dictionary<int,int>();

        /// <summary>
        /// Gets the list of images shared by all disk audit nodes
        /// </summary>
        public static ImageList ImageList
        {
            get
            {
                // Created lazily on first access. The getter takes no lock, so it relies on being
                // first called from one thread.
                if (m_imageList == null)
                {
                    m_imageList = new ImageList();

                    // it appears that while the icons are of size 48x48, the image list smoothly resizes them
                    // to 16x16 if we use the Depth32Bit color depth (other depths leave them as 48x48,
                    // clipping the image to 16x16)
                    m_imageList.ColorDepth = ColorDepth.Depth32Bit;

                    // add our default icons
                    m_imageList.Images.Add(Properties.Resources.files);
                    // Images are appended, so the new image's index is always Count - 1 straight
                    // after the Add.
                    m_filesIconIndex = m_imageList.Images.Count - 1;
                    m_imageList.Images.Add(Properties.Resources.missing);
                    m_missingIconIndex = m_imageList.Images.Count - 1;
                }
                return m_imageList;
            }
        }

        /// <summary>
        /// Gets the index of the icon used to represent files in an <see cref="AuditNode"/>
        /// </summary>
        public static int FilesIconIndex
        {
            get { return m_filesIconIndex; }
        }

        /// <summary>
        /// Erases the audit tree information for this node, freeing it's resources
        /// </summary>
        public void Clear()
        {
            // Every public member takes this per-node lock, so a node cannot be read while it is
            // cleared or rebuilt. Another thread must wait until the whole operation finishes.
            lock (m_lock)
            {
                DoClear();
            }
        }

        /// <summary>
        /// Indexes all the directories and files in this audit tree
        /// </summary>
        public void BuildInformation()
        {
            lock (m_lock)
            {
                DoBuildInformation();
                // The time is stamped only after DoBuildInformation returns. If the build throws,
                // the previous audit time is kept.
                m_auditTime = DateTime.Now;
            }
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            // Returning null is what IXmlSerializable expects when no schema is provided.
            return null;
        }

        public abstract void WriteXml(XmlWriter writer);

        public abstract void ReadXml(XmlReader reader);

        #endregion

        /// <summary>
        /// Determines whether this <see cref="AuditNode"/> has built it's information
        /// </summary>
        public bool HasBuiltInformation
        {
            get
            {
                bool info;
                lock (m_lock)
                {
                    info = DoGetHasBuiltInformation();
                }
                return info;
            }
        }

        /// <summary>
        /// Gets the display name of this <see cref="AuditNode"/>
        /// </summary>
        public string DisplayName
        {
            get
            {
                string name;
                lock (m_lock)
                {
                    name = DoGetDisplayName();
                }
                return name;
            }
        }

        /// <summary>
        /// Gets the full path of this <see cref="AuditNode"/>
        /// </summary>
        public string FullPath
        {
            get
            {
                string path;
                lock (m_lock)
                {
                    path = DoGetFullPath();
                }
                return path;
            }
        }

        /// <summary>
        /// Gets the time at which the information was built
        /// </summary>
        public DateTime AuditDate
        {
            get
            {
                DateTime auditTime;
                lock (m_lock)
                {
                    auditTime = m_auditTime;
                }
                return auditTime;
            }
        }

        /// <summary>
        /// Gets the image index of this <see cref="AuditNode"/>
        /// </summary>
        public int ImageIndex
        {
            get
            {
                int index;
                lock (m_lock)
                {
                    // DoSetIcons fills both indexes at once, so this check and the one in
                    // OpenImageIndex trigger at most one icon fetch per node.
                    if (m_imageIndex == -1)
                    {
                        DoSetIcons();
                    }
                    index = m_imageIndex;
                }
                return index;
            }
        }

        /// <summary>
        /// Gets the image index of the open version of this node
        /// </summary>
        public int OpenImageIndex
        {
            get
            {
                int index;
                lock (m_lock)
                {
                    if (m_openImageIndex == -1)
                    {
                        DoSetIcons();
                    }
                    index = m_openImageIndex;
                }
                return index;
            }
        }

        /// <summary>
        /// Gets the sub-folders of this <see cref="AuditNode"/>
        /// </summary>
        public ArrayList Children
        {
            get
            {
                ArrayList children;
                lock (m_lock)
                {
                    children = DoGetChildren();
                }
                return children;
            }
        }

        /// <summary>
        /// Gets the number of folders contained by this audit node (including sub-folders)
        /// </summary>
        public ulong TotalFolderCount
        {
            get
            {
                ulong folderCount;
                lock (m_lock)
                {
                    folderCount = 0;
                    // Monitor locks are re-entrant, so reading Children and recursing into
                    // children while holding this lock is allowed. Each child takes only its own
                    // lock. The count is the direct children plus all their descendants. For
                    // example, 2 child folders that each hold 3 sub-folders give 2 + 6 = 8.
                    foreach (AuditNode child in this.Children)
                    {
                        // The + 1 counts the child itself on top of everything beneath it. Reading
                        // Children on a directory indexes its sub-folders, so this walks and
                        // indexes the whole subtree.
                        folderCount += (child.TotalFolderCount + 1);
                    }
                }
                return folderCount;
            }
        }

        /// <summary>
        /// Gets the number of files contained by this audit node (including sub-folders)
        /// </summary>
        public ulong TotalFileCount
        {
            get
            {
                ulong fileCount;
                lock (m_lock)
                {
                    // This triggers file analysis in each directory it visits, so the first call
                    // on a large tree can touch the disk heavily.
                    fileCount = this.LocalFileCount;
                    foreach (AuditNode child in this.Children)
                    {
                        fileCount += child.TotalFileCount;
                    }
                }
                return fileCount;
            }
        }

        /// <summary>
        /// Gets the size of files contained by this audit node (including sub-folders)
        /// </summary>
        public ulong TotalFileSize
        {
            get
            {
                ulong size;
                lock (m_lock)
                {
                    // Sizes are cluster-rounded estimates from each node, not raw byte lengths.
                    size = this.LocalFileSize;
                    foreach (AuditNode child in this.Children)
                    {
                        size += child.TotalFileSize;
                    }
                }
                return size;
            }
        }

        /// <summary>
        /// Gets the number of folders containing in this <see cref="AuditNode"/>
        /// </summary>
        public ulong LocalFolderCount
        {
            get
            {
                ulong folderCount;
                lock (m_lock)
                {
                    folderCount = DoGetLocalFolderCount();
                }
                return folderCount;
            }
        }

        /// <summary>
        /// Gets the number of files in this <see cref="AuditNode"/>
        /// </summary>
        public ulong LocalFileCount
        {
            get
            {
                ulong fileCount;
                lock (m_lock)
                {
                    fileCount = DoGetLocalFileCount();
                }
                return fileCount;
            }
        }

        /// <summary>
        /// Gets the size of files in this <see cref="AuditNode"/>
        /// </summary>
        public ulong LocalFileSize
        {
            get
            {
                ulong fileSize;
                lock (m_lock)
                {
                    fileSize = DoGetLocalFileSize();
                }
                return fileSize;
            }
        }

        /// <summary>
        /// Writes the attributes of this <see cref="AuditNode"/> to XML when
        /// an XML stream has been opened
        /// </summary>
        /// <param name="writer">the xml stream to write to</param>
        protected void WriteXmlAttributes(XmlWriter writer)
        {
            // The audit_time attribute is written only for built nodes. On read, a missing
            // attribute leaves m_auditTime unchanged because the conversion is inside a try.
            if (this.HasBuiltInformation)
            {
                // The value uses the current culture's short date and time formats, so seconds are
                // dropped. ReadXmlAttributes parses it back with the current culture too.
                writer.WriteAttributeString("audit_time", String.Format("{0} {1}",
                    m_auditTime.ToShortDateString(), m_auditTime.ToShortTimeString()));
            }
        }

        /// <summary>
        /// Reads the attributes of this <see cref="AuditNode"/> from XML when an
        /// XML reader is positioned at the start of the audit node element
        /// </summary>
        /// <param name="reader">the xml stream to read from</param>
        protected void ReadXmlAttributes(XmlReader reader)
        {
            try
            {
                // Convert.ToDateTime(null) returns DateTime.MinValue. When the attribute is
                // absent, the audit time therefore resets rather than throwing.
                m_auditTime = Convert.ToDateTime(reader["audit_time"]);
            }
            catch (Exception)
            {
                // failed to convert time, leave it as is
            }
        }

        /// <summary>
        /// When overridden in a derived class, gets a value indicating
        /// whether this <see cref="AuditNode"/> builds it's information
        /// </summary>
        protected virtual bool DoGetHasBuiltInformation()
        {
            // default behaviour is that folders do not build information when they are
            // requested as that costs valuable time
            return false;
        }

        /// <summary>
        /// When overridden in a derived class, erases the audit tree information 
        /// for this node, freeing it's resources
        /// </summary>
        protected abstract void DoClear();

        /// <summary>
        /// When overridden in a derived class, indexes all the directories and files 
        /// in this node
        /// </summary>
        protected virtual void DoBuildInformation()
        {
            // default behaviour is to do nothing
            // indexing should be initiated by a derived class
        }

        /// <summary>
        /// When overridden in a derived class, gets the display name of this <see cref="AuditNode"/>
        /// </summary>
        protected abstract string DoGetDisplayName();

        /// <summary>
        /// When overridden in a derived class, gets the display path of this <see cref="AuditNode"/>
        /// </summary>
        protected abstract string DoGetFullPath();

        /// <summary>
        /// When overridden in a derived class, gets the number of folders 
        /// containing in this <see cref="AuditNode"/>
        /// </summary>
        protected virtual ulong DoGetLocalFolderCount()
        {
            // The base implementation reports zero, and the LocalFolderCount getter passes that
            // through. TotalFolderCount is worked out from Children instead.
            return 0;
        }

        /// <summary>
        /// When overridden in a derived class, gets the number of files 
        /// in this <see cref="AuditNode"/>
        /// </summary>
        protected virtual ulong DoGetLocalFileCount()
        {
            return 0;
        }

        /// <summary>
        /// When overridden in a derived class, gets the size of files 
        /// in this <see cref="AuditNode"/>
        /// </summary>
        protected virtual ulong DoGetLocalFileSize()
        {
            return 0;
        }

        /// <summary>
        /// When overridden in a derived class, gets the child <see cref="AuditNode"/>s
        /// </summary>
        protected abstract ArrayList DoGetChildren();

        /// <summary>
        /// Sets the system icons for this <see cref="AuditNode"/> according
        /// to the file or folder at the specified path
        /// </summary>
        /// <param name="path">full path to the file or folder to get the icons from</param>
        protected void SetIcons(string path)
        {
            // get the icon to show when this node is closed
            NativeMethods.SHFILEINFO fileInfo = new NativeMethods.SHFILEINFO();
            // The first call asks only for the system image index, which is cheap. A real icon
            // handle is requested only when that index has not been seen before.
            NativeMethods.SHGetFileInfo(path, 0, ref fileInfo,
                NativeMethods.cbFileInfo, NativeMethods.SHGFI_SYSICONINDEX | NativeMethods.SHGFI_SMALLICON);

            // check for an image that has already been loaded
            if (m_imageLookup.ContainsKey(fileInfo.iIcon))
            {
                // we can re-use the image in this case
                m_imageIndex = m_imageLookup[fileInfo.iIcon];
            }
            else
            {
                // we need to get an actual icon
                NativeMethods.SHGetFileInfo(path, 0, ref fileInfo,
                    NativeMethods.cbFileInfo, NativeMethods.SHGFI_ICON | NativeMethods.SHGFI_SMALLICON);

                // A zero handle means the shell had no icon for the path, typically because the
                // path no longer exists.
                if (fileInfo.hIcon == IntPtr.Zero)
                {
                    // the file doesn't exist - use the default file image
                    m_imageIndex = m_missingIconIndex;
                }
                else
                {
                    // The icon is cloned so that the shell handle can be destroyed right after
                    // while the image list keeps its own copy. DestroyIcon must follow the Add,
                    // not come before it.
                    ImageList.Images.Add(System.Drawing.Icon.FromHandle(fileInfo.hIcon).Clone() as Icon);
                    m_imageIndex = ImageList.Images.Count - 1;
                    // This is recorded only for real icons, so a missing path falls back again on
                    // the next lookup rather than being cached.
                    m_imageLookup[fileInfo.iIcon] = m_imageIndex;
                    NativeMethods.DestroyIcon(fileInfo.hIcon);
                }
            }

            // repeat for the icon to show when this node is open
            NativeMethods.SHGetFileInfo(path, 0, ref fileInfo,
                NativeMethods.cbFileInfo, NativeMethods.SHGFI_SYSICONINDEX | NativeMethods.SHGFI_OPENICON | NativeMethods.SHGFI_SMALLICON);

            if (m_openImageLookup.ContainsKey(fileInfo.iIcon))
            {
                m_openImageIndex = m_openImageLookup[fileInfo.iIcon];
            }
            else
            {
                NativeMethods.SHGetFileInfo(path, 0, ref fileInfo,
                    NativeMethods.cbFileInfo, NativeMethods.SHGFI_ICON | NativeMethods.SHGFI_OPENICON | NativeMethods.SHGFI_SMALLICON);

                // When no open icon is available, the node reuses its closed icon so it still
                // shows something when expanded.
                if (fileInfo.hIcon == IntPtr.Zero)
                {
                    // the file doesn't exist - use the default file image
                    m_openImageIndex = m_imageIndex;
                }
                else
                {
                    ImageList.Images.Add(System.Drawing.Icon.FromHandle(fileInfo.hIcon).Clone() as Icon);
                    m_openImageIndex = ImageList.Images.Count - 1;
                    m_openImageLookup[fileInfo.iIcon] = m_openImageIndex;
                    NativeMethods.DestroyIcon(fileInfo.hIcon);
                }
            }
        }

        /// <summary>
        /// Sets the system icons for this <see cref="AuditNode"/> according
        /// to the file or folder at the specified path
        /// </summary>
        /// <param name="icon">icon to add as a system icon to the audit image list</param>
        protected void SetIcons(Icon icon)
        {
            // This goes through the field, not the ImageList property, so the shared list must
            // already have been created by an earlier read of ImageList. Each call adds a new
            // image; there is no lookup, so repeated nodes each add their own copy.
            m_imageList.Images.Add(icon);
            m_imageIndex = m_imageList.Images.Count - 1;
            m_openImageIndex = m_imageIndex;
        }

        /// <summary>
        /// When overridden in a derived class, sets the small and open icons for
        /// this node
        /// </summary>
        protected abstract void DoSetIcons();
    }
}
