using UnityEngine;

/// <summary>
/// Where enemies hit the player; it moves to the position of the form that is shown.
/// </summary>
public class AttackPoint : MonoBehaviour
{
    public void SetAttackPoint(Transform point)
    {
        transform.position = point.position;
    }
}
