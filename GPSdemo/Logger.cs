using System;
using System.Globalization;
using System.IO;
using System.Threading;
using SatelliteData;

namespace GPSdemo
{
	public class MessageEventArgs : EventArgs
	{
		private string m_message;

		public MessageEventArgs(string message)
		{
			m_message = message;
		}

		public string Message
		{
			get { return m_message; }
		}
	}

	public delegate void ErrorEventHandler(object sender, MessageEventArgs e);
	public delegate void LoggerStoppedHandler(object sender, MessageEventArgs e);

	/// <summary>
	/// Writes the positions of a Gps as a track in the plain text format that
	/// www.gpsvisualizer.com reads: a header row, then one T row every Interval ms while Enable,
	/// with the track's name, description and colour on its first row.
	/// </summary>
	public class Logger
	{
		#region Variables
		private GpsPosition m_position;
		private string m_filename = @"\My Documents\GPSdemo.log";
		private string m_trackName = "GPSdemo";
		private string m_trackColor = "Red";
		private string m_trackDescription = "";
		private int m_interval = 5000;
		private bool m_enable;
		private bool m_firstRow;
		private StreamWriter m_writer;
		private Timer m_timer;
		private object m_lock = new object();
		#endregion

		public event ErrorEventHandler ErrorMessageEvent;
		public event LoggerStoppedHandler LoggerStoppedEvent;

		public Logger(Gps gps)
		{
			gps.LocationChanged += new LocationChangedEventHandler(gps_LocationChanged);
		}

		#region Properties
		public bool Enable
		{
			get { return m_enable; }
		}

		public string Filename
		{
			get { return m_filename; }
			set { m_filename = value; }
		}

		public string TrackName
		{
			get { return m_trackName; }
			set { m_trackName = value; }
		}

		public string TrackColor
		{
			get { return m_trackColor; }
			set { m_trackColor = value; }
		}

		public string TrackDescription
		{
			get { return m_trackDescription; }
			set { m_trackDescription = value; }
		}

		/// <summary>Milliseconds between two rows.</summary>
		public int Interval
		{
			get { return m_interval; }
			set { m_interval = value; }
		}
		#endregion

		/// <summary>
		/// Creates (or overwrites) Filename and logs until Stop. A file that cannot be created
		/// raises ErrorMessageEvent and the exception goes on to the caller.
		/// </summary>
		public void Start()
		{
			lock(m_lock)
			{
				try
				{
					m_writer = new StreamWriter(m_filename, false);
					m_writer.WriteLine("type,time,latitude,longitude,alt,name,desc,color");
					m_firstRow = true;
					m_enable = true;
					m_timer = new Timer(new TimerCallback(WriteTrackPoint), null, 0, m_interval);
				}
				catch(Exception ex)
				{
					Shutdown();
					if(ErrorMessageEvent != null)
						ErrorMessageEvent(this, new MessageEventArgs("Unable to start the logger: " + ex.Message));
					throw;
				}
			}
		}

		/// <summary>Closes the file; Enable is false when this returns.</summary>
		public void Stop()
		{
			lock(m_lock)
			{
				Shutdown();
			}
		}

		private void gps_LocationChanged(object sender, LocationChangedEventArgs args)
		{
			if(args.Position.LatitudeValid && args.Position.LongitudeValid)
				m_position = args.Position;
		}

		private void WriteTrackPoint(object state)
		{
			string message = null;
			lock(m_lock)
			{
				GpsPosition position = m_position;
				if(!m_enable || position == null)
					return;
				try
				{
					m_writer.WriteLine(TrackRow(position));
					m_writer.Flush();
					m_firstRow = false;
				}
				catch(Exception ex)
				{
					message = "Logger stopped, unable to write " + m_filename + ": " + ex.Message;
					Shutdown();
				}
			}
			// Raised outside the lock: the handler may call Stop from another thread.
			if(message != null && LoggerStoppedEvent != null)
				LoggerStoppedEvent(this, new MessageEventArgs(message));
		}

		private string TrackRow(GpsPosition position)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			string row = "T,";
			if(position.TimeValid)
				row += position.Time.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", inv);
			row += "," + position.Latitude.ToString("0.000000", inv) + "," + position.Longitude.ToString("0.000000", inv) + ",";
			if(position.SeaLevelAltitudeValid)
				row += position.SeaLevelAltitude.ToString("0.0", inv);
			if(m_firstRow)
				row += "," + Field(m_trackName) + "," + Field(m_trackDescription) + "," + Field(m_trackColor);
			else
				row += ",,,";
			return row;
		}

		// A field with a comma or quote is quoted; line breaks become spaces, one row a line.
		private static string Field(string text)
		{
			if(text == null)
				return "";
			text = text.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
			if(text.IndexOf(',') >= 0 || text.IndexOf('"') >= 0)
				text = "\"" + text.Replace("\"", "\"\"") + "\"";
			return text;
		}

		private void Shutdown()
		{
			m_enable = false;
			if(m_timer != null)
			{
				m_timer.Dispose();
				m_timer = null;
			}
			if(m_writer != null)
			{
				try
				{
					m_writer.Close();
				}
				catch {}
				m_writer = null;
			}
		}
	}
}
