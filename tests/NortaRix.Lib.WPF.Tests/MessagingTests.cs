/*
 * Xunit tests checking that a notification message action runs its callback once on Execute, and
 * that the generic form hands the Execute argument through to its callback.
 */
using NortaRix.Lib.WPF.Messaging;
using Xunit;

namespace NortaRix.Lib.WPF.Tests
{
    public class NotificationMessageActionTests
    {
        [Fact]
        public void ExecuteRunsTheCallback()
        {
            int calls = 0;
            new NotificationMessageAction("done", () => calls++).Execute();

            Assert.Equal(1, calls);
        }

        [Fact]
        public void ExecuteHandsItsArgumentToTheCallback()
        {
            string received = null;
            new NotificationMessageAction<string>(this, "ask", s => received = s).Execute("yes");

            Assert.Equal("yes", received);
        }
    }
}
