/*
 * An empty behaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class Stub : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
