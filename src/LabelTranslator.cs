using UnityEngine;

/// <summary>
/// Sits on a label that shows a name from the social network; FontChange fits the label's font to
/// the text set. The labels here draw every language the game ships in one font, so it keeps it.
/// </summary>
public class LabelTranslator : MonoBehaviour
{
	public void FontChange()
	{
	}
}
