// Replacement for the Java-style runtime: the java.io byte streams the game passes around
// (InputStream, OutputStream and their in-memory byte-array forms).
namespace java.io
{
	public abstract class InputStream
	{
		/// <summary>The next byte as 0..255, or -1 at the end of the stream.</summary>
		public abstract int Read();

		/// <summary>Reads up to len bytes; the count read, or -1 at the end of the stream.</summary>
		public virtual int Read(byte[] b, int off, int len)
		{
			if (len == 0)
			{
				return 0;
			}
			int c = Read();
			if (c < 0)
			{
				return -1;
			}
			b[off] = (byte)c;
			int n = 1;
			while (n < len && (c = Read()) >= 0)
			{
				b[off + n] = (byte)c;
				n++;
			}
			return n;
		}

		public virtual void Close()
		{
		}
	}

	public abstract class OutputStream
	{
		/// <summary>Writes the low 8 bits of b.</summary>
		public abstract void Write(int b);

		public virtual void Write(byte[] b, int off, int len)
		{
			for (int i = 0; i < len; i++)
			{
				Write(b[off + i]);
			}
		}

		public virtual void Close()
		{
		}
	}

	public class ByteArrayInputStream : InputStream
	{
		private readonly byte[] buf_;
		private int pos_;
		private readonly int count_;

		public ByteArrayInputStream(byte[] buf)
		{
			buf_ = buf;
			count_ = buf.Length;
		}

		public override int Read()
		{
			return pos_ < count_ ? buf_[pos_++] : -1;
		}

		public override int Read(byte[] b, int off, int len)
		{
			if (pos_ >= count_)
			{
				return len == 0 ? 0 : -1;
			}
			int n = System.Math.Min(len, count_ - pos_);
			System.Array.Copy(buf_, pos_, b, off, n);
			pos_ += n;
			return n;
		}
	}

	public class ByteArrayOutputStream : OutputStream
	{
		private readonly System.IO.MemoryStream buf_ = new System.IO.MemoryStream();

		public override void Write(int b)
		{
			buf_.WriteByte((byte)b);
		}

		public override void Write(byte[] b, int off, int len)
		{
			buf_.Write(b, off, len);
		}

		public byte[] ToByteArray()
		{
			return buf_.ToArray();
		}
	}
}
