/*
 * Represents one drive as a node in the audit tree. It looks up the drive's display name,
 * readiness and capacity only when first needed, and does the same for its top-level folder nodes
 * and the count and on-disk size of files in the root. Each cached value uses null or a flag to
 * mean "not yet computed", so RefreshStatus and DoClear reset them and the next accessor
 * recomputes. WriteXml and ReadXml save and restore the node with its folders element and each
 * DirectoryAuditNode child, so cached results come back from a saved document.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;

namespace DiskAudit
{
	internal class DriveAuditNode : AuditNode
	{
		// instance variables
		private DriveInfo m_driveInfo = null;
		private string m_displayName = null;
		private ArrayList m_folders = null;
		private bool? m_isReady = null;						// null => not yet queried
		private ulong? m_capacity = null;					// null => not yet queried/calculated
		/// <summary>
		/// True once AnalyseFiles has run or the values were loaded from XML; the two totals below
		/// are only meaningful while it is true.
		/// </summary>
		private bool m_analysedFiles = false;
		private ulong m_localFileCount = 0;
		private ulong m_localFileSize = 0;

		public DriveAuditNode()
		{
		}

		public DriveAuditNode(DriveInfo driveInfo)
		{
			m_driveInfo = driveInfo;
			// Querying at once fills m_displayName, so a freshly built node already has a name to
			// show.
			QueryStatus();
		}

		// interface information and methods
		public void RefreshStatus()
		{
			// The display name is left as it is; the next IsReady, Capacity or display name access
			// sees the null readiness and runs QueryStatus again.
			m_isReady = null;
			m_capacity = null;
		}

		public override void WriteXml(XmlWriter writer)
		{
			WriteXmlAttributes(writer);
			writer.WriteAttributeString("name", m_displayName);
			writer.WriteAttributeString("device", m_driveInfo.Name);
			// Capacity is omitted when it was never obtained, e.g. the drive was not ready.
			if (m_capacity.HasValue)
				writer.WriteAttributeString("capacity", m_capacity.ToString());
			if (m_analysedFiles)
			{
				writer.WriteAttributeString("analysed", "yes");
				writer.WriteAttributeString("local_files", m_localFileCount.ToString());
				writer.WriteAttributeString("local_file_size", m_localFileSize.ToString());
			}
			else
				writer.WriteAttributeString("analysed", "no");
			// The folders element is always written, and its indexed flag tells a list that was
			// never built (null) apart from a built but empty one.
			writer.WriteStartElement("folders");
			if (m_folders == null)
				writer.WriteAttributeString("indexed", "no");
			else
			{
				writer.WriteAttributeString("indexed", "yes");
				foreach (DirectoryAuditNode entry in m_folders)
				{
					writer.WriteStartElement("folder");
					entry.WriteXml(writer);
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();
		}

		public override void ReadXml(XmlReader reader)
		{
			if (reader.MoveToContent() == XmlNodeType.Element)
			{
				bool isEmpty = reader.IsEmptyElement;
				ReadXmlAttributes(reader);
				m_displayName = reader["name"];
				string device = reader["device"];
				try
				{
					m_capacity = Convert.ToUInt64(reader["capacity"]);	// this may throw an exception
				}
				catch (Exception)
				{
					// An unparsable capacity leaves it unknown rather than failing the whole load.
					m_capacity = null;
				}
				try
				{
					// A device string that DriveInfo rejects is reported as an XmlException, so
					// the document is refused.
					m_driveInfo = new DriveInfo(device);
				}
				catch (Exception)
				{
					throw new XmlException();
				}
				// Readiness comes from the live drive, not from the saved document.
				m_isReady = m_driveInfo.IsReady;
				m_analysedFiles = reader["analysed"] == "yes";
				if (m_analysedFiles)
				{
					m_localFileCount = Convert.ToUInt64(reader["local_files"]);
					m_localFileSize = Convert.ToUInt64(reader["local_file_size"]);
				}
				// isEmpty was captured before this call because the reader moves past the start
				// tag; an empty element has no end tag to read.
				reader.ReadStartElement();
				// A missing folders element makes the document invalid.
				if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "folders")
				{
					bool isFoldersEmpty = reader.IsEmptyElement;
					bool isIndexed = (reader["indexed"] == "yes");
					reader.ReadStartElement();
					// When not indexed, m_folders keeps its current value, which is null for a
					// node made by the default constructor.
					if (isIndexed)
					{
						m_folders = new ArrayList();
						// Reading stops at the first content that is not a folder element.
						while (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "folder")
						{
							DirectoryAuditNode entry = new DirectoryAuditNode();
							entry.ReadXml(reader);
							m_folders.Add(entry);
						}
					}
					if (!isFoldersEmpty)
						reader.ReadEndElement();
				}
				else
					throw new XmlException();
				if (!isEmpty)
					reader.ReadEndElement();
			}
			else
				throw new XmlException();
		}

		public string DriveName { get { return m_driveInfo.Name; } }
		/// <summary>
		/// Checks the drives mounted right now by root name, independent of any cached status.
		/// </summary>
		public bool IsAvailable
		{
			get
			{
				bool result = false;
				foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
				{
					if (driveInfo.Name == m_driveInfo.Name)
					{
						result = true;
						break;
					}
				}
				return result;
			}
		}
		/// <summary>
		/// QueryStatus assigns m_isReady whenever it is null, so the cast has a value after it
		/// returns.
		/// </summary>
		public bool IsReady { get { QueryStatus(); return (bool)m_isReady; } }
		/// <summary>
		/// A cached capacity answers without touching the drive; otherwise readiness is queried.
		/// </summary>
		public bool IsCapacityAvailable { get { return m_capacity.HasValue || IsReady; } }
		/// <summary>
		/// Returns 0 when the size could not be read, for example on a drive that is not ready.
		/// </summary>
		public ulong Capacity { get { if (!m_capacity.HasValue) QueryStatus(); if (m_capacity.HasValue) return (ulong)m_capacity; else return 0; } }
		public ArrayList Directories { get { BuildFolderList(); return m_folders; } }

		// private methods and functions
		protected override void DoClear()
		{
			RefreshStatus();
			// The list is dropped, not just emptied, so Directories rebuilds it and the flag reset
			// forces a fresh file analysis.
			if (m_folders != null)
				m_folders.Clear();
			m_folders = null;
			m_analysedFiles = false;
		}

		protected override string DoGetDisplayName()
		{
			QueryStatus();
			return m_displayName;
		}

		protected override string DoGetFullPath()
		{
			return m_driveInfo.RootDirectory.FullName;
		}

		protected override ArrayList DoGetChildren()
		{
			return Directories;
		}

		protected override bool DoGetHasBuiltInformation()
		{
			return (m_analysedFiles && m_folders != null);
		}

		protected override void DoBuildInformation()
		{
			BuildFolderList();
			AnalyseFiles();
		}

		protected override ulong DoGetLocalFileCount()
		{
			AnalyseFiles();
			return m_localFileCount;
		}

		protected override ulong DoGetLocalFileSize()
		{
			AnalyseFiles();
			return m_localFileSize;
		}

		protected override void DoSetIcons()
		{
			SetIcons(m_driveInfo.RootDirectory.FullName);
		}

		private void QueryStatus()
		{
			if (!m_isReady.HasValue)
			{
				NativeMethods.SHFILEINFO fileInfo = new NativeMethods.SHFILEINFO();
				// SHGetFileInfo with the display-name flag fills szDisplayName; an empty result
				// falls back to the root name such as "C:\".
				NativeMethods.SHGetFileInfo(m_driveInfo.RootDirectory.FullName, 0, ref fileInfo, NativeMethods.cbFileInfo, NativeMethods.SHGFI_DISPLAYNAME);
				m_displayName = fileInfo.szDisplayName;
				if (m_displayName.Length == 0)
					m_displayName = m_driveInfo.Name;
				m_isReady = m_driveInfo.IsReady;
				// Reading TotalSize fails on a drive that is not ready, which then counts as not
				// ready with unknown capacity.
				try
				{
					m_capacity = (ulong)m_driveInfo.TotalSize;
				}
				catch (Exception)
				{
					m_isReady = false;
					m_capacity = null;
				}
			}
		}

		private void BuildFolderList()
		{
			if (m_folders == null)
			{
				m_folders = new ArrayList();
				// If listing fails the list stays empty but non-null, so it is not retried until
				// DoClear.
				try
				{
					DirectoryInfo[] folders = m_driveInfo.RootDirectory.GetDirectories();
					foreach (DirectoryInfo info in folders)
						m_folders.Add(new DirectoryAuditNode(info));
				}
				catch (Exception)
				{
				}
			}
		}

		private void AnalyseFiles()
		{
			if (!m_analysedFiles)
			{
				m_localFileCount = 0;
				m_localFileSize = 0;
				try
				{
					string rootPath = m_driveInfo.RootDirectory.FullName;
					uint sectorsPerCluster, bytesPerSector, freeClusters, totalClusters;
					NativeMethods.GetDiskFreeSpace(rootPath, out sectorsPerCluster, out bytesPerSector, out freeClusters, out totalClusters);
					// For 8 sectors of 512 bytes this is 4096 bytes per cluster.
					ulong bytesPerCluster = sectorsPerCluster * bytesPerSector;
					FileInfo[] files = m_driveInfo.RootDirectory.GetFiles();
					ulong size;
					uint highOrder;
					foreach (FileInfo info in files)
					{
						size = (ulong)info.Length;
						// Zero-length files add no size but are still counted; a 5000-byte file
						// with 4096-byte clusters rounds to 2 clusters, 8192 bytes.
						if (size > 0)
						{
							if ((info.Attributes & FileAttributes.Compressed) == 0)
							{
								// file is not compressed; round up to cluster size
								size = bytesPerCluster * ((size + bytesPerCluster - 1) / bytesPerCluster);
							}
							else
							{
								// file is compressed; find actual size on media
								size = NativeMethods.GetCompressedFileSize(info.FullName, out highOrder);
								// The call returns the low 32 bits and passes the high 32 bits
								// out, which are shifted and added here.
								size += (ulong)highOrder << 32;
							}
						}
						m_localFileSize += size;
						m_localFileCount++;
					}
				}
				catch (Exception)
				{
				}
				// Set even after a failure, so partial totals stand until DoClear.
				m_analysedFiles = true;
			}
		}
	}
}
