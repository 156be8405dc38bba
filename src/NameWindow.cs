/*
 * Name window: PlayAni fires the animator's PlayAni trigger, and StopAni hides the object.
 */
using UnityEngine;

public class NameWindow : MonoBehaviour
{
    public Animator animator;

    public void PlayAni()
    {
        animator.SetTrigger("PlayAni");
    }

    public void StopAni()
    {
        gameObject.SetActive(false);
    }
}
