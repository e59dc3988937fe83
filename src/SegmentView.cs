/*
 * Holds a single public connection ID on a scene object.
 */
using UnityEngine;

public class SegmentView : MonoBehaviour {
    public int connectionID;
}
