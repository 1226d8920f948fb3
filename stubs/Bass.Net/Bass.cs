// Stand-in for the Bass.Net sound library, which no registry here serves and which drives a
// sound device. It holds only what OldGame calls: the registration accepts no key, and
// BASS_Init opens no device.
using System;

namespace Un4seen.Bass
{
    /// <summary>
    /// Flags for BASS_Init; the caller only casts to this type.
    /// </summary>
    public enum BASSInit
    {
        BASS_DEVICE_DEFAULT = 0
    }

    /// <summary>
    /// The licence registration.
    /// </summary>
    public static class BassNet
    {
        /// <summary>
        /// Registers the library with an e-mail address and a key. No key is ever accepted.
        /// </summary>
        public static void Registration(string email, string registrationKey)
        {
        }
    }

    /// <summary>
    /// The sound device.
    /// </summary>
    public static class Bass
    {
        /// <summary>
        /// Opens a sound device. There is no device here, so it opens none and returns false.
        /// </summary>
        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win, object clsid)
        {
            return false;
        }
    }
}
