// Stand-in of the Unity engine's input and immediate-mode GUI. Input is set by the host for a
// frame; GUI draw calls draw nothing (there is no renderer), but text fields take typed text.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		KeypadMinus = 269, KeypadPlus = 270,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		Menu = 319,
	}

	public static class Input
	{
		static Vector3 mouse;
		static readonly bool[] buttons = new bool[3];
		static readonly bool[] prevButtons = new bool[3];
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> prevKeys = new HashSet<KeyCode>();
		internal static string typed = string.Empty;

		internal static void Reset()
		{
			mouse = Vector3.zero;
			for (int i = 0; i < 3; i++) buttons[i] = prevButtons[i] = false;
			keys.Clear();
			prevKeys.Clear();
			typed = string.Empty;
		}

		internal static void EndFrame()
		{
			for (int i = 0; i < 3; i++) prevButtons[i] = buttons[i];
			prevKeys.Clear();
			prevKeys.UnionWith(keys);
			typed = string.Empty;
		}

		// Set by the host: screen pixels, y up from the bottom.
		public static void SetMousePosition(float x, float y) { mouse = new Vector3(x, y, 0); }
		public static void SetMouseButton(int button, bool down) { buttons[button] = down; }
		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
		/// <summary>Characters typed during the next frame, for the focused text field.</summary>
		public static void TypeText(string text) { typed += text; }

		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return buttons[button] && !prevButtons[button]; }
		public static bool GetMouseButtonUp(int button) { return !buttons[button] && prevButtons[button]; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !prevKeys.Contains(key); }

		// "0".."9" name the number keys.
		public static bool GetKey(string name)
		{
			// Only a single digit names a key in this stub, and any other name gives false,
			// whereas Unity also accepts its other key names and throws on an unknown one.
			return name.Length == 1 && char.IsDigit(name[0]) && GetKey(KeyCode.Alpha0 + (name[0] - '0'));
		}

		/// <summary>
		/// Always 0 in this stub, whatever the input, whereas Unity returns the current value of
		/// the named axis.
		/// </summary>
		public static float GetAxis(string axisName) { return 0f; }
	}

	public class Font : Object {}

	public enum TextClipping { Overflow = 0, Clip = 1 }

	public class GUIStyle
	{
		public int fontSize;
		public Font font;
		public TextClipping clipping;
	}

	public class GUISkin
	{
		public Font font;
		public GUIStyle label = new GUIStyle();
	}

	public static class GUI
	{
		static readonly Stack<Vector2> origins = new Stack<Vector2>();
		static Rect focused;
		static bool hasFocus;

		public static Color color = Color.white;
		public static GUISkin skin = new GUISkin();

		internal static void Reset()
		{
			origins.Clear();
			hasFocus = false;
			color = Color.white;
		}

		static Vector2 Origin { get { return origins.Count > 0 ? origins.Peek() : new Vector2(0, 0); } }

		internal static void Begin(Rect r)
		{
			Vector2 o = Origin;
			origins.Push(new Vector2(o.x + r.x, o.y + r.y));
		}

		internal static void End()
		{
			if (origins.Count > 0) origins.Pop();
		}

		public static void BeginGroup(Rect position) { Begin(position); }
		public static void EndGroup() { End(); }
		public static void DrawTexture(Rect position, Texture image) {}
		public static void Box(Rect position, string text) {}

		/// <summary>
		/// Returns the text, with the characters typed this frame appended while this field has
		/// the keyboard focus (the field last clicked); Backspace removes one.
		/// </summary>
		public static string TextField(Rect position, string text, GUIStyle style)
		{
			Vector2 o = Origin;
			Rect abs = new Rect(o.x + position.x, o.y + position.y, position.width, position.height);
			if (Input.GetMouseButtonDown(0))
			{
				Vector3 m = Input.mousePosition;
				if (abs.Contains(new Vector2(m.x, Screen.height - m.y)))
				{
					focused = abs;
					hasFocus = true;
				}
			}
			if (!hasFocus || !focused.Equals(abs)) return text;
			if (text == null) text = string.Empty;
			if (Input.GetKeyDown(KeyCode.Backspace) && text.Length > 0) text = text.Substring(0, text.Length - 1);
			text += Input.typed;
			Input.typed = string.Empty;
			return text;
		}

		public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue)
		{
			// Gives back the value unchanged in this stub, whereas Unity lets the user drag the
			// thumb to change it.
			return value;
		}
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { GUI.Begin(screenRect); }
		public static void EndArea() { GUI.End(); }
		public static void BeginHorizontal() {}
		public static void EndHorizontal() {}
		public static void FlexibleSpace() {}
		public static void Label(string text) {}
	}
}
