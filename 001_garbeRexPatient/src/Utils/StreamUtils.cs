/*
 * Reads a stream from its current position to the end into a byte array, then disposes the input,
 * so callers must not reuse it.
 */
using System.IO;

namespace garbeRex.Patient.Utils
{
    public static class StreamUtils
    {
        public static byte[] ReadFully(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                var bytes = ms.ToArray();
                input.Dispose();
                return bytes;
            }
        }
    }
}
