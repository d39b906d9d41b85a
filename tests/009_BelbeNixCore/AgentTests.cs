/*
 * Starts a synchronous remote interval request for a symbol while no connection exists. It checks
 * that the Fail event reports exactly one failure, an ExceptionFailEventArgs carrying a
 * NotConnectedException.
 */
using System;
using System.Collections;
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
        [Fact]
        public void ARemoteRequestWithoutAConnectionFailsAsNotConnected()
        {
            RemotingIntervalRequest rq = new RemotingIntervalRequest();
            // With RunAsync off, the asserts right after Start depend on Fail having been raised
            // before Start returns.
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
