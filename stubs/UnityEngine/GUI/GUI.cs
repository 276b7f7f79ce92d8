// Stand-in for UnityEngine.GUI, GUILayout, GUILayoutOption, GUISkin, GUIStyle and
// GUIText (the immediate-mode debug interface): the player draws nothing and takes no clicks, so
// no button or selection-grid entry is pressed but in the one GUI pass a test's own call runs (and
// not while GUI.enabled is off), and fields keep their text.
namespace UnityEngine
{
	public static class GUI
	{
		static GUISkin currentSkin;

		public delegate void WindowFunction(int id);

		/// <summary>The skin in use; set to null, the default one.</summary>
		public static GUISkin skin
		{
			get
			{
				if (currentSkin == null)
				{
					currentSkin = ScriptableObject.CreateInstance<GUISkin>();
				}
				return currentSkin;
			}
			set { currentSkin = value; }
		}

		static string clicked;

		/// <summary>Runs one GUI pass of pTarget (its OnGUI, and the windows it draws) with the button
		/// or selection-grid entry labelled pText clicked, as a click on it would; for a test's own
		/// call only.</summary>
		public static void ClickForTest(MonoBehaviour pTarget, string pText)
		{
			clicked = pText;
			pTarget.RunMessage("OnGUI");
			clicked = null;
		}

		internal static bool IsClicked(string pText)
		{
			return enabled && pText == clicked;
		}

		public static bool enabled { get; set; } = true;

		public static Color backgroundColor { get; set; } = Color.white;

		public static bool Button(Rect position, string text)
		{
			return IsClicked(text);
		}

		/// <summary>A window is drawn only in a test's GUI pass: func is called then.</summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			if (clicked != null)
			{
				func(id);
			}
			return clientRect;
		}

		public static void DragWindow(Rect position)
		{
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}

		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style)
		{
			int index = System.Array.FindIndex(texts, IsClicked);
			return index >= 0 ? index : selected;
		}
	}

	public static class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return GUI.IsClicked(text);
		}

		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUI.IsClicked(text);
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
		}

		public static string TextField(string text, params GUILayoutOption[] options)
		{
			return text;
		}

		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return text;
		}

		public static void Space(float pixels)
		{
		}

		public static void FlexibleSpace()
		{
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		public static void BeginVertical(params GUILayoutOption[] options)
		{
		}

		public static void EndVertical()
		{
		}

		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption();
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption();
		}
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption()
		{
		}
	}

	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle label { get; } = new GUIStyle();

		public GUIStyle button { get; } = new GUIStyle();

		public GUIStyle textField { get; } = new GUIStyle();

		public GUIStyle toggle { get; } = new GUIStyle();
	}

	public class GUIStyle
	{
		internal GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			fontSize = other.fontSize;
		}

		public int fontSize { get; set; }
	}

	public sealed class GUIText : Behaviour
	{
		public string text { get; set; }
	}
}
