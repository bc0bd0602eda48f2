/*
 * Shows or hides the hand object this component points to.
 */
using UnityEngine;

public class HandGuide : MonoBehaviour
{
    public GameObject hand;

    public void SetHandActive(bool active)
    {
        hand.SetActive(active);
    }
}
