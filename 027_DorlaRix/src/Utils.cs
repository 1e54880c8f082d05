using System;

namespace DorlaRix
{
    /// <summary>
    /// Small helpers for the drawing readers.
    /// </summary>
    static class Utils
    {
        /// <summary>
        /// Copies len bytes of data from start on; a len of -1 copies to the end.
        /// </summary>
        public static byte[] SubArray(byte[] data, int start, int len)
        {
            if (len < 0)
            {
                len = data.Length - start;
            }

            byte[] result = new byte[len];
            Array.Copy(data, start, result, 0, len);
            return result;
        }
    }
}
