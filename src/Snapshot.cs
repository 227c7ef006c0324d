/*
 * Saves and loads an audit tree as gzip-compressed XML. Save writes a snapshot element carrying a
 * version attribute, with the root node's XML nested in a computer element. Load decompresses the
 * file; ReadXml checks that layout and the version, then hands the reader to the root node, which
 * Load returns. Loading fills the node this object already holds rather than creating a new one.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace DiskAudit
{
    class Snapshot : IXmlSerializable
    {
        #region Public Constructors

        public Snapshot()
        {
            // Gives Load an empty root node to fill.
            m_rootNode = new ComputerAuditNode("Snapshot");
        }

        public Snapshot(ComputerAuditNode rootNode)
        {
            m_rootNode = rootNode;
        }

        #endregion

        #region Public Member Functions

        public void Save(string filename)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;

            using (FileStream fs = File.Create(filename))
            {
                // The streams nest so the XML writer is disposed first, then the gzip stream
                // writes its trailer, then the file closes. Any other order would leave a
                // truncated archive.
                using (GZipStream compressor = new GZipStream(fs, CompressionMode.Compress))
                {
                    using (XmlWriter writer = XmlWriter.Create(compressor, settings))
                    {
                        writer.WriteStartDocument();

                        writer.WriteStartElement("snapshot");
                        // WriteXml starts by writing the version attribute, so it must follow
                        // WriteStartElement directly, before any child element is started.
                        WriteXml(writer);
                        writer.WriteEndElement();

                        writer.WriteEndDocument();

                        writer.Close();
                    }
                }
            }
        }

        public ComputerAuditNode Load(string filename)
        {
            using (FileStream fs = File.OpenRead(filename))
            {
                using (GZipStream decompressor = new GZipStream(fs, CompressionMode.Decompress))
                {
                    using (XmlReader reader = XmlReader.Create(decompressor))
                    {
                        ReadXml(reader);
                        reader.Close();
                    }
                }
            }

            return m_rootNode;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("version", m_version.ToString());

            if (m_rootNode != null)
            {
                writer.WriteStartElement("computer");
                m_rootNode.WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        public void ReadXml(XmlReader reader)
        {
            try
            {
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "snapshot")
                {
                    // Captured here because ReadStartElement moves the reader past the start tag.
                    bool isEmpty = reader.IsEmptyElement;

                    // read the version number
                    m_version = Convert.ToUInt32(reader["version"]);

                    if (m_version != 1)
                    {
                        // This is a plain Exception, not an XmlException, so it passes the catch
                        // below unchanged, keeping this message.
                        throw new Exception("The snapshot file is an unsupported version. This may have been " +
                                            "created by a future version of " + Application.ProductName + ". Please " +
                                            "make sure you have the latest version installed.");
                    }

                    // read the root node
                    reader.ReadStartElement();

                    // MoveToContent skips the whitespace that the indented output of Save puts
                    // between elements.
                    if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "computer")
                    {
                        m_rootNode.ReadXml(reader);
                    }
                    else
                    {
                        throw new XmlException();
                    }

                    if (!isEmpty)
                    {
                        // Consumes the closing snapshot tag, which an empty element does not have.
                        reader.ReadEndElement();
                    }
                }
                else
                {
                    throw new XmlException();
                }
            }
            // if we get an XmlException, rethrow a friendly exception
            catch (XmlException)
            {
                // The XmlException's own detail is dropped, so callers see only this fixed text.
                throw new Exception(ERROR_LOADING_SNAPSHOT);
            }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        #endregion

        #region Constants

        public const string ERROR_LOADING_SNAPSHOT = "There was an error loading the snapshot file. " +
            "Please ensure it is a valid file and that you have the latest version of the application installed.";

        #endregion

        private ComputerAuditNode m_rootNode = null;
        private uint m_version = 1;
    }
}
