using SyreTia.Utility;
using Xunit;

namespace Tests
{
    public class VersionHelperTests
    {
        [Fact]
        public void FourPartVersionsCompareByEachPart()
        {
            Assert.True(VersionHelper.VersionCompare("1.2.10.0", "1.2.9.9") > 0);
        }
    }
}
