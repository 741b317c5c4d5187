// Stand-in for the sonar's shared library Lornevia.CommonAndInterfaces.ManagedInterfaces:
// the interfaces, enumerations, delegates, event arguments and data layouts that ProcessProxy uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Interop.ProcessingManagement;

namespace Lornevia.CommonAndInterfaces.ManagedInterfaces
{
    #region Process proxy

    /// <summary>
    /// Raised when another application becomes the active data source.
    /// </summary>
    public delegate void ActiveSourceApplicationChangedHandler(string remoteApplicationName);

    /// <summary>
    /// The process proxy as its helpers see it.
    /// </summary>
    public interface IProcessProxyManager
    {
        event ActiveSourceApplicationChangedHandler ActiveSourceApplicationChanged;
        IParameterServerDN ParameterServer { get; }
        IProcessedDataPublisher BottomProfileManager { get; }
    }

    /// <summary>
    /// Describes a component and its children.
    /// </summary>
    public interface IComponentInfo
    {
        string Name { get; set; }
        int Id { get; set; }
        string Description { get; set; }
        IEnumerable Children { get; }
        object GetChildByName(string child);
    }

    /// <summary>
    /// Registers and resolves services by type.
    /// </summary>
    public interface IServiceLocator2
    {
        void Register<T>(T service);
        T Resolve<T>();
    }

    /// <summary>
    /// The viewer's skin manager.
    /// </summary>
    [Guid("6A0C3E21-5B7D-4F02-9E41-2C1D7B8A9F05")]
    public interface ISkinManager
    {
    }

    #endregion

    #region Own ship

    /// <summary>
    /// A latitude and longitude pair.
    /// </summary>
    public class LatLongEventArgs : EventArgs
    {
        public LatLongEventArgs(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
    }

    /// <summary>
    /// The vessel's motion.
    /// </summary>
    public class MotionDataEventArgs : EventArgs
    {
        public MotionDataEventArgs(double roll, double pitch, double heave, double heading)
        {
            Roll = roll;
            Pitch = pitch;
            Heave = heave;
            Heading = heading;
        }

        public double Roll { get; private set; }
        public double Pitch { get; private set; }
        public double Heave { get; private set; }
        public double Heading { get; private set; }
    }

    /// <summary>
    /// The own ship's position and motion.
    /// </summary>
    public interface IOwnShip
    {
        double Depth { get; }
        double Roll { get; }
        double Pitch { get; }
        double Heave { get; }
        double Heading { get; }
        double TransduserOffsetX { get; }
        double TransduserOffsetY { get; }
        double TransduserOffsetZ { get; }
        double PingLatitude { get; }
        double PingLongitude { get; }
        event EventHandler<LatLongEventArgs> VesselLatLongUpdateEvent;
        event EventHandler<LatLongEventArgs> PingLatLongUpdateEvent;
        event EventHandler<MotionDataEventArgs> MotionDataUpdateEvent;
    }

    #endregion

    #region Position objects

    /// <summary>
    /// Kinds of position objects.
    /// </summary>
    public enum PositionObjectType
    {
        Marker,
        Object,
        Track,
    }

    /// <summary>
    /// A position object; a missing value is null.
    /// </summary>
    public interface IPositionObject
    {
        PositionObjectType? Type { get; }
        int? Id { get; }
        uint? UniqueIdentifier { get; }
        double? Latitude { get; }
        double? Longitude { get; }
        double? Depth { get; }
        double? Range { get; }
        double? Bearing { get; }
        double? Rate { get; }
        double? Course { get; }
        double? Speed { get; }
        string Comments { get; }
        bool? IsObjectHighlighted { get; }
        SaAlarmState? AlarmState { get; }
    }

    /// <summary>
    /// A position object to remove.
    /// </summary>
    public interface IRemovePositionObject
    {
        uint UniqueIdentifier { get; }
    }

    /// <summary>
    /// A position object as a view shows it.
    /// </summary>
    public interface IViewPositionObject
    {
        int Id { get; }
        uint UniqueIdentifier { get; }
        double Latitude { get; }
        double Longitude { get; }
        double AbsoluteDepth { get; }
        string Comments { get; }
    }

    public delegate void PositionObjectDataEventHandler(IPositionObject positionObject);
    public delegate void RemovePositionObjectDataEventHandler(IRemovePositionObject removePositionObject);
    public delegate void HighlightPositionObjectEventHandler(object sender, uint uniqueId);

    /// <summary>
    /// Position objects as the views use them.
    /// </summary>
    public interface IPositionObjectsAdapter
    {
        event PositionObjectDataEventHandler OnPositionObjectData;
        event RemovePositionObjectDataEventHandler OnRemovePositionObjectData;
        void FireOnPositionObjectData(IPositionObject positionObjectDataEventArgs);
        void FireOnRemovePositionObjectData(IRemovePositionObject removePositionObjectDataEventArgs);
        void PollPositionObjects();
        void RemovePositionObject(uint positionObjectUniqueId);
        void AddPositionObject(IPositionObject positionObject);
        void UpdatePositionObject(IPositionObject positionObject);
        void ExportToCSI2(string list);
        void ExportToFile(IEnumerable<IViewPositionObject> list);
    }

    #endregion

    #region TRU on/off

    /// <summary>
    /// State of a TRU.
    /// </summary>
    public enum TruState
    {
        Off,
        Starting,
        On,
        Stopping,
        Error,
    }

    /// <summary>
    /// Groups of state lamps.
    /// </summary>
    public enum LampGroup
    {
        WakeUpOnLan,
        PcOn,
        BeamformerServiceOn,
        PowerOn,
        BeamformerOn,
    }

    public interface ITruId
    {
        int MajorId { get; }
        int MinorId { get; }
        int? SubId { get; }
    }

    public interface IBeamformerInfo
    {
        string Name { get; }
        string IpAddress { get; }
    }

    public interface ILampGroupDefinition
    {
        LampGroup GroupName { get; }
        int NumberOfLamps { get; }
    }

    public delegate void OnOffStateDataEventHandler(TruState truState);
    public delegate void OnBeamformerInfoDataEventHandler(IBeamformerInfo beamformerInfo);
    public delegate void OnIdChangedEventHandler(ITruId truId);
    public delegate void OnDebugMessageEventHandler(string message);
    public delegate void OnErrorMessageEventHandler(string message);
    public delegate void OnStateLampsDefinition(List<ILampGroupDefinition> stateLampsDefinitions);

    /// <summary>
    /// Commands to a TRU.
    /// </summary>
    public interface IOnOffOperation
    {
        void Start();
        void Restart();
        void Stop();
        void Shutdown();
        void PollState();
    }

    /// <summary>
    /// A TRU as the views use it.
    /// </summary>
    public interface IOnOffAdapter : IOnOffOperation
    {
        event OnOffStateDataEventHandler OnOnOffStateObjectData;
        event OnBeamformerInfoDataEventHandler OnBeamformerInfoData;
        event OnIdChangedEventHandler OnIdChanged;
        event OnDebugMessageEventHandler OnDebugMessage;
        event OnErrorMessageEventHandler OnErrorMessage;
        event OnStateLampsDefinition OnLampGroupDefinition;
        void FireOnOnOffData(TruState onOffStateDataEventArgs);
        void FireOnBeamformerInfoData(IBeamformerInfo beamformerInfo);
        void FireOnIdChanged(ITruId truId);
        void FireOnDebugMessage(string message);
        void FireOnErrorMessage(string message);
        void FireOnStateLampsDefinition(List<ILampGroupDefinition> stateLampsDefinitions);
    }

    #endregion

    #region SA alarms

    /// <summary>
    /// State of an alarm.
    /// </summary>
    public enum SaAlarmState
    {
        Off,
        On,
        UnAvailable,
    }

    public delegate void OnTrackAlarmStateEventHandler(SaAlarmState saAlarmState);
    public delegate void OnBottomAlarmStateEventHandler(SaAlarmState saAlarmState);
    public delegate void OnObjectAlarmStateEventHandler(SaAlarmState saAlarmState);
    public delegate void OnTrackAlarmLimitEventHandler(double alarmLimit);
    public delegate void OnBottomAlarmFirstLimitEventHandler(double alarmLimit);
    public delegate void OnBottomAlarmSecondLimitEventHandler(double alarmLimit);
    public delegate void OnObjectAlarmLimitEventHandler(double alarmLimit);
    public delegate void OnTrackAlarmAudioOnEventHandler(bool audioOn);
    public delegate void OnObjectAlarmAudioOnEventHandler(bool audioOn);
    public delegate void OnBottomAlarmAudioOnEventHandler(bool audioOn);
    public delegate void OnBottomAlarmProfileActivationEventHandler(string profileActivations);
    public delegate void OnBottomProfilesCausingAlarmEventHandler(string profiles);
    public delegate void OnObjectAlarmPingsCausingAlarmsEventHandler(string alarmPings);

    /// <summary>
    /// Alarm states, limits and audio flags.
    /// </summary>
    public interface ISaAlarmOperation
    {
        SaAlarmState TrackAlarmState { get; set; }
        SaAlarmState ObjectAlarmState { get; set; }
        SaAlarmState BottomAlarmState { get; set; }
        double TrackAlarmLimit { get; set; }
        double ObjectAlarmLimit { get; set; }
        double BottomAlarmVerticalLimit { get; set; }
        double BottomAlarmHorizontalLimit { get; set; }
        string BottomProfileActivation { get; set; }
        string ObjectAlarmPingsCausingAlarms { get; }
        bool AudioAlarmForTracksIsOn { get; set; }
        bool AudioAlarmForObjectsIsOn { get; set; }
        bool AudioAlarmForBottomsIsOn { get; set; }
    }

    /// <summary>
    /// SA alarms as the views use them.
    /// </summary>
    public interface ISaAlarmAdapter : ISaAlarmOperation
    {
        event OnTrackAlarmStateEventHandler OnTrackAlarmState;
        event OnBottomAlarmStateEventHandler OnBottomAlarmState;
        event OnObjectAlarmStateEventHandler OnObjectAlarmState;
        event OnTrackAlarmLimitEventHandler OnTrackAlarmLimit;
        event OnBottomAlarmFirstLimitEventHandler OnBottomAlarmVerticalLimit;
        event OnBottomAlarmSecondLimitEventHandler OnBottomAlarmHorizontalLimit;
        event OnObjectAlarmLimitEventHandler OnObjectAlarmLimit;
        event OnTrackAlarmAudioOnEventHandler OnTrackAlarmAudioOn;
        event OnObjectAlarmAudioOnEventHandler OnObjectAlarmAudioOn;
        event OnBottomAlarmAudioOnEventHandler OnBottomAlarmAudioOn;
        event OnBottomAlarmProfileActivationEventHandler OnBottomAlarmProfileActivation;
        event OnBottomProfilesCausingAlarmEventHandler OnBottomProfilesCausingAlarm;
        event OnObjectAlarmPingsCausingAlarmsEventHandler OnObjectAlarmPingsCausingAlarms;
        void FireOnTrackAlarmChange(SaAlarmState saAlarmState);
        void FireOnBottomAlarmChange(SaAlarmState saAlarmState);
        void FireOnObjectAlarmChange(SaAlarmState saAlarmState);
        void FireOnTrackAlarmLimitChange(double alarmLimit);
        void FireOnBottomAlarmVerticalLimitChange(double alarmLimit);
        void FireOnBottomAlarmHorizontalLimitChange(double alarmLimit);
        void FireOnObjectAlarmLimitChange(double alarmLimit);
        void FireOnTrackAlarmAudioOnChange(bool audioOn);
        void FireOnObjectAlarmAudioOnChange(bool audioOn);
        void FireOnBottomAlarmAudioOnChange(bool audioOn);
        void FireOnBottomAlarmProfileActivationChange(string profileActivations);
        void FireOnBottomProfilesCausingAlarmChange(string profiles);
        void FireOnObjectAlarmPingsCausingAlarmsChange(string alarmPings);
    }

    #endregion

    #region Fans and bottom profiles

    /// <summary>
    /// A fan to show: its name and the channels of its beams.
    /// </summary>
    public interface IFanDisplayInfo : ICloneable
    {
        string Name { get; }
        List<string> Beams { get; }
    }

    /// <summary>
    /// The fans to show.
    /// </summary>
    public interface IFanDisplayInfoCollection : IEnumerable<IFanDisplayInfo>
    {
    }

    public interface IChannelListChangedEventArgs
    {
        IFanDisplayInfoCollection FanDisplayInfoCollection { get; }
    }

    /// <summary>
    /// Header and samples of one published TVG packet.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct StructTvgPowerAngle
    {
        public const int MaxSamples = 1024;

        public int PingNumber;
        public int StartIndex;
        public int TotalValues;
        public int AmplitudeValues;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxSamples)]
        public short[] SampleDataElement;
    }

    /// <summary>
    /// One published bottom profile: the depth at each horizontal range.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct StructBottomProfile
    {
        public const int MaxPoints = 128;

        public int PingNumber;
        public int NumberOfPoints;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxPoints)]
        public double[] Ranges;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxPoints)]
        public double[] Depths;
    }

    public class BottomProfileDataEventArgs : EventArgs
    {
        public BottomProfileDataEventArgs(StructBottomProfile bottomProfile)
        {
            BottomProfile = bottomProfile;
        }

        public StructBottomProfile BottomProfile { get; private set; }
    }

    #endregion
}
