/*
 * A MonoBehaviour whose SetAttackPosition leaves the object unchanged.
 */
using UnityEngine;
//敌人检测触发的位置
public class UIAttackPoint : MonoBehaviour 
{  
	public void SetAttackPosition(Vector3 vector)
	{

	}
}
