using CommonUtil;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class GlobalTests
    {
        [Fact]
        public void GetAppConfigMatchesKeyInAnyCaseAndGivesEmptyForMissingKey()
        {
            Assert.Equal("http://127.0.0.1:8000", Global.GetAppConfig("serverurl"));
            Assert.Equal("", Global.GetAppConfig("NoSuchKey"));
        }
    }
}
