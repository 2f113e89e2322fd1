/*
 * Holds the buttons, balance label and item grid of one layout variant of the bank window, and
 * creates item entries from a shared prefab.
 */
using UnityEngine;

public class WindowBankView : MonoBehaviour
{
    [SerializeField]
    public GameObject closeBtn;

    [SerializeField]
    public GameObject freeBtn;

    [SerializeField]
    public GameObject authPanel;

    [SerializeField]
    public UISprite background;

    [SerializeField]
    UILabel moneyCount;

    [SerializeField]
    public UIGrid itemsGrid;

    public GameObject AddItem(WindowBankItem item)
    {
        var prefabName = "Windows/WindowBank/WindowBankItem";
        var parentObject = itemsGrid.gameObject;
        var prefab = PrefabHelper.GetPrefab(prefabName);
        // The new item is added under the grid without repositioning it, since the bank controller
        // repositions the grids later; the returned object receives the click handler.
        var itemObject = NGUITools.AddChild(parentObject, prefab);
        var itemController = itemObject.GetComponent<WindowBankItemController>();
        itemController.Initialize(item);
        return itemObject;
    }

    public void SetMoneyCountLabelText(string text)
    {
        moneyCount.text = text;
    }
}
