/*
 * Takes the server fixture's agent, restarts it and waits for a login. It then disconnects it
 * while listening to ServerDown and checks that the agent reports itself logged out and
 * server-down, with a forced "Offline" event.
 */
using System;
using System.Threading;
using BelbeNix.Agent;
using BelbeNix.Server.AgentProtocol;
using BelbeNix.Stubs.DataServer.Tests;
using Xunit;

namespace BelbeNix.Core.Tests
{
    [Collection("BelbeNixCore")]
    public class DataAgentDisconnectTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _server;

        public DataAgentDisconnectTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void ALoggedInAgentThatDisconnectsIsOfflineAndLoggedOut()
        {
            DataAgent agent = _server.Agent("ann", "secret");
            // Disconnecting first puts the agent in a known state before Start, whatever an
            // earlier test left.
            agent.Disconnect();
            agent.Start();
            // Polls up to 200 × 50 ms, about 10 s, for the login to complete.
            for (int i = 0; i < 200 && !agent.LoggedIn; i++)
                Thread.Sleep(50);
            Assert.True(agent.LoggedIn);

            ServerDownEventArgs down = null;
            ServerDownEventHandler handler = (s, e) => down = e;
            agent.ServerDown += handler;
            agent.Disconnect();
            // The handler is removed before the asserts, so later uses of the same agent no longer
            // write into this test's variable.
            agent.ServerDown -= handler;
            Assert.False(agent.LoggedIn);
            Assert.True(agent.IsServerDown);
            Assert.True(down.ForcedDisconnect);
            Assert.Equal("Offline", down.Message);
        }
    }
}
