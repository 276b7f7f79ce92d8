// Stand-in for NGUI's UIInput: a text field, keeping its text.
public class UIInput : UIWidgetContainer
{
	/// <summary>The text entered.</summary>
	public string value = "";
}
