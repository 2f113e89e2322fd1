/// <summary>
/// A gem colour. Only its id is read; gems, shells and goals refer to colours by id.
/// </summary>
[System.Serializable]
public class ColorLibItem : BaseLibItem
{
}
