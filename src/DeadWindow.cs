using UnityEngine;

public class DeadWindow : MonoBehaviour
{
    public Animator animator;

    /// <summary>
    /// Plays once when the player dies.
    /// </summary>
    public void PlayAni()
    {
        animator.SetTrigger("PlayAni");
    }
}
