// Stand-in for the handheld's hardware classes of the scanner/imager SDK: the LEDs, the aimer,
// the imager engine and the beeper. The host has none of these devices: the LEDs and the aimer
// keep the state they are given, and the beeper has no speaker to play on.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace MiveRix.Embedded.Hardware
{
    public class Device
    {
        // The demos were written against different SDK versions and spell the members differently.
        public enum LedColor { Green, Red, Yellow, green, red, GREEN, RED }
        public enum LedState { Off, On, Flash, off, on, OFF, ON }

        private readonly Dictionary<string, LedState> m_Leds = new Dictionary<string, LedState>();
        private readonly Imager m_Imager = new Imager();

        private bool m_Aimer;

        public Imager Imager
        {
            get { return m_Imager; }
        }

        public void SetLED(LedColor color, LedState state)
        {
            m_Leds[color.ToString().ToLowerInvariant()] = state;
        }

        public void AimerOn(bool on)
        {
            m_Aimer = on;
        }
    }

    public class Imager
    {
        public enum EngineTypes { Imager, Laser }

        public EngineTypes EngineType
        {
            get { return EngineTypes.Imager; }
        }

        public string EngineId
        {
            get { return "IMAGERIT5000"; }
        }

        /// <summary>The size of what the imager sees: the picture named by IMAGER_INPUT, else VGA.</summary>
        public int Rows
        {
            get { return SceneSize().Height; }
        }

        public int Columns
        {
            get { return SceneSize().Width; }
        }

        public int BitsPerPixel
        {
            get { return 8; }
        }

        private static Size SceneSize()
        {
            string path = Environment.GetEnvironmentVariable("IMAGER_INPUT");
            if (!String.IsNullOrEmpty(path) && System.IO.File.Exists(path))
            {
                using (Image scene = Image.FromFile(path))
                    return scene.Size;
            }
            return new Size(640, 480);
        }
    }

    public class Sound
    {
        public enum SoundTypes { DefaultSound, AsteriskSound, Success, Failure }

        /// <summary>The host has no beeper; the sound is not played.</summary>
        public void Play(SoundTypes sound)
        {
        }

        /// <summary>The host has no speaker; the wave file is not played.</summary>
        public void Play(string waveFile)
        {
        }
    }

    public class DeviceHardwareAssembly : IDisposable
    {
        private readonly Device m_Device = new Device();

        public Device Device
        {
            get { return m_Device; }
        }

        public void Dispose()
        {
        }
    }
}
