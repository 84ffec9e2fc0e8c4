using System;
using System.IO;
using System.IO.Compression;
using System.Text;

/// <summary>
/// Gzip then base64 text, and back: the form of the level strings (what a QR code carries) and of
/// the save file.
/// </summary>
public static class StringZipper
{
	public static string ZipString(string text)
	{
		using(MemoryStream output = new MemoryStream())
		{
			using(GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
			{
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				gzip.Write(bytes, 0, bytes.Length);
			}
			return Convert.ToBase64String(output.ToArray());
		}
	}

	public static string UnzipString(string zippedText)
	{
		using(GZipStream gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(zippedText)), CompressionMode.Decompress))
		using(StreamReader reader = new StreamReader(gzip, Encoding.UTF8))
		{
			return reader.ReadToEnd();
		}
	}
}
