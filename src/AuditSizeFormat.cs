namespace DiskAudit
{
    /// <summary>
    /// Formatter for sizes used by an <see cref="AuditTree"/>
    /// </summary>
    internal abstract class AuditSizeFormat
    {
        /// <summary>
        /// Returns a string without label representing the number of bytes specified
        /// by the parameter
        /// </summary>
        public virtual string GetSizeString(ulong bytes)
        {
            // The size is shown with two decimals and no unit label. Callers add GetShortName when
            // they want a unit.
            return GetSize(bytes).ToString("0.00");
        }

        /// <summary>
        /// Returns the actual size of the specified number of bytes
        /// </summary>
        public abstract double GetSize(ulong bytes);

        /// <summary>
        /// Returns the short label for the format of the drive
        /// </summary>
        /// <returns>a string representing the drive format</returns>
        public abstract string GetShortName();
    }

    /// <summary>
    /// Calculates sizes according to byte values
    /// </summary>
    internal class ByteSizeFormat : AuditSizeFormat
    {
        #region AuditSizeFormat Members

        public override double GetSize(ulong bytes)
        {
            // A double holds integers exactly only up to 2^53. Byte counts beyond that lose
            // precision here, but GetSizeString bypasses this method.
            return bytes;
        }

        public override string GetSizeString(ulong bytes)
        {
            // Whole bytes are shown with no decimals, unlike the base format.
            return bytes.ToString();
        }

        public override string GetShortName()
        {
            return "B";
        }

        #endregion

        public override string ToString()
        {
            return "Bytes (B)";
        }
    }

    /// <summary>
    /// Calculates sizes according to kilobyte values
    /// </summary>
    internal class KilobyteSizeFormat : AuditSizeFormat
    {
        #region AuditSizeFormat Members

        public override double GetSize(ulong bytes)
        {
            // Binary units are used here: 1 KB = 1024 bytes, so 1536 bytes shows as 1.50.
            return bytes / 1024d;
        }

        public override string GetShortName()
        {
            return "KB";
        }

        #endregion

        public override string ToString()
        {
            return "Kilobytes (KB)";
        }
    }

    /// <summary>
    /// Calculates sizes according to megabyte values
    /// </summary>
    internal class MegabyteSizeFormat : AuditSizeFormat
    {
        #region AuditSizeFormat Members

        public override double GetSize(ulong bytes)
        {
            // 1048576 = 1024², so 3145728 bytes shows as 3.00.
            return bytes / 1048576d;
        }

        public override string GetShortName()
        {
            return "MB";
        }

        #endregion

        public override string ToString()
        {
            return "Megabytes (MB)";
        }
    }

    /// <summary>
    /// Calculates sizes according to gigabyte values
    /// </summary>
    internal class GigabyteSizeFormat : AuditSizeFormat
    {
        #region AuditSizeFormat Members

        public override double GetSize(ulong bytes)
        {
            // 1073741824 = 1024³.
            return bytes / 1073741824d;
        }

        public override string GetShortName()
        {
            return "GB";
        }

        #endregion

        public override string ToString()
        {
            return "Gigabytes (GB)";
        }
    }
}
