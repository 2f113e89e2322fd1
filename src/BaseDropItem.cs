/// <summary>
/// One thing a drop gives: money, lives, a boost or a buff. UserData.ApplyDrop tells them apart by
/// their class.
/// </summary>
[System.Serializable]
public abstract class BaseDropItem
{
}
