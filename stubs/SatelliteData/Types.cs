// Stand-in for the handheld's GPS API: the position, satellite and state types that GPSdemo reads.
// Their values come from the NMEA sentences that Gps parses (Gps.cs).
using System;
using System.Collections.Generic;

namespace SatelliteData
{
    public enum GpsServiceState
    {
        Off,
        On
    }

    public class GpsDeviceState
    {
        private GpsServiceState m_state;

        public GpsDeviceState(GpsServiceState state)
        {
            m_state = state;
        }

        public GpsServiceState DeviceState
        {
            get { return m_state; }
        }
    }

    public class Satellite
    {
        public int Id;
        public int Azimuth;
        public int Elevation;
        public int SignalStrength;
    }

    public class DegreesMinutesSeconds
    {
        public int Degrees;
        public int Minutes;
        public double Seconds;
        public bool IsPositive;

        public DegreesMinutesSeconds(double decimalDegrees)
        {
            IsPositive = decimalDegrees >= 0;
            // Whole seconds of arc first, so 48.116666... gives 7 min 0 s and not 6 min 59.99999 s.
            double seconds = Math.Round(Math.Abs(decimalDegrees) * 3600, 6);
            Degrees = (int)(seconds / 3600);
            seconds -= Degrees * 3600.0;
            Minutes = (int)(seconds / 60);
            Seconds = seconds - Minutes * 60.0;
        }
    }

    public class GpsPosition
    {
        public bool TimeValid;
        public DateTime Time;
        public bool LatitudeValid;
        public double Latitude;
        public bool LongitudeValid;
        public double Longitude;
        public bool SeaLevelAltitudeValid;
        public float SeaLevelAltitude;
        public bool SpeedValid;
        public float Speed;
        public float Heading;
        public bool SatelliteCountValid;
        public int SatelliteCount;
        public bool SatellitesInViewCountValid;
        public int SatellitesInViewCount;

        internal Satellite[] m_inView = new Satellite[0];
        internal Satellite[] m_inSolution = new Satellite[0];

        public DegreesMinutesSeconds LatitudeInDegreesMinutesSeconds
        {
            get { return new DegreesMinutesSeconds(Latitude); }
        }

        public DegreesMinutesSeconds LongitudeInDegreesMinutesSeconds
        {
            get { return new DegreesMinutesSeconds(Longitude); }
        }

        public Satellite[] GetSatellitesInView()
        {
            return m_inView;
        }

        public Satellite[] GetSatellitesInSolution()
        {
            return m_inSolution;
        }
    }

    public class LocationChangedEventArgs : EventArgs
    {
        private GpsPosition m_position;

        public LocationChangedEventArgs(GpsPosition position)
        {
            m_position = position;
        }

        public GpsPosition Position
        {
            get { return m_position; }
        }
    }

    public class DeviceStateChangedEventArgs : EventArgs
    {
        private GpsDeviceState m_state;

        public DeviceStateChangedEventArgs(GpsDeviceState state)
        {
            m_state = state;
        }

        public GpsDeviceState DeviceState
        {
            get { return m_state; }
        }
    }

    public delegate void LocationChangedEventHandler(object sender, LocationChangedEventArgs args);
    public delegate void DeviceStateChangedEventHandler(object sender, DeviceStateChangedEventArgs args);
}
