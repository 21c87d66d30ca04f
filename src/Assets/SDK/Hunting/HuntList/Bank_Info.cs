/*
 * Fills a bank item's store panel from strings: description and price go into optional text
 * fields, and the sale tag is a prefab copy made on first use and destroyed again when the sale
 * text is null.
 */
using UnityEngine;

// The store panel of a bank item (currency, energy, combo, offers): text, price, icon, buy buttons, sale tag.
public class Bank_Info : MonoBehaviour
{
    public SpriteText descField;
    public SpriteText costField;
    public GameObject sampleIcon;
    public UIButton buy;
    public UIButton buy2;
    public GameObject salePrefab;
    public GameObject saleField;

    public void setDesc(string newString)
    {
        if (descField != null)
        {
            descField.Text = newString;
        }
    }

    public void setCost(string newString)
    {
        // With no cost field, the price goes onto the buy button's own label instead.
        if (costField != null)
        {
            costField.Text = newString;
        }
        else if (buy != null)
        {
            buy.Text = newString;
        }
    }

    public void setSaleText(string newString)
    {
        // Null means no sale: the tag object is removed, and a later non-null text makes a fresh
        // copy.
        if (newString == null)
        {
            if (saleField != null)
            {
                Destroy(saleField);
                saleField = null;
            }
        }
        else
        {
            if (saleField == null && salePrefab != null)
            {
                saleField = Instantiate(salePrefab) as GameObject;
                saleField.transform.parent = transform;
                saleField.transform.localPosition = Vector3.forward * -10.5f;
            }
            if (saleField != null)
            {
                saleField.GetComponentInChildren<SpriteText>().Text = newString;
            }
        }
    }
}
