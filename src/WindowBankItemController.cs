/*
 * Fills one shop item's icon, amount and price labels from a WindowBankItem, and keeps its id for
 * the purchase click.
 */
using System;
using UnityEngine;

public class WindowBankItemController : MonoBehaviour
{
    [SerializeField]
    UISprite icon;

    [SerializeField]
    UILabel labelAmmount;

    [SerializeField]
    UILabel labelPrice;

    public string identifier;

    /// <summary>
    /// Read by the bank window's item click handler to start the purchase.
    /// </summary>
    public string id;

    public void Initialize(WindowBankItem item)
    {
        id = item.id;
        identifier = item.identifier;
        UpdateIcon(item.identifier);
        UpdateAmmount(item.amount);
        UpdatePrice(item.price);
    }

    private void UpdateIcon(string productIdentifier)
    {
        // Each of the six sprites serves one bowpack identifier and one currency identifier; any
        // other identifier leaves the sprite the prefab already has.
        if (productIdentifier == "bowpack_1" || productIdentifier == "currency_10")
        {
            icon.spriteName = "01_300x300";
        }
        else if (productIdentifier == "bowpack_2" || productIdentifier == "currency_22")
        {
            icon.spriteName = "02_300x300";
        }
        else if (productIdentifier == "bowpack_3" || productIdentifier == "currency_45")
        {
            icon.spriteName = "03_300x300";
        }
        else if (productIdentifier == "bowpack_4" || productIdentifier == "currency_120")
        {
            icon.spriteName = "04_300x300";
        }
        else if (productIdentifier == "bowpack_5" || productIdentifier == "currency_250")
        {
            icon.spriteName = "05_300x300";
        }
        else if (productIdentifier == "bowpack_6" || productIdentifier == "currency_1500")
        {
            icon.spriteName = "06_300x300";
        }
    }

    private void UpdateAmmount(int ammount)
    {
        // The amount is shown as a plain integer with no suffix.
        labelAmmount.text = Convert.ToString(ammount);
    }

    private void UpdatePrice(string price)
    {
        labelPrice.text = price;
    }
}
