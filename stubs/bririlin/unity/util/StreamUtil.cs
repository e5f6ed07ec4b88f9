// Replacement for the framework's stream helpers (bririlin.unity.util.StreamUtil): big-endian
// reads and writes of the primitive types, strings and byte blocks on java.io streams.
// A string is an int byte count (-1 for null) and its UTF-8 bytes; a byte block written with its
// length is an int count (-1 for null) and the bytes.
using java.io;

namespace bririlin.unity.util
{
	public static class StreamUtil
	{
		/// <summary>The rest of the stream.</summary>
		public static byte[] Read(InputStream stream)
		{
			ByteArrayOutputStream buf = new ByteArrayOutputStream();
			byte[] chunk = new byte[8192];
			int n;
			while ((n = stream.Read(chunk, 0, chunk.Length)) > 0)
			{
				buf.Write(chunk, 0, n);
			}
			return buf.ToByteArray();
		}

		/// <summary>A byte block: with its length first when withLength, else the rest of the stream.</summary>
		public static byte[] Read(InputStream stream, bool withLength)
		{
			if (!withLength)
			{
				return Read(stream);
			}
			int length = ReadInt(stream);
			if (length < 0)
			{
				return null;
			}
			byte[] data = new byte[length];
			ReadFully(stream, data);
			return data;
		}

		public static void Write(OutputStream stream, byte[] data, bool withLength)
		{
			if (withLength)
			{
				WriteInt(stream, data == null ? -1 : data.Length);
			}
			if (data != null)
			{
				stream.Write(data, 0, data.Length);
			}
		}

		private static void ReadFully(InputStream stream, byte[] data)
		{
			int off = 0;
			while (off < data.Length)
			{
				int n = stream.Read(data, off, data.Length - off);
				if (n <= 0)
				{
					throw new System.IO.EndOfStreamException();
				}
				off += n;
			}
		}

		private static int ReadUnsigned(InputStream stream)
		{
			int b = stream.Read();
			if (b < 0)
			{
				throw new System.IO.EndOfStreamException();
			}
			return b;
		}

		public static sbyte ReadByte(InputStream stream)
		{
			return (sbyte)ReadUnsigned(stream);
		}

		public static void WriteByte(OutputStream stream, int value)
		{
			stream.Write(value & 0xff);
		}

		public static bool ReadBoolean(InputStream stream)
		{
			return ReadUnsigned(stream) != 0;
		}

		public static void WriteBoolean(OutputStream stream, bool value)
		{
			stream.Write(value ? 1 : 0);
		}

		public static short ReadShort(InputStream stream)
		{
			int hi = ReadUnsigned(stream);
			return (short)(hi << 8 | ReadUnsigned(stream));
		}

		public static void WriteShort(OutputStream stream, int value)
		{
			stream.Write(value >> 8 & 0xff);
			stream.Write(value & 0xff);
		}

		public static int ReadInt(InputStream stream)
		{
			int value = 0;
			for (int i = 0; i < 4; i++)
			{
				value = value << 8 | ReadUnsigned(stream);
			}
			return value;
		}

		public static void WriteInt(OutputStream stream, int value)
		{
			for (int shift = 24; shift >= 0; shift -= 8)
			{
				stream.Write(value >> shift & 0xff);
			}
		}

		public static long ReadLong(InputStream stream)
		{
			long value = 0;
			for (int i = 0; i < 8; i++)
			{
				value = value << 8 | (long)ReadUnsigned(stream);
			}
			return value;
		}

		public static void WriteLong(OutputStream stream, long value)
		{
			for (int shift = 56; shift >= 0; shift -= 8)
			{
				stream.Write((int)(value >> shift & 0xff));
			}
		}

		public static float ReadFloat(InputStream stream)
		{
			return System.BitConverter.Int32BitsToSingle(ReadInt(stream));
		}

		public static void WriteFloat(OutputStream stream, float value)
		{
			WriteInt(stream, System.BitConverter.SingleToInt32Bits(value));
		}

		public static string ReadString(InputStream stream)
		{
			byte[] data = Read(stream, true);
			return data == null ? null : System.Text.Encoding.UTF8.GetString(data);
		}

		public static void WriteString(OutputStream stream, string value)
		{
			Write(stream, value == null ? null : System.Text.Encoding.UTF8.GetBytes(value), true);
		}
	}
}
