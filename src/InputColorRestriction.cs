/*
 * Lets a goal or prism accept only beams whose colour exactly equals lineColor.
 */
using UnityEngine;

public class InputColorRestriction : MonoBehaviour
{
    public Color lineColor;

    public bool IsValidInputColor(Color line)
    {
        return line == this.lineColor;
    }
}
