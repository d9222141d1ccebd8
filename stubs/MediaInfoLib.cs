// Stand-in for the MediaInfoLib wrapper of the outside MediaInfo library, which no package
// registry serves: a small working replacement written from JalsaNia's calls. It calls the native
// MediaInfo library (MediaInfo.dll on Windows) through its char* interface, in UTF-8.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MediaInfoLib
{
    public enum StreamKind
    {
        General,
        Video,
        Audio,
    }

    public class MediaInfo
    {
        [DllImport("MediaInfo.dll")]
        private static extern IntPtr MediaInfoA_New();

        [DllImport("MediaInfo.dll")]
        private static extern IntPtr MediaInfoA_Option(IntPtr handle, byte[] option, byte[] value);

        [DllImport("MediaInfo.dll")]
        private static extern IntPtr MediaInfoA_Open(IntPtr handle, byte[] fileName);

        [DllImport("MediaInfo.dll")]
        private static extern IntPtr MediaInfoA_Get(IntPtr handle, IntPtr streamKind, IntPtr streamNumber, byte[] parameter, IntPtr infoKind, IntPtr searchKind);

        private const int InfoKindText = 1;
        private const int InfoKindName = 0;
        private readonly IntPtr handle;
        private readonly bool loaded;

        public MediaInfo()
        {
            try
            {
                handle = MediaInfoA_New();
                MediaInfoA_Option(handle, Utf8("CharSet"), Utf8("UTF-8"));
                loaded = true;
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }
        }

        /// <summary>1 when the file could be read, else 0.</summary>
        public int Open(string fileName)
        {
            return loaded ? (int)MediaInfoA_Open(handle, Utf8(fileName)) : 0;
        }

        public string Get(StreamKind streamKind, int streamNumber, string parameter)
        {
            if (!loaded)
            {
                return "Unable to load MediaInfo library";
            }
            IntPtr text = MediaInfoA_Get(handle, (IntPtr)streamKind, (IntPtr)streamNumber, Utf8(parameter), (IntPtr)InfoKindText, (IntPtr)InfoKindName);
            int length = 0;
            while (Marshal.ReadByte(text, length) != 0)
            {
                length++;
            }
            byte[] bytes = new byte[length];
            Marshal.Copy(text, bytes, 0, length);
            return Encoding.UTF8.GetString(bytes);
        }

        private static byte[] Utf8(string text)
        {
            return Encoding.UTF8.GetBytes(text + "\0");
        }
    }
}
