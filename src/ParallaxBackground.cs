/*
 * Moves sprite layers against a camera anchor at per-layer speeds to fake depth. Awake records
 * each layer's transform and its starting position, which later serves as an offset from the
 * camera. Reset, run on enable, places every layer at camera plus offset, resizes its sprite and
 * stores half that size. UpdateBackground then shifts layers by the anchor's movement and wraps
 * infinite layers back near the anchor once they drift too far. Reset must run before the first
 * update so lastPosition and sizes are filled.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct ParallaxLayer {
    public GameObject layer;
    public Vector2 screenScaling;
    public bool infinite;
    public Vector2 speed;

    public SpriteRenderer GetSR () { return layer.GetComponent<SpriteRenderer>(); }
}

public class ParallaxBackground : Background {
    public List<ParallaxLayer> layerInfo;

    public List<Transform> layers;
    private List<Vector2> offsets;

    private Vector2 lastPosition;
    private List<Vector2> sizes;

    private void Awake () {
        layers = new List<Transform>();
        offsets = new List<Vector2>();
        sizes = new List<Vector2>();

        for(int i = 0; i < layerInfo.Count; i++) {
            layers.Add(layerInfo[i].layer.transform);
            // The layer's world position at load is kept and later added to the camera position,
            // so it acts as a camera-relative offset.
            offsets.Add(layerInfo[i].layer.transform.position);
        }
    }

    private void OnEnable () {
        Reset();
    }

    public override void Reset () {
        //Record last position for comparisons
        lastPosition = Camera.main.transform.position;

        // Sizes are rebuilt from scratch so each Reset keeps one entry per layer, matching the
        // layers index.
        sizes.Clear();
        for(int i = 0; i < layers.Count; i++) {
            //Set layer positions to base offset values
            layers[i].position = new Vector3(lastPosition.x + offsets[i].x, lastPosition.y + offsets[i].y, layers[i].position.z);

            //Calculate layer sizes
            Vector2 size = new Vector2(0, 0);
            SpriteRenderer sr = layerInfo[i].GetSR();
            if(sr != null) {
                if(layerInfo[i].infinite) {
                    // A scrolling infinite layer gets the result of Utilities.MultipleLarger for
                    // sprite and screen width, plus one extra screen width; a non-scrolling axis
                    // keeps the sprite's own size.
                    size.x = layerInfo[i].speed.x > 0 ? Utilities.MultipleLarger(sr.size.x, Utilities.screenWidth) + Utilities.screenWidth : sr.size.x;
                    size.y = layerInfo[i].speed.y > 0 ? Utilities.MultipleLarger(sr.size.y, Utilities.screenHeight) + Utilities.screenHeight : sr.size.y;
                } else {
                    // A finite layer with a positive scaling spans that many screens, e.g. scaling
                    // 1.5 gives one and a half screen widths; otherwise the sprite size stays.
                    size.x = layerInfo[i].screenScaling.x > 0 ? Utilities.screenWidth * layerInfo[i].screenScaling.x : sr.size.x;
                    size.y = layerInfo[i].screenScaling.y > 0 ? Utilities.screenHeight * layerInfo[i].screenScaling.y : sr.size.y;
                }

                //Resize layer
                sr.size = size;
            }
            // Half sizes are stored, and a layer without a SpriteRenderer gets zero so indices
            // still line up with layers.
            sizes.Add(size / 2);
        }
    }

    public override void UpdateBackground (Vector2 anchor) {
        // Movement since the last call; layers move by delta times (1 - speed).
        Vector2 delta = anchor - lastPosition;
        for(int i = 0; i < layers.Count; i++) {
            //Calculate position
            Vector3 pos = new Vector3(layers[i].position.x + delta.x - delta.x * layerInfo[i].speed.x, layers[i].position.y + delta.y - delta.y * layerInfo[i].speed.y, layers[i].position.z);

            //Move layer if infinite
            if(layerInfo[i].infinite) {
                if(layerInfo[i].speed.x > 0) {
                    // When the layer lags farther than its half size minus half a screen, it snaps
                    // to anchor plus that margin plus its offset, hiding the seam.
                    if(Utilities.DistanceFloat(pos.x, anchor.x) > sizes[i].x - Utilities.screenHalfWidth)
                        pos.x = anchor.x + sizes[i].x - Utilities.screenHalfWidth + offsets[i].x;
                }
                if(layerInfo[i].speed.y > 0) {
                    if(Utilities.DistanceFloat(pos.y, anchor.y) > sizes[i].y - Utilities.screenHalfHeight)
                        pos.y = anchor.y + sizes[i].y - Utilities.screenHalfHeight + offsets[i].y;
                }
            }

            //Set new position
            layers[i].position = pos;
        }

        //Record last position for comparisons
        lastPosition = anchor;
    }
}
