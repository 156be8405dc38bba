/*
 * Moves a test object from pointStart to pointEnd over time seconds once Action is called,
 * interpolating linearly from the recorded start time.
 */
using UnityEngine;

public class MoveTest : MonoBehaviour {

	public GameObject m_testObj;

	public Transform pointStart;

	public Transform pointEnd;

	public float time;

	private float distance;

	private float moveSpeed;

	private float startTime;

	private float fraction;

	public bool action;

	public void Action()
	{
		distance = Vector3.Distance(pointStart.position, pointEnd.position);
		moveSpeed = distance / time;

		startTime = Time.time;

		action = true;
	}

	// Use this for initialization
	void Start () {

		m_testObj.transform.position = pointStart.transform.position;
	}
	
	// Update is called once per frame
	void Update () {

		if (!action)
		{
			return;
		}

		// Because moveSpeed / distance equals 1 / time, fraction is elapsed / time. With time 2 it
		// is 0.5 after one second, and Lerp clamps it so the object stays at the end point
		// afterwards.
		fraction = (Time.time - startTime) * moveSpeed / distance;

		m_testObj.transform.position = Vector3.Lerp(pointStart.position, pointEnd.position, fraction);
	}
}
