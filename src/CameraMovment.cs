/*
 * Moves its transform linearly from the current position and Euler angles to a target pose over
 * m_duration seconds, then raises OnFinish. A new ChangeTarget stops the running move first.
 */
using UnityEngine;
using System;
using System.Collections;

public class CameraMovment : MonoBehaviour
{
	private float totalSpeed = 1f;
	private float m_duration;
	private Vector3 targetRotation;
	private Vector3 targetPosition;
	private Coroutine m_moveRoutine;

	public Action OnFinish;


	public void ChangeDuration(float duration)
	{
		m_duration = duration;
	}

	public void ResetPos(Vector3 pos, Vector3 rotation)
	{
		transform.position = pos;
		transform.eulerAngles = rotation;
	}

	public void ChangeTarget(Vector3 pos, Vector3 rotation)
	{
		targetRotation = rotation;
		targetPosition = pos;

		gameObject.SetActive(true);

		if (m_moveRoutine != null) StopCoroutine(m_moveRoutine);
		m_moveRoutine = StartCoroutine(Move());
	}

	public IEnumerator Move()
	{
		Vector3 startPosition = transform.position;
		Vector3 startRotation = transform.eulerAngles;

		float t = 0f;

		while (t < 1f)
		{
			// t is not clamped here, but Vector3.Lerp and Mathf.LerpAngle clamp it, so the last
			// frame lands exactly on the target.
			t += Time.deltaTime * (totalSpeed / m_duration);

			transform.position = Vector3.Lerp(startPosition, targetPosition, t);

			// Each Euler axis is interpolated on its own, along its shortest angular path.
			float x = Mathf.LerpAngle(startRotation.x, targetRotation.x, t);
			float y = Mathf.LerpAngle(startRotation.y, targetRotation.y, t);
			float z = Mathf.LerpAngle(startRotation.z, targetRotation.z, t);
			transform.eulerAngles = new Vector3(x, y, z);

			yield return null;
		}

		m_moveRoutine = null;
		OnFinish?.Invoke();
	}
}
