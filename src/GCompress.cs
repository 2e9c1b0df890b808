/*
 * Compresses and restores whole byte arrays with gzip, held in memory.
 */
using System.IO;
using System.IO.Compression;

public static class GCompress
{
	public static byte[] Encoding(byte[] data)
	{
		using (MemoryStream output = new MemoryStream())
		{
			using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
			{
				gzip.Write(data, 0, data.Length);
			}
			// Read after the gzip stream is closed, so its last block is written.
			return output.ToArray();
		}
	}

	public static byte[] Decoding(byte[] data)
	{
		using (MemoryStream input = new MemoryStream(data))
		using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
		using (MemoryStream output = new MemoryStream())
		{
			gzip.CopyTo(output);
			return output.ToArray();
		}
	}
}
