/*
 * Extension giving a random world-space point inside a BoxCollider: it samples within the scaled
 * half-size, adds the scaled centre, then rotates and moves the result by the collider's
 * transform.
 */
using System;
using UnityEngine;

public static class RandomPointWithinCollider 
{
   
   public static Vector3 RandomPointWithin ( this BoxCollider col)
    {
        Vector3 s = col.transform.lossyScale;	// collideObjectの拡大率を取得
        Vector3 half = col.size / 2;

        Vector3 size = Vector3.Scale(half, s);

        // E.g. size.x 2 and scale 3 give x in [-3, 3].
        var x = UnityEngine.Random.Range(-size.x, size.x);
        var y = UnityEngine.Random.Range(-size.y, size.y);
        var z = UnityEngine.Random.Range(-size.z, size.z);

        var localPosition = new Vector3(x, y, z) + Vector3.Scale(col.center, s);
        var rotation      = col.transform.rotation;
        // The box centre, scaled like the extents, shifts the offset from transform.position.
        var offset        = rotation * localPosition;

        var position      = col.transform.position;

        return offset + position;
    }
}
