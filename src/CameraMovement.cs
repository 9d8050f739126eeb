/*
 * Moves a camera between orbital views (pivot, distance, yaw, pitch) over a set duration and
 * raises OnFinish when a move completes. ResetPos snaps to a view. ChangeTarget stops any running
 * move and starts a new one from the pose held in the fields, so each move begins where the last
 * one stopped.
 */
using System;
using System.Collections;
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    private float totalSpeed = 1f;
    private float m_duration = 5f;
    private Coroutine m_moveRoutine;

    /// <summary>A rota é percorrida por estados de câmera (pivô/distância/yaw/pitch),
    /// interpolados e aplicados por CameraNavigation.ApplyView.</summary>
    private Vector3 m_fromPivot;
    private Vector3 m_toPivot;
    private float m_fromDist;
    private float m_toDist;
    private float m_fromYaw;
    private float m_toYaw;
    private float m_fromPitch;
    private float m_toPitch;

    /// <summary>Pose que a câmera está vivendo agora (a que ApplyView aplica).</summary>
    private Vector3 m_pivot;
    private float m_dist = 10f;
    private float m_yaw;
    private float m_pitch = 15f;

    public Action OnFinish;

    public void ChangeDuration(float duration)
    {
        // The 0.05 s floor keeps the per-frame step totalSpeed / m_duration finite for a zero or
        // negative slider value.
        m_duration = Mathf.Max(0.05f, duration);
    }

    public void ResetPos(CameraModel model)
    {
        m_pivot = model.Pivot;
        m_dist = model.Distance;
        m_yaw = model.Yaw;
        m_pitch = model.Pitch;
        CameraNavigation.ApplyView(transform, m_pivot, m_dist, m_yaw, m_pitch);
    }

    public void ChangeTarget(CameraModel model)
    {
        m_fromPivot = m_pivot;
        m_toPivot = model.Pivot;
        m_fromDist = m_dist;
        m_toDist = model.Distance;
        m_fromYaw = m_yaw;
        m_toYaw = model.Yaw;
        m_fromPitch = m_pitch;
        m_toPitch = model.Pitch;
        gameObject.SetActive(true);

        if (m_moveRoutine != null) StopCoroutine(m_moveRoutine);
        m_moveRoutine = StartCoroutine(Move());
    }

    public IEnumerator Move()
    {
        float t = 0f;

        while (t < 1f)
        {
            // Progress grows by frame time over duration: at 60 fps and 5 s, each frame adds about
            // 0.0033, so a move takes about 300 frames.
            t += Time.deltaTime * (totalSpeed / m_duration);

            // t can pass 1 on the last frame, so it is clamped. SmoothStep eases the start and
            // end, and LerpAngle takes yaw the short way across 0/360.
            float s = Mathf.SmoothStep(0f, 1f, Mathf.Clamp01(t));
            m_pivot = Vector3.Lerp(m_fromPivot, m_toPivot, s);
            m_dist = Mathf.Lerp(m_fromDist, m_toDist, s);
            m_yaw = Mathf.LerpAngle(m_fromYaw, m_toYaw, s);
            m_pitch = Mathf.Lerp(m_fromPitch, m_toPitch, s);
            CameraNavigation.ApplyView(transform, m_pivot, m_dist, m_yaw, m_pitch);

            yield return null;
        }

        m_moveRoutine = null;
        OnFinish?.Invoke();
    }
}
