/*
 * Splits a beam entering one prism edge into three coloured beams that leave from the other edges,
 * for DrawLine to spawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrismScript : InputColorRestriction
{
    public Collider2D[] edges;
    public Color inputColor;
    public Color[] outputColors;

    /// <summary>
    /// Linear search; returns -1 when the collider is not in edges.
    /// </summary>
    int GetEdgeIndex(Collider2D edge)
    {
        for (int i = 0; i < edges.Length; i++)
        {
            if (edge == edges[i])
            {
                return i;
            }
        }
        return -1;
    }

    public void GetLineDescriptionsForInputEdge(Collider2D collider, out List<LineDescription> lineDesc)
    {
        int inputIndex = GetEdgeIndex(collider);
        Debug.Log("input index: " + inputIndex);

        lineDesc = new List<LineDescription>();
        for (int i = 0; i < 3; i++)
        {
            // Outputs are the next three edges after the input, wrapping over four: input 1 gives
            // 2, 3, 0, and an unknown edge (-1) gives 0, 1, 2. Needs at least four edges and three
            // output colours.
            int outputIndex = (inputIndex + i + 1) % 4;
            Collider2D output = edges[outputIndex];
            Vector3 dir = output.transform.up;
            // Starts 0.1 units out along the edge's up vector, which is also the beam direction.
            Vector3 startPoint = output.transform.position + 0.1f * dir;
            Color color = outputColors[i];
            Debug.Log("output index 1 (" + outputIndex + "): dir = ("
                + dir.x + ", " + dir.y + ", " + dir.z
                + "), start = (" + startPoint.x + ", " + startPoint.y + ", " + startPoint.z
                + "), color = " + color);
            lineDesc.Add(new LineDescription(startPoint, dir, color));
        }
    }
}
