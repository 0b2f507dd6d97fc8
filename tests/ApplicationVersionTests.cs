/*
 * Checks the version helper. PrecedesVersion compares dot-separated tokens as numbers, so 1.9.0
 * precedes 1.10.0 and equal versions do not precede each other. GetApplicationVersion pads with
 * zeros or cuts to the requested depth, and depth 0 still gives one token.
 */
using Xunit;
using AppVersion = Core.Utils.ApplicationVersion;

namespace Plinko.Tests
{
    public class ApplicationVersionTests
    {
        [Theory]
        [InlineData("1.10.0", "1.9.0", false)]
        [InlineData("1.9.0", "1.10.0", true)]
        [InlineData("1.3.0", "1.3.0", false)]
        public void PrecedesVersionComparesTokensAsNumbers(string version, string other, bool precedes)
        {
            Assert.Equal(precedes, AppVersion.PrecedesVersion(version, other));
        }

        [Fact]
        public void GetApplicationVersionPadsOrCutsToDepth()
        {
            Assert.Equal("1.3.1.1377.0.0", AppVersion.GetApplicationVersion(6));
            Assert.Equal("1.3", AppVersion.GetApplicationVersion(2));
            Assert.Equal("1", AppVersion.GetApplicationVersion(0));
        }
    }
}
