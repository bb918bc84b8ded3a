// Stand-in of the Unity engine's assets, audio and application services: resources are read from
// Assets/Resources, images decoded with StbImageSharp, prefs kept in a file. No sound device, no
// screen, no movie decoder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		internal TextAsset(byte[] data) { this.data = data; }
		public byte[] bytes { get { return data; } }
		public string text
		{
			get
			{
				// UTF-8, without a byte order mark
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

	public class Texture2D : Texture
	{
		internal byte[] rgba;

		public Texture2D(int width, int height)
		{
			Resize(width, height);
		}

		/// <summary>
		/// Format and mipmap are ignored here and pixels are always four bytes each, unlike Unity,
		/// which stores the given format.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) {}

		void Resize(int w, int h)
		{
			this.width = w;
			this.height = h;
			rgba = new byte[w * h * 4];
		}

		/// <summary>Decodes a PNG or JPEG into this texture; false, keeping the texture, on bad data.</summary>
		public bool LoadImage(byte[] data)
		{
			ImageResult img;
			try
			{
				img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			if (img == null) return false;
			width = img.Width;
			height = img.Height;
			// the engine's rows run bottom to top
			rgba = new byte[width * height * 4];
			for (int y = 0; y < height; y++)
				Array.Copy(img.Data, (height - 1 - y) * width * 4, rgba, y * width * 4, width * 4);
			return true;
		}

		// Coordinates are clamped to the edges; y runs up from the bottom row.
		public Color GetPixel(int x, int y)
		{
			x = Math.Max(0, Math.Min(width - 1, x));
			y = Math.Max(0, Math.Min(height - 1, y));
			int i = (y * width + x) * 4;
			return new Color(rgba[i] / 255f, rgba[i + 1] / 255f, rgba[i + 2] / 255f, rgba[i + 3] / 255f);
		}

		// There is no screen: what is read is blank.
		public void ReadPixels(Rect source, int destX, int destY) {}
		/// <summary>
		/// Apply does nothing here, whereas Unity uploads the pixel changes to the graphics card.
		/// </summary>
		public void Apply() {}

		public byte[] EncodeToPNG()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				byte[] top = new byte[rgba.Length];
				for (int y = 0; y < height; y++)
					Array.Copy(rgba, (height - 1 - y) * width * 4, top, y * width * 4, width * 4);
				new ImageWriter().WritePng(top, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	/// <summary>A movie placeholder: it has no length, so it stops on the next frame.</summary>
	public class MovieTexture : Texture
	{
		bool playing;
		float started;
		public AudioClip audioClip = new AudioClip();
		public void Play() { playing = true; started = Time.time; }
		public void Stop() { playing = false; }
		public bool isPlaying { get { return playing && Time.time <= started; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Here isPlaying stays true until Stop, since no clip is played; in Unity it turns false
		/// once a non-looping clip ends.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
	}

	public class Material
	{
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public static class Resources
	{
		static readonly string[] textExt = { ".txt", ".xml", ".bytes" };
		static readonly string[] imageExt = { ".png", ".jpg" };

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		/// <summary>The file Assets/Resources/path.ext of the wanted type, or null when absent.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			string baseName = Path.Combine(Application.dataPath, "Resources", path);
			if (path.StartsWith("Movie/"))
			{
				string dir = Path.GetDirectoryName(baseName);
				if (Directory.Exists(dir) && Directory.GetFiles(dir, Path.GetFileName(baseName) + ".*").Length > 0
					&& systemTypeInstance.IsAssignableFrom(typeof(MovieTexture)))
					return new MovieTexture();
				return null;
			}
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				foreach (string e in textExt)
					if (File.Exists(baseName + e)) return new TextAsset(File.ReadAllBytes(baseName + e));
			if (systemTypeInstance.IsAssignableFrom(typeof(Texture2D)))
				foreach (string e in imageExt)
					if (File.Exists(baseName + e))
					{
						Texture2D t = new Texture2D(2, 2);
						t.LoadImage(File.ReadAllBytes(baseName + e));
						return t;
					}
			if (systemTypeInstance.IsAssignableFrom(typeof(AudioClip)) && File.Exists(baseName + ".wav"))
				return LoadWav(File.ReadAllBytes(baseName + ".wav"));
			return null;
		}

		// length = data bytes / byte rate, from the RIFF header's fmt and data chunks
		static AudioClip LoadWav(byte[] b)
		{
			AudioClip clip = new AudioClip();
			int byteRate = 0;
			for (int p = 12; p + 8 <= b.Length;)
			{
				string id = Encoding.ASCII.GetString(b, p, 4);
				int size = BitConverter.ToInt32(b, p + 4);
				if (id == "fmt ") byteRate = BitConverter.ToInt32(b, p + 12);
				if (id == "data" && byteRate > 0) clip.length = (float)size / byteRate;
				p += 8 + size + (size & 1);
			}
			return clip;
		}

		/// <summary>
		/// Does nothing here, while Unity frees unreferenced assets and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() {}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, Android = 11, LinuxPlayer = 13,
	}

	public static class Application
	{
		static string data;
		static string persistent;

		/// <summary>The Assets folder: a copy beside the program, else the repository's.</summary>
		public static string dataPath
		{
			get
			{
				if (data == null)
				{
					string dir = AppContext.BaseDirectory;
					while (dir != null && !Directory.Exists(Path.Combine(dir, "Assets", "Resources")))
						dir = Path.GetDirectoryName(dir);
					data = Path.Combine(dir ?? ".", "Assets");
				}
				return data;
			}
		}

		/// <summary>The user's data folder; the host may point it elsewhere.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (persistent == null)
					persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "TOHOPOLY");
				return persistent;
			}
			set
			{
				persistent = value;
				Directory.CreateDirectory(value);
			}
		}

		public static bool isEditor { get { return false; } }
		/// <summary>
		/// Always LinuxPlayer here, whatever the machine, while Unity reports the platform actually
		/// running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static void Quit() { Engine.QuitRequested = true; }

		/// <summary>Writes a blank PNG of the screen's size: there is no screen to capture.</summary>
		public static void CaptureScreenshot(string filename, int superSize)
		{
			File.WriteAllBytes(filename, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
		}
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 576;
		/// <summary>
		/// The fullscreen flag is ignored here.
		/// </summary>
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Gives the machine name here, while Unity returns a generated device identifier.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
	}

	/// <summary>Key/value settings kept in a file under persistentDataPath; written by Save().</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		internal static void Reset() { values = null; }

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int t = line.IndexOf('\t');
							if (t > 0) values[line.Substring(0, t)] = Uri.UnescapeDataString(line.Substring(t + 1));
						}
				}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }

		public static int GetInt(string key)
		{
			int v;
			return Values.ContainsKey(key) && int.TryParse(Values[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
		}

		public static float GetFloat(string key)
		{
			float v;
			return Values.ContainsKey(key) && float.TryParse(Values[key], NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
		}

		public static string GetString(string key)
		{
			return Values.ContainsKey(key) ? Values[key] : string.Empty;
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in Values) lines.Add(kv.Key + "\t" + Uri.EscapeDataString(kv.Value));
			File.WriteAllLines(FilePath, lines);
		}
	}
}
