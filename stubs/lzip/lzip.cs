// Stand-in for the lzip native plug-in (zlib and gzip compression for Unity); the work is handed on to
// System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;

#pragma warning disable CS8981 // the plug-in's class name is lower case

public static class lzip
{
	// Compresses buffer into a zlib stream; level 0 to 9 as zlib's.
	public static bool compressBuffer(byte[] buffer, ref byte[] outBuffer, int level)
	{
		try
		{
			var compression = level <= 0 ? CompressionLevel.NoCompression : level < 6 ? CompressionLevel.Fastest : level < 9 ? CompressionLevel.Optimal : CompressionLevel.SmallestSize;
			using (var output = new MemoryStream())
			{
				using (var zlib = new ZLibStream(output, compression)) zlib.Write(buffer, 0, buffer.Length);
				outBuffer = output.ToArray();
			}
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	public static bool decompressBuffer(byte[] buffer, ref byte[] outBuffer)
	{
		try
		{
			using (var input = new ZLibStream(new MemoryStream(buffer), CompressionMode.Decompress))
			using (var output = new MemoryStream())
			{
				input.CopyTo(output);
				outBuffer = output.ToArray();
			}
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	// The size a gzip stream unpacks to, from its trailer (the last four bytes); -1 when it is too short.
	public static int gzipUncompressedSize(byte[] buffer)
	{
		if (buffer == null || buffer.Length < 18) return -1;
		int n = buffer.Length;
		return buffer[n - 4] | (buffer[n - 3] << 8) | (buffer[n - 2] << 16) | (buffer[n - 1] << 24);
	}

	// Unpacks a gzip stream into outBuffer; returns the bytes written, or -1 on an error.
	// hasFooter and safe are the native call's options; both streams here are checked whole.
	public static int unGzip(byte[] buffer, byte[] outBuffer, bool hasFooter, bool safe)
	{
		try
		{
			using (var input = new GZipStream(new MemoryStream(buffer), CompressionMode.Decompress))
			{
				int total = 0, read;
				while (total < outBuffer.Length && (read = input.Read(outBuffer, total, outBuffer.Length - total)) > 0) total += read;
				return total;
			}
		}
		catch (Exception)
		{
			return -1;
		}
	}
}
