using System.Collections.Generic;
using Xunit;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.CommsServerUtils.Tests
{
    public class PrioritisedQueueTests
    {
        private static Net2Message Msg(uint address, FunctionCodes code = FunctionCodes.STATUS_ENQUIRY)
        {
            return new Net2Message(address, 0, code);
        }

        [Fact]
        public void UrgentMessagesAreReadFirstThenTheRestInOrder()
        {
            var queue = new Net2Messages();
            queue.Add(Msg(1));
            queue.Add(Msg(2));
            queue.Read();
            queue.AddVeryUrgentMessage(Msg(9));

            var urgent = queue.Read();
            Assert.Equal(9u, urgent.Address);
            Assert.True(urgent.ResponseRequired);
            Assert.Equal(1u, queue.Read().Address);
            Assert.Equal(2u, queue.Read().Address);
            Assert.Null(queue.Read());
            Assert.Equal(PrioritisedQueue<Net2Message>.QueueStatus.Empty, queue.Status);
        }

        [Fact]
        public void ReadSkipsMessagesAlreadySent()
        {
            var queue = new Net2Messages();
            queue.Add(Msg(1));
            queue.Add(new Net2Message(2, 0, FunctionCodes.STATUS_ENQUIRY) { Sent = true });
            queue.Add(Msg(3));

            Assert.Equal(1u, queue.Read().Address);
            Assert.Equal(PrioritisedQueue<Net2Message>.QueueStatus.Processing, queue.Status);
            Assert.Equal(3u, queue.Read().Address);
        }

        [Fact]
        public void SkipAddressPassesOnlyTheRunForThatAddress()
        {
            var queue = new Net2Messages();
            queue.Add(Msg(5));
            queue.Add(Msg(5));
            queue.Add(Msg(6));
            queue.Add(Msg(5));

            queue.SkipAddress(5);

            Assert.Equal(6u, queue.Read().Address);
            Assert.Equal(5u, queue.Read().Address);
        }

        [Fact]
        public void UnsentMessagesIsFalseWhileProcessingOrWhenAllSent()
        {
            var queue = new Net2Messages();
            var a = Msg(1);
            queue.Add(a);
            queue.Add(Msg(2));
            Assert.True(queue.UnsentMessages());

            queue.Read();
            Assert.False(queue.UnsentMessages());

            queue.InitialiseListIndex();
            queue.Add(new Net2Message(1, 0, FunctionCodes.STATUS_ENQUIRY) { Sent = true });
            Assert.False(queue.UnsentMessages());
        }

        [Fact]
        public void RemoveSentMessagesKeepsUnsent()
        {
            var queue = new Net2Messages();
            queue.Add(new Net2Message(1, 0, FunctionCodes.STATUS_ENQUIRY) { Sent = true });
            queue.Add(Msg(2));
            queue.Add(new Net2Message(3, 0, FunctionCodes.STATUS_ENQUIRY) { Sent = true });

            queue.RemoveSentMessages();

            Assert.Equal(2u, Assert.Single(queue).Address);
        }

        [Fact]
        public void RemoveMessagesOfTypeRemovesEveryListedCode()
        {
            var queue = new Net2Messages();
            queue.Add(Msg(1, FunctionCodes.SET_TIME));
            queue.Add(Msg(2, FunctionCodes.OPEN_DOOR));
            queue.Add(Msg(3, FunctionCodes.SET_TIME));
            queue.Add(Msg(4, FunctionCodes.BLEEP));

            queue.RemoveMessagesOfType(new List<FunctionCodes> { FunctionCodes.SET_TIME, FunctionCodes.BLEEP });

            Assert.Equal(2u, Assert.Single(queue).Address);
        }

        [Fact]
        public void CancelOnlyChangesTheStatus()
        {
            var queue = new Net2Messages();
            queue.Add(Msg(1));

            queue.Cancel();

            Assert.Equal(PrioritisedQueue<Net2Message>.QueueStatus.Cancelled, queue.Status);
            Assert.Equal(1u, queue.Read().Address);
        }
    }
}
