/*
 * Switches to the scene named "Menu" as soon as this object starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneImmediatly : MonoBehaviour
{
    void Start()
    {
        SceneManager.LoadScene("Menu");
    }
}
