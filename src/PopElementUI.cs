using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Grows an element past its size and settles it back (pop out), or grows it and shrinks it away to
/// nothing (pop in), on unscaled time.
/// </summary>
public class PopElementUI : MonoBehaviour {

    // Attributes 
    public bool poppingOut {
        get;
        private set;
    }
    public bool poppingIn {
        get;
        private set;
    }
    public bool poppedOut {
        get;
        private set;
    }
    public bool poppedIn {
        get;
        private set;
    }
    private RectTransform rt;
    private Vector2 originalSize;
    private Vector2 startSize;
    private Vector2 maxSize;
    /// <summary>
    /// Final size after a pop in, so a popped-in element is invisible.
    /// </summary>
    private Vector2 zeroSize = new Vector2(0, 0);

    // Speeds
    [Header("Speed")]
    public float expandDuration;
    public float shrinkDuration;

    // Configs
    [Header("Config")]
    public bool automatic;

    // Sizes
    [Header("Sizing")]
    public Vector2 startSizeMult = new Vector2(0.1f, 0.1f);
    /// <summary>
    /// Overshoot range as a multiple of the original size; each pop picks a random factor per axis
    /// within it.
    /// </summary>
    public Vector2 minSizeMult = new Vector2(1.3f, 1.3f);
    public Vector2 maxSizeMult = new Vector2(1.7f, 1.7f);

    // Sound elements
    public string popOutSound = "pop1";
    public string popInSound = "pop2";
    
    void Awake() {
        rt = GetComponent<RectTransform>();
        originalSize = rt.sizeDelta;
        // Start size comes from the size at Awake, so later size changes do not move it.
        startSize = new Vector2(originalSize.x * startSizeMult.x, originalSize.y * startSizeMult.y);
    }

    void OnEnable() {
        if(automatic) {
            // A pop cut short by a disable is dropped, so a fresh one starts.
            poppingOut = false;
            PopOut();
        }
    }

    // Restarts state
    void OnDisable () {
        // The finished flags clear on disable, so callers polling them see a fresh state on
        // re-enable.
        poppedOut = false;
        poppedIn = false;
    }

    // Timers play a key role here 
    private float timer = 0;

    // Speeds
    private Vector2 expandSpeed;
    private Vector2 shrinkSpeed;

    // The popping update
    void Update () {
            
        // Popping out routine
        if(poppingOut) {
            // Update expend duration routine
            timer += Time.unscaledDeltaTime;
            // Interpolation starts from the current size every frame, so the motion depends on the
            // speeds set in PopOut or PopIn.
            Vector2 size = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y);

            if(timer <= expandDuration) {
                
                // Expands 
                size.x = Utilities.InterpolateFloat(size.x, maxSize.x, expandSpeed.x);
                size.y = Utilities.InterpolateFloat(size.y, maxSize.y, expandSpeed.y);
            
            // Shrink the element 
            } else if (timer <= expandDuration + shrinkDuration) {
                size.x = Utilities.InterpolateFloat(size.x, originalSize.x, shrinkSpeed.x);
                size.y = Utilities.InterpolateFloat(size.y, originalSize.y, shrinkSpeed.y);
            
            // Stops 
            } else {
                // After both phases the size snaps exactly to the original, whatever the
                // interpolation reached.
                poppingOut = false;
                poppedOut = true;
                size.x = originalSize.x;
                size.y = originalSize.y;
            }

            // Update the size 
            rt.sizeDelta = size;

        // Popping in routine
        } else if(poppingIn) {
            // Update expend duration routine
            timer += Time.unscaledDeltaTime;
            Vector2 size = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y);

            if(timer <= expandDuration) {
                
                // Expands 
                size.x = Utilities.InterpolateFloat(size.x, maxSize.x, expandSpeed.x);
                size.y = Utilities.InterpolateFloat(size.y, maxSize.y, expandSpeed.y);
            
            // Shrink the element 
            } else if (timer <= expandDuration + shrinkDuration) {
                size.x = Utilities.InterpolateFloat(size.x, startSize.x, shrinkSpeed.x);
                size.y = Utilities.InterpolateFloat(size.y, startSize.y, shrinkSpeed.y);
            
            // Stops 
            } else {
                poppingIn = false;
                poppedIn = true;
                // A pop in ends at zero size, not at startSize.
                size.x = zeroSize.x;
                size.y = zeroSize.y;
            }

            // Update the size 
            rt.sizeDelta = size;
        }
    }

    // Restore the size of the element
    public void ResetSize () {
        rt.sizeDelta = originalSize;
    }

    public void ZeroSize () {
        rt.sizeDelta = zeroSize;
    }

    // Starts popping out
    public void PopOut () {
        // Avoids recall
        if(poppingOut) { return; }

        // Figures the size the element needs to achieve
        maxSize = new Vector2(
            originalSize.x * Random.Range(minSizeMult.x, maxSizeMult.x), 
            originalSize.y * Random.Range(minSizeMult.y, maxSizeMult.y)
        );

        // Sets the speed
        expandSpeed.x = (maxSize.x - startSize.x) / (expandDuration);
        expandSpeed.y = (maxSize.y - startSize.y) / (expandDuration);
        shrinkSpeed.x = (maxSize.x - originalSize.x) / (shrinkDuration);
        shrinkSpeed.y = (maxSize.y - originalSize.y) / (shrinkDuration);

        // Starts the routine, replacing a pop in still running
        poppingOut = true;
        poppingIn = false;
        timer = 0;
        // Begins from the small start size so the element visibly grows in.
        rt.sizeDelta = startSize;

        // Play a sound when the panel appears
        if(SoundManager.instance != null) {
            SoundManager.instance.PlaySound(popOutSound, Camera.main.transform.position, SoundManager.instance.GetUIVolume());
        } 

    }

    // Starts popping in
    public void PopIn () {
        // Avoids recall
        if(poppingIn) { return; }

        // Figures the size the element needs to achieve
        maxSize = new Vector2(
            originalSize.x * Random.Range(minSizeMult.x, maxSizeMult.x), 
            originalSize.y * Random.Range(minSizeMult.y, maxSizeMult.y)
        );

        // Sets the speed
        expandSpeed.x = (maxSize.x - originalSize.x) / (expandDuration);
        expandSpeed.y = (maxSize.y - originalSize.y) / (expandDuration);
        shrinkSpeed.x = (maxSize.x - startSize.x) / (shrinkDuration);
        shrinkSpeed.y = (maxSize.y - startSize.y) / (shrinkDuration);

        // Starts the routine, replacing a pop out still running
        poppingIn = true;
        poppingOut = false;
        timer = 0;
        rt.sizeDelta = originalSize;
        
        // Play a sound when the panel appears
        if(SoundManager.instance != null) {
            SoundManager.instance.PlaySound(popInSound, Camera.main.transform.position, SoundManager.instance.GetUIVolume());
        } 
    }

}
