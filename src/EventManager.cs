/*
 * Maps event names to delegates in two tables: parameterless actions, and CustomEvent delegates
 * that take an object array. A name must first be created with CreateActionEvent or
 * CreateCustomEvent, which store a no-op delegate. Listeners are then combined into or removed
 * from that delegate, and TriggerEvent invokes the stored chain. Listener and trigger calls for a
 * name that was never created do nothing.
 */
using UnityEngine;

public class EventManager : MonoBehaviour
{
    public delegate void CustomEvent(params object[] args);

    public static EventManager instance;

    Table<string, CustomEvent> customEvents;
    Table<string, System.Action> actionEvents;

    void Awake()
    {
        if(instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(gameObject);
        }

        customEvents = new Table<string, CustomEvent>();
        actionEvents = new Table<string, System.Action>();
    }

    public void CreateActionEvent(string name)
    {
        print(name);
        actionEvents.Add(name, () => { return; });
    }

    public void CreateCustomEvent(string name)
    {
        customEvents.Add(name, (args) => { return; });
    }

    public void AddListener(string name, System.Action listener)
    {
        System.Action action = () => { return; };

        if(actionEvents.TryGetValue(name, out action))
        {
            // Delegates are immutable, so the combined copy is written back into the table.
            action += listener;
            actionEvents[name] = action;
        }
    }

    public void AddListener(string name, CustomEvent listener)
    {
        CustomEvent action = (args) => { return; };

        if(customEvents.TryGetValue(name, out action))
        {
            action += listener;
            customEvents[name] = action;
        }
    }

    public void RemoveListener(string name, System.Action listener)
    {
        // The stored chain starts with a no-op, so removing every added listener still leaves that
        // no-op for TriggerEvent to call.
        System.Action action = () => { return; };

        if(actionEvents.TryGetValue(name, out action))
        {
            // Like AddListener, the changed copy is written back.
            action -= listener;
            actionEvents[name] = action;
        }
    }

    public void RemoveListener(string name, CustomEvent listener)
    {
        CustomEvent action = (args) => { return; };

        if(customEvents.TryGetValue(name, out action))
        {
            action -= listener;
            customEvents[name] = action;
        }
    }

    /// <summary>
    /// Given only a name, C# overload resolution picks this overload over the params one, so
    /// TriggerEvent("x") reaches the action table, never the custom table.
    /// </summary>
    public void TriggerEvent(string name)
    {
        System.Action action = () => { return; };

        if(actionEvents.TryGetValue(name, out action))
        {
            action();
        }
    }

    public void TriggerEvent(string name, params object[] args)
    {
        CustomEvent action = (arg) => { return; };

        if(customEvents.TryGetValue(name, out action))
        {
            action(args);
        }
    }
}
