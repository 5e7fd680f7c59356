// Stand-in for the zlib.net library: ZOutputStream, which deflates (with a level) or inflates (without
// one) what is written to it into the stream it wraps, in the zlib format (header, deflate data,
// Adler-32 trailer). The deflate work is handed on to System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;

namespace ComponentAce.Compression.Libs.zlib
{
    /// <summary>
    /// Input is only buffered, and nothing reaches the wrapped stream until Close, whereas
    /// zlib.net's ZOutputStream passes data on with each Write.
    /// </summary>
    public class ZOutputStream : Stream
    {
        readonly Stream mOut;
        readonly bool mCompress;
        readonly int mLevel;
        readonly MemoryStream mIn = new MemoryStream();
        bool mClosed;

        public ZOutputStream(Stream output) { mOut = output; }

        public ZOutputStream(Stream output, int level)
        {
            mOut = output;
            mCompress = true;
            mLevel = level;
        }

        public override void Write(byte[] buffer, int offset, int count) { mIn.Write(buffer, offset, count); }

        public override void Close()
        {
            if (!mClosed)
            {
                mClosed = true;
                byte[] data = mIn.ToArray();
                if (mCompress) Deflate(data); else Inflate(data);
                mOut.Flush();
            }
            base.Close();
        }

        void Deflate(byte[] data)
        {
            mOut.WriteByte(0x78);
            mOut.WriteByte((byte)(mLevel >= 7 ? 0xDA : mLevel >= 2 ? 0x9C : 0x01));
            using (var ds = new DeflateStream(mOut, mLevel >= 2 ? CompressionLevel.Optimal : CompressionLevel.Fastest, true))
                ds.Write(data, 0, data.Length);
            uint adler = (uint)new Adler32().adler32(1, data, 0, data.Length);
            mOut.Write(new[] { (byte)(adler >> 24), (byte)(adler >> 16), (byte)(adler >> 8), (byte)adler }, 0, 4);
        }

        void Inflate(byte[] data)
        {
            if (data.Length < 2 || (data[0] & 0x0F) != 8 || ((data[0] << 8) | data[1]) % 31 != 0)
                throw new IOException("incorrect header check");
            // The Adler-32 trailer is not checked here, while zlib.net checks it.
            using (var ds = new DeflateStream(new MemoryStream(data, 2, data.Length - 2), CompressionMode.Decompress))
                ds.CopyTo(mOut);
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
