// Replacement for the framework's archive reader (bririlin.unity.util.JarInflater): a zip archive
// held in a byte array, read with System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace bririlin.unity.util
{
	public class JarInflater
	{
		private ZipArchive zip_;

		public JarInflater(byte[] data)
		{
			zip_ = new ZipArchive(new MemoryStream(data, false), ZipArchiveMode.Read);
		}

		/// <summary>The entry's bytes, or null when the archive has no such entry.</summary>
		public byte[] GetData(string name)
		{
			ZipArchiveEntry entry = zip_.GetEntry(name);
			if (entry == null)
			{
				return null;
			}
			using (Stream s = entry.Open())
			{
				MemoryStream buf = new MemoryStream();
				s.CopyTo(buf);
				return buf.ToArray();
			}
		}

		/// <summary>A stream over the entry, or null when the archive has no such entry.</summary>
		public java.io.InputStream GetInputStream(string name)
		{
			byte[] data = GetData(name);
			return data == null ? null : new java.io.ByteArrayInputStream(data);
		}

		public void Close()
		{
			if (zip_ != null)
			{
				zip_.Dispose();
				zip_ = null;
			}
		}
	}
}
