// Replacement for the framework's record stores (bririlin.unity.io.RecordStore): numbered stores of
// numbered records (from 0), each record a file "recordstore/<store>/<record>.bin" under
// Application.persistentDataPath, so they survive a restart of the program.
using System.IO;

namespace bririlin.unity.io
{
	public class RecordStore
	{
		private static readonly object lock_ = new object();

		private readonly int store_;

		private RecordStore(int store)
		{
			store_ = store;
		}

		private static string Root()
		{
			return Path.Combine(UnityEngine.Application.persistentDataPath, "recordstore");
		}

		private static string StorePath(int store)
		{
			return Path.Combine(Root(), store.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		private static string RecordPath(int store, int record)
		{
			return Path.Combine(StorePath(store), record.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".bin");
		}

		/// <summary>Creates the record area afresh: every store starts empty.</summary>
		public static void CreateRecordStore()
		{
			lock (lock_)
			{
				if (Directory.Exists(Root()))
				{
					Directory.Delete(Root(), true);
				}
				Directory.CreateDirectory(Root());
			}
		}

		/// <summary>Opens store n, creating it empty when it does not exist.</summary>
		public static RecordStore OpenRecordStore(int store)
		{
			lock (lock_)
			{
				Directory.CreateDirectory(StorePath(store));
			}
			return new RecordStore(store);
		}

		/// <summary>The record's bytes; a missing record throws.</summary>
		public static byte[] ReadRecord(int store, int record)
		{
			lock (lock_)
			{
				string path = RecordPath(store, record);
				if (!File.Exists(path))
				{
					throw new IOException("no record " + record + " in store " + store);
				}
				return File.ReadAllBytes(path);
			}
		}

		public static void WriteRecord(int store, int record, byte[] data)
		{
			lock (lock_)
			{
				Directory.CreateDirectory(StorePath(store));
				string path = RecordPath(store, record);
				File.WriteAllBytes(path + ".tmp", data);
				File.Move(path + ".tmp", path, true);
			}
		}

		public byte[] ReadRecord(int record)
		{
			return ReadRecord(store_, record);
		}

		public void WriteRecord(int record, byte[] data)
		{
			WriteRecord(store_, record, data);
		}

		public int GetNumRecords()
		{
			lock (lock_)
			{
				int n = 0;
				while (File.Exists(RecordPath(store_, n)))
				{
					n++;
				}
				return n;
			}
		}

		/// <summary>Appends a record of size zero bytes; its number.</summary>
		public int AddRecord(int size)
		{
			return AddRecord(new byte[size]);
		}

		/// <summary>Appends a record holding data; its number.</summary>
		public int AddRecord(byte[] data)
		{
			lock (lock_)
			{
				int record = GetNumRecords();
				WriteRecord(store_, record, data);
				return record;
			}
		}

		public void RemoveLastRecord()
		{
			lock (lock_)
			{
				int n = GetNumRecords();
				if (n > 0)
				{
					File.Delete(RecordPath(store_, n - 1));
				}
			}
		}

		/// <summary>Every write is on disk at once, so closing has nothing left to do.</summary>
		public void CloseRecordStore()
		{
		}
	}
}
