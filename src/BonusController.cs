using UnityEngine;

/// <summary>
/// The reward: its cutscene plays at success, and end is set once the cutscene's length has
/// passed, which lets GameManager show the bonus window.
/// </summary>
public class BonusController : MonoBehaviour
{
    public Animator animator;
    public float cgLength = 20;
    [System.NonSerialized]
    public bool end;

    public void PlayCG()
    {
        animator.SetTrigger("PlayCG");
        Invoke("OnCGEnd", cgLength);
    }

    public void OnCGEnd()
    {
        end = true;
    }
}
