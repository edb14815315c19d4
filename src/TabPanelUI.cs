using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one tab object at a time, chosen by its id; tabIDs and tabs are parallel lists.
/// </summary>
public class TabPanelUI : MonoBehaviour {

    // Tabs
    [Header("Tabs")]
    public List<string> tabIDs;
    public List<GameObject> tabs;
    public string defaultTab;

    public string currentTab {
        get;
        private set;
    }

    void Start() {
        SwitchTo(defaultTab);
    }

    // Activates the tab with the given id and hides the others
    public void SwitchTo (string id) {
        int index = tabIDs.IndexOf(id);
        // An unknown id changes nothing
        if(index < 0) { return; }
        for(int i = 0; i < tabs.Count; i++) {
            tabs[i].SetActive(i == index);
        }
        currentTab = id;
    }

}
