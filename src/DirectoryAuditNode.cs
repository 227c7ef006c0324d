using System;
using System.Xml;
using System.IO;
using System.Collections;

namespace DiskAudit
{
    /// <summary>
    /// Audit node which represents a directory on a disk
    /// </summary>
    internal class DirectoryAuditNode : AuditNode
    {
        // obtains information about the directory
        private DirectoryInfo m_directoryInfo;

        // the list of sub-folders, or null if not indexed yet
        private ArrayList m_subFolders = null;

        // whether or not file content analysis has taken place
        private bool m_analysedFiles = false;

        // statistics about files in this directory
        private ulong m_localFileCount = 0;       // the number of files in this directory
        /// <summary>
        /// These values are cluster-rounded estimates, filled in by AnalyseFiles.
        /// </summary>
        private ulong m_localFileSize = 0;        // the total size of files in this directory

        /// <summary>
        /// Creates a new <see cref="DirectoryAuditNode"/>
        /// </summary>
        public DirectoryAuditNode()
        {
        }

        /// <summary>
        /// Creates a new <see cref="DirectoryAuditNode"/>
        /// </summary>
        /// <param name="directoryInfo">information about the directory this node represents</param>
        public DirectoryAuditNode(DirectoryInfo directoryInfo)
        {
            m_directoryInfo = directoryInfo;
        }

        #region IXmlSerializable Members

        /// <summary>
        /// Writes the <see cref="DirectoryAuditNode"/> element
        /// </summary>
        /// <param name="writer">the open XML writer which is currently at the start of the node element</param>
        public override void WriteXml(XmlWriter writer)
        {
            this.WriteXmlAttributes(writer);
            writer.WriteAttributeString("name", m_directoryInfo.Name);
            // The full path is what ReadXml rebuilds the DirectoryInfo from. The name attribute is
            // written for readers but not used when loading.
            writer.WriteAttributeString("path", m_directoryInfo.FullName);
            if (m_analysedFiles)
            {
                writer.WriteAttributeString("analysed", "yes");
                // The counts are saved only when analysed, so a reload skips re-scanning files for
                // those folders.
                writer.WriteAttributeString("local_files", m_localFileCount.ToString());
                writer.WriteAttributeString("local_file_size", m_localFileSize.ToString());
            }
            else
            {
                writer.WriteAttributeString("analysed", "no");
            }
            writer.WriteStartElement("folders");
            if (m_subFolders == null)
            {
                // mark that the node has not been populated yet
                writer.WriteAttributeString("indexed", "no");
            }
            else
            {
                writer.WriteAttributeString("indexed", "yes");
                // The field is used rather than Directories, so saving never triggers indexing of
                // folders that were not yet scanned.
                foreach (DirectoryAuditNode node in this.m_subFolders)
                {
                    writer.WriteStartElement("folder");
                    node.WriteXml(writer);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the <see cref="DirectoryAuditNode"/> element
        /// </summary>
        /// <param name="reader">the open XML reader which is currently at the start of the node element</param>
        public override void ReadXml(XmlReader reader)
        {
            if (reader.MoveToContent() == XmlNodeType.Element)
            {
                bool isEmpty = reader.IsEmptyElement;
                this.ReadXmlAttributes(reader);
                string name = reader["name"];
                string fullPath = reader["path"];
                try
                {
                    m_directoryInfo = new DirectoryInfo(fullPath);
                }
                catch (Exception)
                {
                    // A bad or missing path surfaces as an XML format error, so callers handle one
                    // exception type.
                    throw new XmlException();
                }
                m_analysedFiles = (reader["analysed"] == "yes");
                if (m_analysedFiles)
                {
                    // These throw if the attribute is not a valid unsigned number. Missing
                    // attributes convert to 0.
                    m_localFileCount = Convert.ToUInt64(reader["local_files"]);
                    m_localFileSize = Convert.ToUInt64(reader["local_file_size"]);
                }
                reader.ReadStartElement();
                if ((reader.MoveToContent() == XmlNodeType.Element) && (reader.LocalName == "folders"))
                {
                    bool isFoldersEmpty = reader.IsEmptyElement;
                    bool isIndexed = (reader["indexed"] == "yes");
                    reader.ReadStartElement();
                    // When "indexed" is "no", m_subFolders stays null and the folders are scanned
                    // lazily from disk on first access.
                    if (isIndexed)
                    {
                        m_subFolders = new ArrayList();
                        while ((reader.MoveToContent() == XmlNodeType.Element) && (reader.LocalName == "folder"))
                        {
                            DirectoryAuditNode node = new DirectoryAuditNode();
                            node.ReadXml(reader);
                            m_subFolders.Add(node);
                        }
                    }
                    if (!isFoldersEmpty)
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
        /// Gets the list of sub-folders, creating it if the node has not be indexed
        /// </summary>
        public ArrayList Directories
        {
            get
            {
                // Reading this property can hit the disk the first time, because it builds the
                // sub-folder list.
                this.BuildFolderList();
                return m_subFolders;
            }
        }

        /// <summary>
        /// Erases the audit tree information for this node, freeing it's resources
        /// </summary>
        protected override void DoClear()
        {
            // m_subFolders is null if the node was never indexed. The local counts are kept, but
            // AnalyseFiles resets them before recounting.
            if (m_subFolders != null)
                m_subFolders.Clear();
            m_subFolders = null;
            m_analysedFiles = false;
        }

       /// <summary>
        /// Gets the display name of this <see cref="AuditNode"/>
        /// </summary>
        protected override string DoGetDisplayName()
        {
            return m_directoryInfo.Name;
        }

        /// <summary>
        /// Gets the display path of this <see cref="AuditNode"/>
        /// </summary>
        protected override string DoGetFullPath()
        {
            return m_directoryInfo.FullName;
        }

        /// <summary>
        /// Gets the child audit nodes
        /// </summary>
        protected override ArrayList DoGetChildren()
        {
            // we indirectly cause the loading of the information here
            return this.Directories;
        }

        /// <summary>
        /// A value indicating whether or not this folder has completed two phases
        /// of indexing: folder list generation and file analysis. In folders, these
        /// two phases are both completed simultaneously.
        /// </summary>
        protected override bool DoGetHasBuiltInformation()
        {
            // Both phases must be done. A folder whose children were listed only through Children
            // is not yet counted as built.
            return m_analysedFiles && (m_subFolders != null);
        }

        /// <summary>
        /// Does recursive indexing of directories and files in this folder,
        /// indexing both sub-folders, and file information in this folder.
        /// </summary>
        protected override void DoBuildInformation()
        {
            // Only this folder is indexed here. Sub-folders are analysed when the totals or their
            // own build reach them.
            BuildFolderList();
            AnalyseFiles();
        }

        /// <summary>
        /// Gets the number of files in this <see cref="DirectoryAuditNode"/>
        /// </summary>
        protected override ulong DoGetLocalFileCount()
        {
            // Files are analysed lazily on the first count or size request. Later calls return the
            // cached values.
            this.AnalyseFiles();
            return m_localFileCount;
        }

        /// <summary>
        /// Gets the size of files in this <see cref="DirectoryAuditNode"/>
        /// </summary>
        protected override ulong DoGetLocalFileSize()
        {
            this.AnalyseFiles();
            return m_localFileSize;
        }

        /// <summary>
        /// Sets the small and open icons for this node
        /// </summary>
        protected override void DoSetIcons()
        {
            // we fetch the directory icon
            SetIcons(m_directoryInfo.FullName);
        }

        #endregion

        /// <summary>
        /// Gets the list of sub-directories in this <see cref="DirectoryAuditNode"/>, indexing
        /// them from the directory information if neccessary
        /// </summary>
        private void BuildFolderList()
        {
            if (m_subFolders == null)
            {
                // The list is assigned before enumerating, so a failure such as access being
                // denied leaves an empty but indexed list that is never retried.
                m_subFolders = new ArrayList();
                try
                {
                    // If enumeration throws part way through, the folders already added are kept.
                    foreach (DirectoryInfo info in m_directoryInfo.GetDirectories())
                    {
                        m_subFolders.Add(new DirectoryAuditNode(info));
                    }
                }
                catch(Exception)
                {
                }
            }
        }

        /// <summary>
        /// Performs file analysis on individual files in this <see cref="DirectoryAuditNode"/>, if
        /// they have not already been examined
        /// </summary>
        private void AnalyseFiles()
        {
            if (!m_analysedFiles)
            {
                // Counts are reset so that a partly failed pass reports only the files it reached
                // before the exception.
                m_localFileCount = 0;
                m_localFileSize = 0;
                try
                {
                    // get the cluster size for this volume
                    string root = m_directoryInfo.Root.FullName;
                    uint sectorsPerCluster, bytesPerSector, freeClusters, totalClusters;
                    NativeMethods.GetDiskFreeSpace(root, out sectorsPerCluster, out bytesPerSector, out freeClusters, out totalClusters);
                    // This is the allocation unit in bytes. For example, 8 sectors × 512 bytes
                    // gives 4096. The multiply is done in uint before widening. If
                    // GetDiskFreeSpace fails, the outputs may be 0, and the division below then
                    // throws, leaving the totals at whatever was counted so far.
                    ulong clusterSize = sectorsPerCluster * bytesPerSector;

                    ulong fileLength, estSize;
                    uint sizeHigh;
                    foreach (FileInfo file in m_directoryInfo.GetFiles())
                    {
                        // FileInfo.Length is never negative for an existing file, so the cast to
                        // ulong keeps its value.
                        fileLength = (ulong)file.Length;
                        if (fileLength > 0)
                        {
                            if ((file.Attributes & FileAttributes.Compressed) == 0)
                            {
                                // file is not compressed
                                // calculation as follows: Estimated Size = ClusterSize * Ceil (FileSize / ClusterSize)
                                estSize = clusterSize * ((fileLength + clusterSize - 1) / clusterSize);
                            }
                            else
                            {
                                // file is compressed
                                // use the actual size as reported by windows
                                estSize = NativeMethods.GetCompressedFileSize(file.FullName, out sizeHigh);
                                estSize += (ulong)sizeHigh << 32;
                            }
                        }
                        else
                        {
                            // file has no size
                            estSize = 0;
                        }

                        // Zero-length files are still counted as files, but add no size.
                        m_localFileSize += estSize;
                        m_localFileCount++;
                    }
                }
                catch (Exception)
                {
                }
                // The folder is marked analysed even after an exception, so partial or zero
                // results are cached and never retried until Clear.
                m_analysedFiles = true;
            }
        }
    }
}
