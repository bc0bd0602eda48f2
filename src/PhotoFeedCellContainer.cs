/*
 * A fixed slot in the grid that holds at most one PhotoFeedCell. Assigning Element detaches and
 * deactivates the previous cell and parents and activates the new one, so the list's reuse pool
 * only ever holds detached, inactive cells.
 */
using UnityEngine;

public class PhotoFeedCellContainer : MonoBehaviour
{
    private PhotoFeedCell element;

    public PhotoFeedCell Element
    {
        get { return element; }

        set
        {
            if (element == value)
            {
                return;
            }

            if (element != null)
            {
                element.gameObject.transform.SetParent(null);
                // active false before adding event to pool
                element.gameObject.SetActive(false);
            }

            element = value;

            if (element != null)
            {
                element.gameObject.transform.SetParent(this.transform);
                element.gameObject.SetActive(true);
            }
        }
    }
}
