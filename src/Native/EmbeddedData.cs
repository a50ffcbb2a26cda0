/*
 * Copies the embedded resource into a byte array once, on first use, and reads Int32 values from
 * it by offset.
 */
using System;
using System.IO;

namespace App.Native
{
	/// <summary>
	/// Reads Int32 values from the assembly's embedded data file, EmbeddedData.bin.
	/// </summary>
	internal static class EmbeddedData
	{
		private static readonly byte[] Data = EmbeddedData.Load();

		public static int ReadInt32(int offset)
		{
			// Reads four bytes in the machine's byte order; offset must leave four bytes before
			// the array's end.
			return BitConverter.ToInt32(EmbeddedData.Data, offset);
		}

		private static byte[] Load()
		{
			using (Stream stream = typeof(EmbeddedData).Assembly.GetManifestResourceStream("App.Native.EmbeddedData.bin"))
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					stream.CopyTo(memoryStream);
					return memoryStream.ToArray();
				}
			}
		}
	}
}
