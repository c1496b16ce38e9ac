/*
 * Destroys its GameObject lifetime seconds after Start, three by default.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
    public float lifetime = 3f;
    public void Start() { Destroy(gameObject, lifetime); }
}
