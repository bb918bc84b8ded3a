// Outside code the scripts call: a JPEG encoder of a texture. The encoding itself is handed to
// the StbImageWriteSharp package.
using System.IO;
using StbImageWriteSharp;
using UnityEngine;

public class JPGEncoder
{
	readonly Texture2D texture;
	readonly int quality;
	byte[] bytes;

	public bool isDone { get; private set; }

	public JPGEncoder(Texture2D texture, float quality)
	{
		this.texture = texture;
		this.quality = (int)quality;
	}

	public void doEncoding()
	{
		int w = texture.width, h = texture.height;
		byte[] rgb = new byte[w * h * 3];
		for (int y = 0; y < h; y++)
		{
			for (int x = 0; x < w; x++)
			{
				// texture rows run bottom to top, the file's top to bottom
				Color c = texture.GetPixel(x, h - 1 - y);
				int i = (y * w + x) * 3;
				rgb[i] = (byte)(c.r * 255f);
				rgb[i + 1] = (byte)(c.g * 255f);
				rgb[i + 2] = (byte)(c.b * 255f);
			}
		}
		using (MemoryStream ms = new MemoryStream())
		{
			new ImageWriter().WriteJpg(rgb, w, h, ColorComponents.RedGreenBlue, ms, quality);
			bytes = ms.ToArray();
		}
		isDone = true;
	}

	public byte[] GetBytes()
	{
		return bytes;
	}
}
