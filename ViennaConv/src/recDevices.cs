using System;
using System.Runtime.InteropServices;

namespace ViennaConv
{
    /// <summary>
    /// The names of the wave-in (audio capture) devices, as winmm reports them (at most 31
    /// characters). FFMPEG passes them to the encoder as the dshow audio device name.
    /// </summary>
    public class recDevices
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WAVEINCAPS
        {
            public short wMid;
            public short wPid;
            public int vDriverVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szPname;
            public int dwFormats;
            public short wChannels;
            public short wReserved1;
        }

        [DllImport("winmm.dll")]
        private static extern int waveInGetNumDevs();

        [DllImport("winmm.dll", EntryPoint = "waveInGetDevCapsW", CharSet = CharSet.Unicode)]
        private static extern int waveInGetDevCaps(IntPtr uDeviceID, ref WAVEINCAPS pwic, int cbwic);

        public int Count
        {
            get { return waveInGetNumDevs(); }
        }

        public string this[int index]
        {
            get
            {
                WAVEINCAPS caps = new WAVEINCAPS();
                waveInGetDevCaps((IntPtr)index, ref caps, Marshal.SizeOf(typeof(WAVEINCAPS)));
                return caps.szPname;
            }
        }
    }
}
