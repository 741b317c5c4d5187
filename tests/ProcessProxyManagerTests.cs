/*
 * Checks the manager's lifecycle and mode handling: the log of its start-up steps, the published
 * maximum signal value, the started and stopped events, the mode flags set from the OperationMode
 * parameter, and the two ping-execution events.
 */
using System.Collections.Generic;
using Xunit;

namespace Lornevia.ViewManagement.ProcessProxy.Tests
{
    public class ProcessProxyManagerTests
    {
        [Fact]
        public void HostLifecycleRaisesItsEventsAndPublishesTheMaximumSignalValue()
        {
            var manager = Host.Manager;
            // Start-up writes these three log entries first, and in this order.
            Assert.Equal(new[] { "ServicesAcquired", "ConfigurationLoaded", "ProcessStarted" }, Host.Log.GetRange(0, 3));
            Assert.Equal(40.0, Host.ParameterServer.GetValue("local", "View Proxy Manager/MaximumSignalValue"));

            var stopped = false;
            manager.ProcessStopped += (sender, e) => stopped = true;
            manager.Stop();
            Assert.True(stopped);
            // Starts the shared manager again, so it is running after the check.
            manager.Start();
        }

        [Theory]
        [InlineData("Normal", OperationMode.Normal, true)]
        [InlineData("Replay", OperationMode.Replay, true)]
        [InlineData("Inactive", OperationMode.Inactive, false)]
        [InlineData("Standby", null, true)]
        public void OperationParameterSetsTheModeAndRaisesItsEvents(string value, OperationMode? expected, bool started)
        {
            var manager = Host.Manager;
            var events = new List<object>();
            manager.OperationEvent += (sender, e) => events.Add(e.OperationMode);
            manager.ProcessStarted += (sender, e) => events.Add("Started");
            manager.ProcessStopped += (sender, e) => events.Add("Stopped");

            Host.Set("SystemManager/OperationMode", value);

            var mode = expected ?? OperationMode.Inactive;
            Assert.Equal(mode == OperationMode.Normal, manager.IsInNormalMode);
            Assert.Equal(mode == OperationMode.Replay, manager.IsInReplayMode);
            Assert.Equal(mode == OperationMode.Inactive, manager.IsInInactiveMode);
            // Inactive stops the process and every other value starts it. The start or stop event
            // comes before the OperationEvent, so "Replay" gives Started, then Replay.
            var raised = new List<object> { started ? "Started" : "Stopped" };
            if (expected.HasValue)
            {
                raised.Add(expected.Value);
            }
            Assert.Equal(raised, events);
        }

        [Fact]
        public void PingExecutedParameterRaisesExecutingThenExecuted()
        {
            var events = new List<string>();
            Host.Manager.PingExecuting += (sender, e) => events.Add("Executing");
            Host.Manager.PingExecuted += (sender, e) => events.Add("Executed");

            Host.Set("PingManager/PingExecuted", 1);

            // A single write to PingExecuted raises both events, with Executing first.
            Assert.Equal(new[] { "Executing", "Executed" }, events);
        }
    }
}
