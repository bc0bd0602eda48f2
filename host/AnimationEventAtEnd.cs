// Stands in for an Animator clip that ends with an animation event, which the engine stand-in does
// not play: once the clip's length has passed, the event's function is sent to the object, unless
// the Animator was removed before the clip ended.
using System.Collections;
using UnityEngine;

public class AnimationEventAtEnd : MonoBehaviour
{
    public float length;
    public string function;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(length);
        if (TryGetComponent(out Animator animator))
        {
            SendMessage(function);
        }
    }
}
