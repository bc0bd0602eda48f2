/*
 * Sends mouse and touch presses to 2D scene objects. On press, it raycasts under the pointer,
 * takes the hit with the highest renderer sortingOrder and stores that object's down, drag and up
 * handlers. While the button is held, it calls the drag handler every frame. On release, it calls
 * the up handler and clears all three, so each gesture stays with the object it started on.
 * Presses over UI are skipped.
 */
using UnityEngine;

public class MouseDispatcher : MonoBehaviour {

    private Ray ray;
    private Camera camera;
    private RaycastHit2D[] hits;
    private IMouseDownHandler downHandle;
    private IMouseDragHandler dragHandle;
    private IMouseUpHandler upHandle;

    void Start () {
        // Camera.main is cached once; a camera swapped in later is not seen.
        camera = Camera.main;
    }
	
	void Update () {
        if (Input.GetMouseButtonDown(0))
        {
            //不触发2D游戏元素
            if(!CustomUtil.IsPointerOverGameObject())
            {
                ray = camera.ScreenPointToRay(Input.mousePosition);
                hits = Physics2D.RaycastAll(ray.origin, ray.direction);
                if (hits.Length > 0)
                {
                    // Every object hit must have a Renderer, because the key is its sortingOrder;
                    // for orders 2 and 5, the hit with 5 wins.
                    RaycastHit2D hit = CollectionHelper.Max(hits, p => p.transform.GetComponent<Renderer>().sortingOrder);
                    downHandle = hit.transform.GetComponent<IMouseDownHandler>();
                    dragHandle = hit.transform.GetComponent<IMouseDragHandler>();
                    upHandle = hit.transform.GetComponent<IMouseUpHandler>();

                    // All three handlers come from the same top object; only the down handler is
                    // called in the press frame.
                    if (downHandle != null)
                    {
                        downHandle.OnMouseDownHandler();
                    }
                }
            }
            ray = camera.ScreenPointToRay(Input.mousePosition);
            hits = Physics2D.RaycastAll(ray.origin, ray.direction);
        }
        else if (Input.GetMouseButton(0))
        {
            if (dragHandle != null)
            {
                dragHandle.OnMouseDragHandler();
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (upHandle != null)
            {
                upHandle.OnMouseUpHandler();
            }
            // Clearing here stops a later drag or release from reaching the previous gesture's
            // object.
            downHandle = null;
            dragHandle = null;
            upHandle = null;
        }
    }
}
