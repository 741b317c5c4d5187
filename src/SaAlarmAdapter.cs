/*
 * Relays alarm state, limits, audio flags and profile or ping strings between a view layer and an
 * ISaAlarmSubscriber. The Fire methods take a value and hand it to any handlers attached to the
 * matching event. The properties forward each read and write to the subscriber supplied at
 * construction, which is the only state held. When that subscriber is null, getters return fixed
 * defaults and setters do nothing, while the events keep working.
 */
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using BottomAlarmVerticalLimitEventHandler = Lornevia.CommonAndInterfaces.ManagedInterfaces.OnBottomAlarmFirstLimitEventHandler;

namespace Lornevia.ViewManagement.ProcessProxy
{
	public class SaAlarmAdapter : ISaAlarmAdapter, ISaAlarmOperation
	{
		/// <summary>
		/// May be null, since the constructor does not check it; every property tests it before
		/// use, so no property throws on a missing subscriber.
		/// </summary>
		private readonly ISaAlarmSubscriber _saAlarmSubscriber;

		#region EventHandlers
		public event OnTrackAlarmStateEventHandler OnTrackAlarmState;
		public event OnBottomAlarmStateEventHandler OnBottomAlarmState;
		public event OnObjectAlarmStateEventHandler OnObjectAlarmState;
		public event OnTrackAlarmLimitEventHandler OnTrackAlarmLimit;
		public event BottomAlarmVerticalLimitEventHandler OnBottomAlarmVerticalLimit;
		public event OnBottomAlarmSecondLimitEventHandler OnBottomAlarmHorizontalLimit;
		public event OnObjectAlarmLimitEventHandler OnObjectAlarmLimit;
		public event OnTrackAlarmAudioOnEventHandler OnTrackAlarmAudioOn;
		public event OnObjectAlarmAudioOnEventHandler OnObjectAlarmAudioOn;
		public event OnBottomAlarmAudioOnEventHandler OnBottomAlarmAudioOn;
	    public event OnBottomAlarmProfileActivationEventHandler OnBottomAlarmProfileActivation;
	    public event OnBottomProfilesCausingAlarmEventHandler OnBottomProfilesCausingAlarm;
	    public event OnObjectAlarmPingsCausingAlarmsEventHandler OnObjectAlarmPingsCausingAlarms;
		#endregion

		/// <summary>
		/// Any subscriber, including null, is stored as is; it cannot be replaced later because the
		/// field is readonly.
		/// </summary>
		public SaAlarmAdapter(ISaAlarmSubscriber saAlarmSubscriber)
		{
			_saAlarmSubscriber = saAlarmSubscriber;
		}

		/// <summary>
		/// Each Fire method raises its event only when a handler is attached, so with no listeners
		/// the call does nothing. Handlers run synchronously on the caller's thread, in the order
		/// they were added.
		/// </summary>
		public void FireOnTrackAlarmChange(SaAlarmState saAlarmState)
		{
			if (OnTrackAlarmState != null)
			{
				OnTrackAlarmState(saAlarmState);
			}
		}

		public void FireOnBottomAlarmChange(SaAlarmState saAlarmState)
		{
			if (OnBottomAlarmState != null)
			{
				OnBottomAlarmState(saAlarmState);
			}
		}

		public void FireOnObjectAlarmChange(SaAlarmState saAlarmState)
		{
			if (OnObjectAlarmState != null)
			{
				OnObjectAlarmState(saAlarmState);
			}
		}

		public void FireOnTrackAlarmLimitChange(double alarmLimit)
		{
			if (OnTrackAlarmLimit != null)
			{
				OnTrackAlarmLimit(alarmLimit);
			}
		}

		/// <summary>
		/// Raises the event typed by the first-limit delegate, as set by the alias at the top.
		/// </summary>
		public void FireOnBottomAlarmVerticalLimitChange(double alarmLimit)
		{
			if (OnBottomAlarmVerticalLimit != null)
			{
				OnBottomAlarmVerticalLimit(alarmLimit);
			}
		}

		/// <summary>
		/// Raises the event typed by the second-limit delegate, under the horizontal name.
		/// </summary>
		public void FireOnBottomAlarmHorizontalLimitChange(double alarmLimit)
		{
			if (OnBottomAlarmHorizontalLimit != null)
			{
				OnBottomAlarmHorizontalLimit(alarmLimit);
			}
		}

		public void FireOnObjectAlarmLimitChange(double alarmLimit)
		{
			if (OnObjectAlarmLimit != null)
			{
				OnObjectAlarmLimit(alarmLimit);
			}
		}

		public void FireOnTrackAlarmAudioOnChange(bool audioOn)
		{
			if (OnTrackAlarmAudioOn != null)
			{
				OnTrackAlarmAudioOn(audioOn);
			}
		}

		public void FireOnObjectAlarmAudioOnChange(bool audioOn)
		{
			if (OnObjectAlarmAudioOn != null)
			{
				OnObjectAlarmAudioOn(audioOn);
			}
		}

		public void FireOnBottomAlarmAudioOnChange(bool audioOn)
		{
			if (OnBottomAlarmAudioOn != null)
			{
				OnBottomAlarmAudioOn(audioOn);
			}
		}

        /// <summary>
        /// The string is passed to handlers unchanged; no parsing or null check happens here.
        /// </summary>
        public void FireOnBottomAlarmProfileActivationChange(string profileActivations)
        {
            if (OnBottomAlarmProfileActivation != null)
            {
                OnBottomAlarmProfileActivation(profileActivations);
            }
        }

        public void FireOnBottomProfilesCausingAlarmChange(string profiles)
        {
            if (OnBottomProfilesCausingAlarm != null)
            {
                OnBottomProfilesCausingAlarm(profiles);
            }
        }
	    /// <summary>
	    /// Uses the same check-then-invoke pattern as the other Fire methods; a null string is
	    /// forwarded as given.
	    /// </summary>
	    public void FireOnObjectAlarmPingsCausingAlarmsChange(string alarmPings)
	    {
            if (OnObjectAlarmPingsCausingAlarms != null)
            {
                OnObjectAlarmPingsCausingAlarms(alarmPings);
            }
	    }

        #region ISaAlarmOperation Members

        /// <summary>
        /// With no subscriber the getter reports SaAlarmState.UnAvailable, and the setter silently
        /// discards the value.
        /// </summary>
        public SaAlarmState TrackAlarmState
	{
		get { return _saAlarmSubscriber == null ? SaAlarmState.UnAvailable : _saAlarmSubscriber.TrackAlarmState; }
		set { if (_saAlarmSubscriber != null) { _saAlarmSubscriber.TrackAlarmState = value; } }
	}

	public SaAlarmState ObjectAlarmState
	{
		get { return _saAlarmSubscriber == null ? SaAlarmState.UnAvailable : _saAlarmSubscriber.ObjectAlarmState; }
		set { if (_saAlarmSubscriber != null) { _saAlarmSubscriber.ObjectAlarmState = value; } }
	}

	public SaAlarmState BottomAlarmState
	{
		get { return _saAlarmSubscriber == null ? SaAlarmState.UnAvailable : _saAlarmSubscriber.BottomAlarmState; }
		set { if (_saAlarmSubscriber != null) { _saAlarmSubscriber.BottomAlarmState = value; } }
	}

	/// <summary>
	/// Limit getters fall back to 0 without a subscriber, so a reading of 0 can mean either a real
	/// limit of 0 or no subscriber.
	/// </summary>
	public double TrackAlarmLimit
	{
		get { return _saAlarmSubscriber == null ? 0 : _saAlarmSubscriber.TrackAlarmLimit; }
		set { if (_saAlarmSubscriber != null) { _saAlarmSubscriber.TrackAlarmLimit = value; } }
	}

	public double ObjectAlarmLimit
	{
		get { return _saAlarmSubscriber == null ? 0 : _saAlarmSubscriber.ObjectAlarmLimit; }
		set { if (_saAlarmSubscriber != null) { _saAlarmSubscriber.ObjectAlarmLimit = value; } }
	}

	public double BottomAlarmVerticalLimit
	{
		get { return _saAlarmSubscriber == null ? 0 : _saAlarmSubscriber.BottomAlarmVerticalLimit; }
		set { if (_saAlarmSubscriber != null) { _saAlarmSubscriber.BottomAlarmVerticalLimit = value; } }
	}

	public double BottomAlarmHorizontalLimit
	{
		get { return _saAlarmSubscriber == null ? 0 : _saAlarmSubscriber.BottomAlarmHorizontalLimit; }
		set { if (_saAlarmSubscriber != null) { _saAlarmSubscriber.BottomAlarmHorizontalLimit = value; } }
	}

	/// <summary>
	/// Falls back to string.Empty without a subscriber; a null from the subscriber itself is
	/// returned as null.
	/// </summary>
	public string BottomProfileActivation
	{
		get { return _saAlarmSubscriber == null ? string.Empty : _saAlarmSubscriber.BottomProfileActivation; }
		set { if (_saAlarmSubscriber != null) { _saAlarmSubscriber.BottomProfileActivation = value; } }
	}

	/// <summary>
	/// Read-only here: this adapter exposes no way to set this value.
	/// </summary>
	public string ObjectAlarmPingsCausingAlarms
	{
        get { return _saAlarmSubscriber == null ? string.Empty : _saAlarmSubscriber.ObjectAlarmPingsCausingAlarms; }
	}

	/// <summary>
	/// Because of the short-circuit ||, a null subscriber makes the getter return true without
	/// touching it. Audio is therefore reported as on by default, while state and limits report
	/// unavailable or 0.
	/// </summary>
	public bool AudioAlarmForTracksIsOn
	{
		get { return _saAlarmSubscriber == null || _saAlarmSubscriber.AudioAlarmForTracksIsOn; }
		set { if (_saAlarmSubscriber != null) { _saAlarmSubscriber.AudioAlarmForTracksIsOn = value; } }
	}

	public bool AudioAlarmForObjectsIsOn
	{
		get { return _saAlarmSubscriber == null || _saAlarmSubscriber.AudioAlarmForObjectsIsOn; }
		set { if (_saAlarmSubscriber != null) { _saAlarmSubscriber.AudioAlarmForObjectsIsOn = value; } }
	}

	public bool AudioAlarmForBottomsIsOn
	{
		get { return _saAlarmSubscriber == null || _saAlarmSubscriber.AudioAlarmForBottomsIsOn; }
		set { if (_saAlarmSubscriber != null) { _saAlarmSubscriber.AudioAlarmForBottomsIsOn = value; } }
	}
	#endregion
} }
