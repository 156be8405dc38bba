using UnityEngine;

/// <summary>
/// The intro between the title and the run; GameManager hides it one second after it closes.
/// </summary>
public class CGWindow : MonoBehaviour
{
    public Animator animator;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        animator.SetTrigger("Close");
    }
}
