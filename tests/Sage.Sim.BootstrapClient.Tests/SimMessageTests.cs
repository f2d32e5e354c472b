/*
 * SimMessage behaves as a first-in, first-out queue. Each set raises MessageChanged once, each get
 * removes the oldest message, an empty queue returns null, and Flush throws away whatever is still
 * waiting.
 */
using Sage.Sim.BootstrapClient.Shared;
using Xunit;

namespace Sage.Sim.BootstrapClient.Tests
{
    public class SimMessageTests
    {
        [Fact]
        public void MessagesComeOutInOrderWithChangeEventAndFlushEmpties()
        {
            var message = new SimMessage();
            int changes = 0;
            message.MessageChanged += (s, e) => changes++;

            message.Message = "first";
            message.Message = "second";

            Assert.Equal(2, changes);
            Assert.Equal("first", message.Message);
            Assert.Equal("second", message.Message);
            Assert.Null(message.Message);

            message.Message = "third";
            message.Flush();
            Assert.Null(message.Message);
        }
    }
}
