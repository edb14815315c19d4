using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gathers every PopupUI under it and shows or hides them by shared id, keeping a list of active
/// ids.
/// </summary>
public class PopupRootUI : MonoBehaviour {

    // Attributes
    public List<PopupUI> popups;
    public List<string> active;

    void Awake() {
        // Passing true also finds inactive children; the list is appended to, so entries set in
        // the inspector are kept.
        PopupUI[] children = GetComponentsInChildren<PopupUI>(true);
        for(int i = 0; i < children.Length; i++) {
            popups.Add(children[i]);
        }
        active = new List<string>();
        HideAll();
    }

    public bool isActive (string id) {
        return active.Contains(id);
    }

    // Activates all popups with a given ID
    public void ShowPopup (string id) {
        // The id "NONE", in any case, is a no-op.
        if(id.ToUpper() == "NONE") { return; }
        bool wasInActive = false;
        for(int i = 0; i < popups.Count; i++) {
            if(popups[i].popupID == id) {
                popups[i].gameObject.SetActive(true);
                // Several popups can share an id; it is recorded once, even over repeated calls.
                if(!wasInActive && !isActive(id)) {
                    active.Add(id);
                    wasInActive = true;
                }
            }
        }
    }

    // Deactivates all popups with a given ID
    public void HidePopup (string id) {
        if(id.ToUpper() == "NONE") { return; }
        bool wasInActive = false;
        for(int i = 0; i < popups.Count; i++) {
            if(popups[i].popupID == id) {
                popups[i].gameObject.SetActive(false);
                if(!wasInActive) {
                    // ShowPopup lists an id once, so removing one entry clears it.
                    active.Remove(id);
                    wasInActive = true;
                }
            }
        }
    }

    // Deactivates all popus
    public void HideAll () {
        for(int i = 0; i < popups.Count; i++) {
            // The active list is not cleared here.
            popups[i].gameObject.SetActive(false);
        }
    }
}
