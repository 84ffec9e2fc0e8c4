using UnityEngine;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

public static class QRCodeUtilities
{
	/// <summary>
	/// The text of the QR code in the image, or null when it holds none.
	/// </summary>
	public static Result DecodeQRCode(Texture2D texture)
	{
		Color32[] pixels = texture.GetPixels32();
		byte[] rgba = new byte[pixels.Length * 4];
		for(int i = 0; i < pixels.Length; i++)
		{
			rgba[4 * i] = pixels[i].r;
			rgba[4 * i + 1] = pixels[i].g;
			rgba[4 * i + 2] = pixels[i].b;
			rgba[4 * i + 3] = pixels[i].a;
		}
		BarcodeReaderGeneric reader = new BarcodeReaderGeneric();
		reader.Options.TryHarder = true;
		reader.Options.PossibleFormats = new[] { BarcodeFormat.QR_CODE };
		return reader.Decode(new RGBLuminanceSource(rgba, texture.width, texture.height, RGBLuminanceSource.BitmapFormat.RGBA32));
	}

	/// <summary>
	/// A QR code of the text, each module pixelsPerModule pixels wide, with its quiet zone.
	/// </summary>
	public static Texture2D GenerateQRCode(string text, int pixelsPerModule)
	{
		BitMatrix matrix = new QRCodeWriter().encode(text, BarcodeFormat.QR_CODE, 0, 0);
		int size = matrix.Width * pixelsPerModule;
		Color32[] pixels = new Color32[size * size];
		for(int y = 0; y < size; y++)
		{
			for(int x = 0; x < size; x++)
			{
				byte shade = matrix[x / pixelsPerModule, y / pixelsPerModule] ? (byte)0 : (byte)255;
				pixels[y * size + x] = new Color32(shade, shade, shade, 255);
			}
		}
		Texture2D texture = new Texture2D(size, size);
		texture.SetPixels32(pixels);
		texture.Apply();
		return texture;
	}
}
