/*
 * Serializable store entry with its currency, amount, price, type, drops and identifier, on top of
 * the shared title and id.
 */
using UnityEngine;


[System.Serializable]
public class BankLibItem : BaseLibItem			//store item
{
	[SerializeField]
	public int			currency 	= 0;
	[SerializeField]
	public int			amount 		= 0;
	[SerializeField]
	public float		price 		= 0f;
	
	[SerializeField]
	public string		type;
	
	[SerializeField]
	public Drops		drops 		= null;
	
	[SerializeField]
	public string identifier;
}
