/*
 * Checks each size format: bytes print as a whole number, and larger units divide by powers of
 * 1024 and print two decimals next to their short name; for example 1536 / 1024 = 1.50 KB, 3145728
 * / 1024² = 3.00 MB and 2415919104 / 1024³ = 2.25 GB.
 */
using Xunit;

namespace DiskAudit.Tests
{
    public class SizeFormatTests
    {
        [Fact]
        public void EachUnitShowsItsFigureAndShortName()
        {
            Assert.Equal("1536", new ByteSizeFormat().GetSizeString(1536));
            Assert.Equal("B", new ByteSizeFormat().GetShortName());
            Assert.Equal("1.50", new KilobyteSizeFormat().GetSizeString(1536));
            Assert.Equal("KB", new KilobyteSizeFormat().GetShortName());
            Assert.Equal("3.00", new MegabyteSizeFormat().GetSizeString(3145728));
            Assert.Equal("MB", new MegabyteSizeFormat().GetShortName());
            Assert.Equal("2.25", new GigabyteSizeFormat().GetSizeString(2415919104));
            Assert.Equal("GB", new GigabyteSizeFormat().GetShortName());
        }
    }
}
