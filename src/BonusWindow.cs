/*
 * Shows its game object, plays the named sounds "Shake1", "Shake2" and "Drop" through
 * SoundController, and restarts by reloading a scene.
 */
using UnityEngine;

public class BonusWindow : MonoBehaviour
{
    public Animator animator;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Shake1()
    {
        SoundController.PlaySound("Shake1");
    }

    public void Shake2()
    {
        SoundController.PlaySound("Shake2");
    }

    public void Drop()
    {
        SoundController.PlaySound("Drop");
    }

    public void ResetScene()
    {
        // Index 0 is the first scene in the build list, loaded in place of the current scene.
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }
}
