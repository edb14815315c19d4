/*
 * Holds a trigger rectangle that accepts a point until Trigger is called, and again after Reset.
 */
using UnityEngine;

[System.Serializable]
public struct SpawnState
{
    // Data

    public bool triggered;
    public Rect triggerBox;

    // Constructor

    public SpawnState(Vector2 origin, Vector2 box, Vector2 offset)
    {
        triggered = false;
        // Rect takes its corner, so half the box is subtracted: origin (0,0), offset (1,0) and box
        // (4,2) give corner (-1,-1).
        triggerBox = new Rect(origin.x + offset.x - box.x * 0.5f, origin.y + offset.y - box.y * 0.5f, box.x, box.y);
    }

    // Methods

    public Vector2 GetTriggerOrigin()
    {
        return triggerBox.center;
    }

    public bool isValid(Vector2 point)
    {
        return !triggered && triggerBox.Contains(point);
    }

    public void Trigger()
    {
        triggered = true;
    }

    public void Reset()
    {
        triggered = false;
    }
}
