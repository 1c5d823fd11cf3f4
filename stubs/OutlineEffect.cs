// Stand-in for the outline image effect (outside code that is not to be had here): a component on
// the camera that keeps the renderers to outline and the line's look. It draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class OutlineEffect : MonoBehaviour
{
    public float lineIntensity;
    public float lineThickness;
    public List<Renderer> outlineRenderers = new List<Renderer>();
}
