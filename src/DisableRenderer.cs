/*
 * Hides this object's Renderer once at start while the object itself stays active.
 */
using UnityEngine;

public class DisableRenderer : MonoBehaviour
{
    void Start()
    {
        GetComponent<Renderer>().enabled = false;
    }

    void Update()
    {
    }
}
