/*
 * A scenery piece holding its sprite renderer and, for ground tiles, the prefab index used to pool
 * it.
 */
using UnityEngine;

public class ItemBase : MonoBehaviour
{
    public SpriteRenderer sr;
    [System.NonSerialized]
    public int index;
}
