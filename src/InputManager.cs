/*
 * Routes multi-touch input to ButtonUI controls, binding each new finger to the button under it
 * and driving that button through its lifecycle every frame. Update checks at most maxTouch
 * touches for newly begun ones, then for each bound button looks up its finger: dragging past the
 * end radius calls onEnd, lifting calls onFinish, and otherwise onTick receives the position.
 * Finished or lost buttons are collected and removed after the loop. GetNearestButton and
 * GetTopmostButton use a UI raycast to decide which button, if any, a screen point starts.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;
using System.Collections.Generic;

public class InputManager : MonoBehaviour
{
    public static InputManager instance;

    // Currently being tapped buttons.
    private List<ButtonUI> usedButtons;

    // List of buttons that are marked as done in the current frame.
    private List<ButtonUI> markedToRemove;

    // Maximum number of touches the game will consider.
    public int maxTouch = 2;

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Unlike GameManager, this singleton is not kept across scene loads.
            Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        usedButtons = new List<ButtonUI>();
        markedToRemove = new List<ButtonUI>();
    }

    // Update is called once per frame
    void Update()
    {
        // Searching for new touches.
        int max = Mathf.Min(Input.touchCount, maxTouch);
        // Only touch indices below maxTouch are examined, so with maxTouch 2 a third finger never
        // starts a button.
        for (int i = 0; i < max; i++)
        {
            Touch touch = Input.GetTouch(i);
            if (touch.phase == TouchPhase.Began)
            {
                ButtonUI button = GetNearestButton(touch.position);
                // A finger already bound to a button cannot start another; the button stores the
                // finger ID used to find its touch in later frames.
                if (button != null &&
                    usedButtons.Find( (x) => { return x.touchID == touch.fingerId; }) == null)
                {
                    button.SetTouchID(touch.fingerId);
                    usedButtons.Add(button);
                    button.onStart();
                }
            }
        }

        // Updating current buttons.
        foreach (ButtonUI button in usedButtons)
        {
            Touch touch = new Touch();
            // Fills touch only when a touch with that finger ID is still present.
            if (Utilities.GetTouchByID(button.touchID, ref touch))
            {
                float distance = Vector2.Distance(touch.position, button.transform.position);
                // A negative end radius disables the drag-out check; when both apply in one frame,
                // leaving the radius wins over lifting the finger.
                float endRadius = button.GetEndRadius();
                // Button has reached the end.
                if (endRadius >= 0 && distance > endRadius)
                {
                    button.onEnd();
                    button.Reset();

                    markedToRemove.Add(button);
                }
                // Button has finished.
                else if (touch.phase == TouchPhase.Ended)
                {
                    button.onFinish();
                    button.Reset();

                    markedToRemove.Add(button);
                }
                // Button continues.
                else
                {
                    button.onTick(touch.position);
                }
            }
            else
            {
                // The finger vanished without an Ended phase, so the button is reset with no
                // callback.
                button.Reset();
                markedToRemove.Add(button);
            }
        }

        // Removed buttons in the current frame.
        foreach (ButtonUI button in markedToRemove)
        {
            // Removal happens after the loop because changing usedButtons inside its foreach would
            // throw.
            usedButtons.Remove(button);
        }

        // Reset button list so it can be used again.
        markedToRemove.Clear();
    }

    /// <summary>
    /// Get a button that is in the position and possibility check if we're inside start radius.
    /// </summary>
    /// <param name="position"></param>
    /// <param name="checkRadius"></param>
    /// <returns></returns>
    public ButtonUI GetNearestButton(Vector2 position, bool checkRadius = true)
    {
        ButtonUI nearest = GetTopmostButton(position);
        // Disabled or inactive buttons never start a touch.
        if (nearest == null || nearest.isDisabled || !nearest.gameObject.activeInHierarchy)
            return null;

        if (checkRadius)
        {
            // A negative startRadius means the point must fall inside the button's RectTransform;
            // otherwise it must lie within startRadius of the transform position, compared
            // directly with the screen point.
            if (nearest.startRadius < 0)
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(nearest.transform as RectTransform, position))
                    return nearest;
                return null;
            }
            else if (Vector2.Distance(position, nearest.transform.position) <= nearest.startRadius)
                return nearest;
            return null;
        }
        return nearest;
    }

    /// <summary>
    /// Get a topmost button in the specified position.
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public ButtonUI GetTopmostButton(Vector2 position)
    {
        // RaycastAll sorts hits with the frontmost first.
        PointerEventData pointerData = new PointerEventData(EventSystem.current) { pointerId = -1, position = position };
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, results);

        if (results.Count > 0)
        {
            ButtonUI button = null; int i = 0;
            for(; i < results.Count; i++)
            {
                button = results[i].gameObject.GetComponent<ButtonUI>();
                if (button != null)
                    break;
            }

            if (button != null)
            {
                // Button being topmost means button can have childrens, and that i == 0 or the parent of a button means,
                // the top button is directly related to the button being seached.
                if (i > 0)
                {
                    // For example a child label lying over the button still counts, while an
                    // unrelated panel in front returns null.
                    if (results[0].gameObject.transform.parent == button.transform ||
                        (button.transform.parent == results[0].gameObject.transform))
                        return button;
                    return null;
                }
                return button;
            }
        }
        return null;
    }
}
