/*
 * Drives the alarm adapter. Each state, limit, audio flag and profile setting, whether written
 * through the adapter or through its parameter, is read back and raises only its own event. The
 * constructor subscribes a handler to every event, and each handler writes a tagged line into one
 * list, so a single ordered comparison shows which event fired for which setting. Writes sent as
 * default-value changes update the stored value but raise nothing.
 */
using System.Collections.Generic;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;
using Xunit;

namespace Lornevia.ViewManagement.ProcessProxy.Tests
{
    public class SaAlarmTests
    {
        private readonly ISaAlarmAdapter _adapter = Host.Manager.SaAlarmAdapter();
        /// <summary>
        /// One entry per raised event, tagged by event name and kept in the order raised.
        /// </summary>
        private readonly List<string> _events = new List<string>();

        public SaAlarmTests()
        {
            _adapter.OnTrackAlarmState += s => _events.Add("TrackState " + s);
            _adapter.OnObjectAlarmState += s => _events.Add("ObjectState " + s);
            _adapter.OnBottomAlarmState += s => _events.Add("BottomState " + s);
            _adapter.OnTrackAlarmLimit += l => _events.Add("TrackLimit " + l);
            _adapter.OnObjectAlarmLimit += l => _events.Add("ObjectLimit " + l);
            _adapter.OnBottomAlarmVerticalLimit += l => _events.Add("Vertical " + l);
            _adapter.OnBottomAlarmHorizontalLimit += l => _events.Add("Horizontal " + l);
            _adapter.OnTrackAlarmAudioOn += a => _events.Add("TrackAudio " + a);
            _adapter.OnObjectAlarmAudioOn += a => _events.Add("ObjectAudio " + a);
            _adapter.OnBottomAlarmAudioOn += a => _events.Add("BottomAudio " + a);
            _adapter.OnBottomAlarmProfileActivation += p => _events.Add("Activation " + p);
            _adapter.OnBottomProfilesCausingAlarm += p => _events.Add("ProfilesCausing " + p);
            _adapter.OnObjectAlarmPingsCausingAlarms += p => _events.Add("PingsCausing " + p);
        }

        [Fact]
        public void EverySettingRoundTripsAndRaisesItsOwnEvent()
        {
            _adapter.TrackAlarmState = SaAlarmState.On;
            _adapter.ObjectAlarmState = SaAlarmState.Off;
            _adapter.BottomAlarmState = SaAlarmState.UnAvailable;
            _adapter.TrackAlarmLimit = 1.5;
            _adapter.ObjectAlarmLimit = 2.5;
            _adapter.BottomAlarmVerticalLimit = 3.5;
            _adapter.BottomAlarmHorizontalLimit = 4.5;
            _adapter.AudioAlarmForTracksIsOn = true;
            _adapter.AudioAlarmForObjectsIsOn = false;
            _adapter.AudioAlarmForBottomsIsOn = true;
            _adapter.BottomProfileActivation = "Port:1";
            // These two values are set only through their parameters here, not through adapter
            // setters.
            Host.Set("BottomAlarmClient/BottomProfilesCausingAlarm", "Port");
            Host.Set("PositionObjectsManager/PingsCausingAlarms", "12,13");

            // Booleans appear as True and False because string concatenation uses their ToString
            // form.
            Assert.Equal(new[]
            {
                "TrackState On", "ObjectState Off", "BottomState UnAvailable", "TrackLimit 1.5", "ObjectLimit 2.5",
                "Vertical 3.5", "Horizontal 4.5", "TrackAudio True", "ObjectAudio False", "BottomAudio True",
                "Activation Port:1", "ProfilesCausing Port", "PingsCausing 12,13",
            }, _events);
            // BottomProfilesCausingAlarm is checked only through its event. The last value read,
            // ObjectAlarmPingsCausingAlarms, holds the "12,13" written to PingsCausingAlarms.
            Assert.Equal(new object[] { SaAlarmState.On, SaAlarmState.Off, SaAlarmState.UnAvailable, 1.5, 2.5, 3.5, 4.5, true, false, true, "Port:1", "12,13" },
                new object[]
                {
                    _adapter.TrackAlarmState, _adapter.ObjectAlarmState, _adapter.BottomAlarmState, _adapter.TrackAlarmLimit,
                    _adapter.ObjectAlarmLimit, _adapter.BottomAlarmVerticalLimit, _adapter.BottomAlarmHorizontalLimit,
                    _adapter.AudioAlarmForTracksIsOn, _adapter.AudioAlarmForObjectsIsOn, _adapter.AudioAlarmForBottomsIsOn,
                    _adapter.BottomProfileActivation, _adapter.ObjectAlarmPingsCausingAlarms,
                });
        }

        [Fact]
        public void DefaultValueChangesRaiseNoEvent()
        {
            // Written with ChangeType.DefaultValueChanged, the new limit is still stored, as the
            // later read of 9.0 shows, but neither this write nor the state write after it raises
            // an event.
            Host.ParameterServer.SetValue("local", "BottomAlarmManager/VerticalAlarmLimit", 9.0, ParameterProxy.ChangeType.DefaultValueChanged);
            Host.ParameterServer.SetValue("local", "BottomAlarmClient/BottomAlarmState", 1, ParameterProxy.ChangeType.DefaultValueChanged);

            Assert.Empty(_events);
            Assert.Equal(9.0, _adapter.BottomAlarmVerticalLimit);
        }
    }
}
