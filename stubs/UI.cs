// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems): Image and Text as raycast
// targets, and an EventSystem that lists the active ones under a point, front-most first.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public int pointerId;
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : MonoBehaviour
    {
        // The active EventSystem of the scene.
        public static EventSystem current => FindObjectOfType<EventSystem>();

        // Later in the hierarchy is in front, so the list is built back to front and reversed.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            List<RaycastResult> hits = new List<RaycastResult>();
            foreach (UI.Graphic g in Host.ActiveComponents<UI.Graphic>())
                if (g.enabled && g.raycastTarget && g.rectTransform != null && g.rectTransform.worldRect.Contains(eventData.position))
                    hits.Add(new RaycastResult { gameObject = g.gameObject });
            hits.Reverse();
            raycastResults.AddRange(hits);
        }
    }
}
