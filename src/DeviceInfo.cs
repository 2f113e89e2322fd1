using System.Globalization;

/// <summary>
/// The app's version and the device's locale, read once at start.
/// </summary>
public class DeviceInfo
{
	public const string bundleVersion = "1.0.22";

	/// <summary>
	/// The device locale as language_REGION, for example "en_US".
	/// </summary>
	public static string systemLanguage { get; private set; }

	public static void Init()
	{
		systemLanguage = CultureInfo.CurrentCulture.Name.Replace('-', '_');
	}
}
