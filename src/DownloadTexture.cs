/// <summary>
/// Puts the picture at url on the UITexture of its object once it is downloaded, as DownloadTexTop.
/// </summary>
public class DownloadTexture : DownloadTexTop
{
}
