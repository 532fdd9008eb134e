/*
 * Checks StringToUniqueInt64 against a fixed value for a known name, and that different names give
 * different values.
 */
using Xunit;

namespace PST_RestorerLogic.Tests
{
    public class Global_UtilsTests
    {
        [Fact]
        public void StringToUniqueInt64_FoldsTheSha256OfAString()
        {
            Global_Utils utils = new Global_Utils();
            // Bytes 0-7, 8-15 and 24-31 of the SHA-256 of the UTF-16 string, XOR-ed.
            Assert.Equal(-2050553913803975644L, utils.StringToUniqueInt64("Inbox"));
            // A fresh instance must give the same result, so the result cannot depend on
            // per-instance state.
            Assert.Equal(utils.StringToUniqueInt64("Inbox"), new Global_Utils().StringToUniqueInt64("Inbox"));
            Assert.NotEqual(utils.StringToUniqueInt64("Inbox"), utils.StringToUniqueInt64("Outbox"));
            Assert.Equal(0L, utils.StringToUniqueInt64(null));
            Assert.Equal(0L, utils.StringToUniqueInt64(""));
        }
    }
}
