using System;
using System.IO;

namespace JalsaNia
{
    /// <summary>
    /// Reads the processor type of an executable or DLL from its PE header, as
    /// Updates.GetLinkerTime reads the link time.
    /// </summary>
    public static class architecture
    {
        /// <summary>
        /// true for a 64-bit file (x64 or Itanium), false for 32-bit x86, null for any other or
        /// unreadable header.
        /// </summary>
        public static bool? UnmanagedDllIs64Bit(string dllPath)
        {
            const int c_PeHeaderOffset = 60;
            var buffer = new byte[4096];
            using (var stream = new FileStream(dllPath, FileMode.Open, FileAccess.Read))
                stream.Read(buffer, 0, buffer.Length);

            var offset = BitConverter.ToInt32(buffer, c_PeHeaderOffset);
            if (offset < 0 || offset + 6 > buffer.Length)
            {
                return null;
            }
            // The machine field follows the "PE\0\0" signature.
            switch (BitConverter.ToUInt16(buffer, offset + 4))
            {
                case 0x8664:
                case 0x200:
                    return true;
                case 0x14c:
                    return false;
                default:
                    return null;
            }
        }
    }
}
