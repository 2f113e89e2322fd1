/*
 * Holds one news entry, filled from a JSON token in the constructor and exposed as public fields.
 */
using Newtonsoft.Json.Linq;

public class NewsData 
{
    public int id;
    public string title;
    public string description;
    public string buttonTitle;
    public string target;
    public string targetID;
    public string link;
    public bool socialOnly;

    public string pictureURL;

    public NewsData(JToken token)
    {
        id = (int)token["id"];
        // A missing string key leaves its field null.
        title = (string)token["title"];
        description = (string)token["description"];
        buttonTitle = (string)token["button_title"];
        target = (string)token["target"];
        targetID = (string)token["target_id"];
        link = (string)token["link"];
        // This is true only when "only_social" is exactly "yes"; a missing key or any other value
        // gives false.
        socialOnly = (string)token["only_social"] == "yes";

        pictureURL = (string)token["picture"];
    }

}
