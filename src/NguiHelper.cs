public class NguiHelper
{
	/// <summary>
	/// A disabled button greys out and stops taking clicks.
	/// </summary>
	public static void setButtonEnabled(UIButton button, bool enabled)
	{
		button.isEnabled = enabled;
	}
}
