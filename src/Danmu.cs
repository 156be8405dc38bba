using UnityEngine;

/// <summary>
/// The scrolling comments over the run.
/// </summary>
public class Danmu : MonoBehaviour
{
    public void DanMuToggle(bool show)
    {
        gameObject.SetActive(show);
    }
}
