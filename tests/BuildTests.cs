using Xunit;

namespace Tests
{
    public class BuildTests
    {
        [Fact]
        public void WallUnitHasNoHeightUntilSet()
        {
            Assert.Equal(0, new ZensaLia.Unit().Height);
        }
    }
}
