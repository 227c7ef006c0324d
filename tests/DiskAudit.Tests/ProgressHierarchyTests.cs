/*
 * Checks that a ProgressHierarchy node reports the mean of its children's progress until a value
 * is set on it directly, which then wins: half = (100 + 0) / 2 = 50, and top = (100 + 50) / 2 =
 * 75.
 */
using Xunit;

namespace DiskAudit.Tests
{
    public class ProgressHierarchyTests
    {
        [Fact]
        public void ProgressIsTheMeanOfTheChildrenUnlessSet()
        {
            ProgressHierarchy top = new ProgressHierarchy();
            ProgressHierarchy done = new ProgressHierarchy();
            ProgressHierarchy half = new ProgressHierarchy();
            ProgressHierarchy leaf = new ProgressHierarchy();
            top.Add(done);
            top.Add(half);
            half.Add(leaf);
            half.Add(new ProgressHierarchy());

            done.Progress = 100;
            leaf.Progress = 100;
            Assert.Equal(50f, half.Progress);
            Assert.Equal(75f, top.Progress);
            Assert.Same(top, leaf.Parent);

            // A value set on top replaces the averaged 75.
            top.Progress = 10;
            Assert.Equal(10f, top.Progress);
        }
    }
}
