/*
 * A help window. Start hooks the close button and the five topic buttons but does not call Open
 * here. Closing happens on press-down: the window closes and then the map is shown.
 */
using UnityEngine;

public class HelpWindowController : WindowController
{
	[SerializeField]
	protected GameObject closeBtn;
	
	[SerializeField]
	protected GameObject mainRulesBtn;
	[SerializeField]
	protected GameObject combinations_1_Btn;
	[SerializeField]
	protected GameObject combinations_2_Btn;
	[SerializeField]
	protected GameObject levelTypes_1_Btn;
	[SerializeField]
	protected GameObject levelTypes_2_Btn;
	
	
	protected override void Start()
	{
		base.Start();

		UIEventListener.Get(closeBtn).onPress += OnCloseClick;
		
		UIEventListener.Get(mainRulesBtn).onClick += OnMainRulesClick;
		UIEventListener.Get(combinations_1_Btn).onClick += OnCombinations1Click;
		UIEventListener.Get(combinations_2_Btn).onClick += OnCombinations2Click;
		UIEventListener.Get(levelTypes_1_Btn).onClick += OnLevelTypes1Click;
		UIEventListener.Get(levelTypes_2_Btn).onClick += OnLevelTypes2Click;
	}
	
	protected void OnCloseClick(GameObject btn, bool isPressed)
	{
		if (isPressed)
		{
			// Close runs first and the map is requested right after it, in the same press handler.
			Close(false);
			GlobalSceneManager.instance.ShowMap();
		}
	}
	
	protected void OnMainRulesClick(GameObject btn)
	{

	}
	
	protected void OnCombinations1Click(GameObject btn)
	{

	}

	protected void OnCombinations2Click(GameObject btn)
	{
		
	}

	protected void OnLevelTypes1Click(GameObject btn)
	{
		
	}
	
	protected void OnLevelTypes2Click(GameObject btn)
	{
		
	}
}
