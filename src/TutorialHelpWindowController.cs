/*
 * Shows a help panel for one tutorial scenario. Load stores a callback, picks the text and image
 * for the scenario, tightens line spacing for some languages and opens the window. The close
 * button closes it on press, and the stored callback runs from OnClosed after the window has been
 * destroyed.
 */
using System;
using UnityEngine;

public class TutorialHelpWindowController : WindowController
{
    [SerializeField] private GameObject closeBtn;
    [SerializeField] private UILabel description;
    [SerializeField] private UITexture texture;
    [SerializeField] private GameObject catPlace;
    
    [SerializeField] private GameObject tutorialCat;

    /// <summary>
    /// Set by Load and may be null; OnClosed checks it before calling it.
    /// </summary>
    private Action callback;

    protected override void Start()
    {
        base.Start();
        UIEventListener.Get(closeBtn).onPress += OnCloseClick;
    }

    /// <summary>
    /// The id is mapped to a scenario by GetScenarioByLevelID. INTRODUCE and any unlisted value
    /// leave the description and texture as they were in the prefab. The image numbers do not
    /// follow case order: BOMB_AND_LINE uses help_05 and CBOMB uses help_04. Resources.Load returns
    /// null when no texture exists at that path.
    /// </summary>
    public void Load(int scenarioID, Action callback) 
    {
        this.callback = callback;
        TutorialController.Scenarios scenario = TutorialController.instance.GetScenarioByLevelID(scenarioID);
        switch (scenario)
        {
            case TutorialController.Scenarios.INTRODUCE:
                break;
            case TutorialController.Scenarios.MATCH3:
                description.text = LocaleManager.instance.GetItem("match-three");
                texture.mainTexture = Resources.Load<Texture>("Tutorial/help_01");
                break;
            case TutorialController.Scenarios.BOMB:
                description.text = LocaleManager.instance.GetItem("bomb");
                texture.mainTexture = Resources.Load<Texture>("Tutorial/help_02");
                break;
            case TutorialController.Scenarios.LINE:
                description.text = LocaleManager.instance.GetItem("line");
                texture.mainTexture = Resources.Load<Texture>("Tutorial/help_03");
                break;
            case TutorialController.Scenarios.BOMB_AND_LINE:
                description.text = LocaleManager.instance.GetItem("bomb-and-line");
                texture.mainTexture = Resources.Load<Texture>("Tutorial/help_05");
                break;
            case TutorialController.Scenarios.CBOMB:
                description.text = LocaleManager.instance.GetItem("color-bomb");
                texture.mainTexture = Resources.Load<Texture>("Tutorial/help_04");
                break;
            case TutorialController.Scenarios.SHELL:
                description.text = LocaleManager.instance.GetItem("shell");
                texture.mainTexture = Resources.Load<Texture>("Tutorial/help_06");
                break;
            case TutorialController.Scenarios.BOOST_WHIP:
                description.text = LocaleManager.instance.GetItem("whip");
                texture.mainTexture = Resources.Load<Texture>("Tutorial/help_07");
                break;
        }

        // For these four language codes, vertical line spacing is set to 0; every other language
        // keeps the prefab spacing.
        string appLanguage = Main.GetApplicationSystemLanguage();
        if (appLanguage == "ko" || appLanguage == "zh_s" || appLanguage == "zh_tr" || appLanguage == "jp") 
        {
            description.spacingY = 0;
        }
        
        Open();
    }

    public override void Hide() 
    {
        base.Hide();
    }

    public override void Show()
    {
        base.Show();
    }

    private void OnCloseClick(GameObject btn, bool isPressed)
    {
        if (isPressed) 
        {
            Close();
        }
    }

    /// <summary>
    /// Called after Destroy has been requested; Unity only destroys the object at the end of the
    /// frame, so the callback still runs on a live instance.
    /// </summary>
    protected override void OnClosed() 
    {
        base.OnClosed();
        if (callback != null) 
        {
            callback();
        }
    }
}
