/*
 * Logs the object's name each time it is enabled or disabled.
 */
using UnityEngine;

public class testenable : MonoBehaviour {

    void OnEnable()
    {
        Debug.Log("===" + name + " has been enabled ===");
    }

    void OnDisable()
    {
        Debug.Log("===" + name + " has been disabled ===");
    }
}
