using System;
using System.Collections;
using System.IO;
using BelbeNix.Agent;
using BelbeNix.BullSignal;
using BelbeNix.BullSignal.Interval;
using BelbeNix.Data;
using Xunit;

namespace BelbeNix.Core.Tests
{
    [Collection("BelbeNixCore")]
    public class AgentTests : IClassFixture<BullStoreFixture>
    {
        public AgentTests()
        {
            // The agent logs each request in C:\temp, which it makes itself; under MONO_IOMAP the log
            // file's path reaches the disk as C:/temp, which the folder made with backslashes is not.
            Directory.CreateDirectory(Path.Combine("C:", "temp"));
        }

        [Fact]
        public void ARemoteRequestWithoutAConnectionFailsAsNotConnected()
        {
            RemotingIntervalRequest rq = new RemotingIntervalRequest();
            rq.RunAsync = false;
            rq.Symbol = "BHP";
            rq.Period = Period.Minute5;
            ArrayList fails = new ArrayList();
            rq.Fail += (s, e) => fails.Add(e);
            rq.Start();

            ExceptionFailEventArgs fail = Assert.IsType<ExceptionFailEventArgs>(Assert.Single(fails));
            Assert.IsType<NotConnectedException>(fail.Exception);
        }
    }
}
