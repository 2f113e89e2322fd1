/*
 * Records which tutorial scenario ids have been passed and saves them as one comma-separated
 * string that LoadFromSave parses back.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class PlayerTutorialData
{
    public PlayerTutorialData()
    {
        passedScenarios = new List<int>();
    }

    public List<int> passedScenarios {
        get;
        private set;
    }

    public bool TestScenarioPassed(int scenario)
    {
        return passedScenarios.IndexOf(scenario) >= 0;
    }

    /// <summary>
    /// No duplicate check is made; an id passed twice appears twice in the list and in the saved
    /// string.
    /// </summary>
    public void PassScenario(int scenario)
    {
        passedScenarios.Add(scenario);
    }

    public void LoadFromSave(JToken source)
    {
        passedScenarios.Clear();
        // An empty string gives an empty list. Otherwise each comma-separated piece is parsed as
        // an integer.
        if (((string)source).Length == 0)
            return;
        string[] toks = ((string)source).Split(new char[] { ',' });
        foreach (string token in toks) {
            passedScenarios.Add(Convert.ToInt32(token));
        }
    }

    /// <summary>
    /// Example: [1, 4] builds "1,4," and is trimmed to "1,4". An empty list gives an empty string,
    /// which LoadFromSave accepts.
    /// </summary>
    public string ToJson()
    {
        string tutorial = string.Empty;
        foreach (int scenario in passedScenarios) {
            tutorial += scenario.ToString() + ",";
        }
        tutorial = tutorial.TrimEnd(new char[] { ',' });
        return tutorial;
    }
}
