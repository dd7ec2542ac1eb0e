/*
 * Counts beam hits on a mirror; DrawLine reflects only while CanReflect holds, that is, while
 * hitCount stays below maxReflections.
 */
using UnityEngine;

public class Reflector : MonoBehaviour
{

    public int maxReflections = 5;

    int hitCount = 10;

    public void OnHit()
    {
        hitCount++;
        if (hitCount >= maxReflections)
        {
            Debug.LogWarning("Reached reflection limit " + maxReflections);
        }
    }

    public void ResetHitCount()
    {
        hitCount = 0;
    }

    public bool CanReflect()
    {
        return hitCount < maxReflections;
    }
}
