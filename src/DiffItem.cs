/*
 * With anotherSprite set, passing true swaps in that sprite and shows the item, while false
 * changes nothing; without it, the item is shown only for false.
 */
using UnityEngine;

public class DiffItem : MonoBehaviour
{
    public UnityEngine.UI.Image image;
    public Sprite anotherSprite;

    public void SetIsAnother(bool isAnother)
    {
        if (anotherSprite != null)
        {
            if (isAnother)
            {
                image.sprite = anotherSprite;
                gameObject.SetActive(true);
            }
        }
        else
        {
            gameObject.SetActive(!isAnother);
        }
    }
}
