using System.Text;

namespace Seltefen.Core.Helper.MJpg
{
    /// <summary>
    /// Reads the parts of a multipart stream, such as a camera's MJPEG stream, one at a time.
    /// </summary>
    public class MultiPartStream
    {
        private readonly Stream _stream;

        public MultiPartStream(Stream stream)
        {
            _stream = stream;
        }

        /// <summary>
        /// Returns the body of the next part: Content-Length bytes when the part names them,
        /// otherwise everything up to the next boundary. Null at the end of the stream.
        /// </summary>
        public async Task<byte[]> NextPartAsync()
        {
            string line;
            do
            {
                line = await ReadLineAsync();
                if (line == null) return null;
            }
            while (!line.StartsWith("--"));

            int length = -1;
            while (!string.IsNullOrEmpty(line = await ReadLineAsync()))
            {
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                {
                    length = int.Parse(line.Substring("Content-Length:".Length).Trim());
                }
            }

            if (length >= 0)
            {
                var body = new byte[length];
                await _stream.ReadExactlyAsync(body);
                return body;
            }

            var part = new List<byte>();
            byte[] boundary = Encoding.ASCII.GetBytes("\r\n--");
            int b;
            while ((b = await ReadByteAsync()) >= 0)
            {
                part.Add((byte)b);
                if (part.Count >= boundary.Length && part.Skip(part.Count - boundary.Length).SequenceEqual(boundary))
                {
                    part.RemoveRange(part.Count - boundary.Length, boundary.Length);
                    break;
                }
            }
            return part.ToArray();
        }

        private async Task<string> ReadLineAsync()
        {
            var line = new StringBuilder();
            int b;
            while ((b = await ReadByteAsync()) >= 0 && b != '\n')
            {
                if (b != '\r') line.Append((char)b);
            }
            return b < 0 && line.Length == 0 ? null : line.ToString();
        }

        private async Task<int> ReadByteAsync()
        {
            var one = new byte[1];
            return await _stream.ReadAsync(one) == 0 ? -1 : one[0];
        }
    }
}
