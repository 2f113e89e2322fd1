/*
 * Snapshot of a gem list for saving: one GemDataSaver per gem, in list order. The constructor
 * leaves the five counters at zero for the caller to set.
 */
using System.Collections.Generic;

public class GemListDataSaver
{
    public int runeCount;
    public int coinCount;
    public int clewCount;
    public int birdCount;
    public int timerBombCount;

    public GemListDataSaver(List <GemData> list)
    {   
        saveList = new List <GemDataSaver> ();

        foreach (GemData gem in list)
        {
            saveList.Add (new GemDataSaver (gem));
        }
    }

    public List <GemDataSaver> saveList {get; private set;}
}
