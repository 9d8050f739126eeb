using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Navegação orbital da câmera: a vista é definida por pivô, distância, yaw e pitch (sem roll).
/// Botão esquerdo = Orbit, botão direito = Pan, botão do meio (ou esquerdo + Shift) = Dolly;
/// a roda do mouse dá passos de zoom.
/// </summary>
public class CameraNavigation : MonoBehaviour
{
	[Header("Mesmos valores do Delphi")]
	public float OrbitDegPerPixel = 0.4f;
	public float WheelFactor = 1.1f;
	public float MinDistance = 0.5f;
	public float MaxDistance = 300f;
	public float MaxPitch = 85f;
	public float PanFactor = 1f;
	public PanSpeedMode PanMode = PanSpeedMode.Fixa;
	public float PanReferenceDistance = 20f;
	public ZoomMode WheelMode = ZoomMode.AvancarLivre;
	public float FlyStep = 1f;
	public Vector3 Pivot = Vector3.zero;
	public float Distance = 10f;
	public float Yaw;
	public float Pitch = 15f;

	/// <summary>Log do Pan: fov, viewportH, distância e metros por pixel. Ligue no Inspector.</summary>
	public bool DebugPan = false;

	private Vector3 m_lastMouse;
	private bool m_dragging;
	private Camera m_camera;
	private bool m_cameraLookedUp;

	/// <summary>
	/// The camera is looked up only once, and a null result is cached too. Pan then falls back to a
	/// 60 degree fov and the screen height.
	/// </summary>
	private Camera GetCam()
	{
		if (!m_cameraLookedUp)
		{
			// this can be a child camera in vr rigs, just take first we find.
			m_cameraLookedUp = true;
			m_camera = GetComponent<Camera>();

			if (m_camera == null) {
				m_camera = GetComponentInChildren<Camera>();
			}
		}

		return m_camera;
	}

	#region CORE: vista, gestos e foco

	/// <summary>
	/// Coloca a câmera na vista definida: pivô/distância/yaw/pitch, sem roll.
	/// Estática para poder servir também às transições entre vistas.
	/// </summary>
	public static void ApplyView(Transform t, Vector3 pivot, float distance, float yaw, float pitch)
	{
		Quaternion rotation = Quaternion.Euler(pitch, yaw, 0f);
		t.rotation = rotation;
		// The camera sits distance units behind the pivot on its own back axis. With yaw 0, pitch
		// 0 and distance 10 it lands at pivot + (0, 0, -10), facing the pivot.
		t.position = pivot + rotation * new Vector3(0f, 0f, -distance);
	}

	/// <summary>
	/// Fixa pivô/distância/yaw/pitch (com distância e pitch limitados) e coloca a câmera na vista.
	/// </summary>
	public void SetView(Vector3 pivot, float distance, float yaw, float pitch)
	{
		Pivot = pivot;
		// Limited to MinDistance..MaxDistance, which is 0.5..300 by default.
		Distance = Mathf.Clamp(distance, MinDistance, MaxDistance);
		// Yaw wraps into 0..360, e.g. -30 becomes 330. Pitch stops at ±MaxPitch, so the view never
		// points straight up or down.
		Yaw = Mathf.Repeat(yaw, 360f);
		Pitch = Mathf.Clamp(pitch, -MaxPitch, MaxPitch);
		ApplyView(transform, Pivot, Distance, Yaw, Pitch);
	}

	/// <summary>Aplica a vista (JSON) do modelo.</summary>
	public void SetView(CameraModel model)
	{
		SetView(model.Pivot, model.Distance, model.Yaw, model.Pitch);
	}

	/// <summary>Foto da vista atual no modelo (salvar o JSON).</summary>
	public void GetView(CameraModel model)
	{
		model.Pivot = Pivot;
		model.Distance = Distance;
		model.Yaw = Yaw;
		model.Pitch = Pitch;
		model.Position = transform.position;
		model.Angle = transform.eulerAngles;
	}

	/// <summary>
	/// Deriva (pivô, distância, yaw, pitch) de uma pose livre (posição+ângulo): o pivô é o ponto
	/// que está defaultDistance à frente da câmera na direção em que ela olha.
	/// </summary>
	public static void ViewFromTransform(Vector3 position, Vector3 eulerAngles, float defaultDistance,
		out Vector3 pivot, out float distance, out float yaw, out float pitch)
	{
		Quaternion rotation = Quaternion.Euler(eulerAngles);
		// The pivot lies along the pose's forward axis. A camera at the origin with no rotation
		// and a distance of 20 gets pivot (0, 0, 20).
		pivot = position + rotation * new Vector3(0f, 0f, defaultDistance);
		distance = defaultDistance;
		yaw = eulerAngles.y;
		// normaliza o pitch para a faixa -180..180
		pitch = eulerAngles.x;
		// Euler x arrives as 0..360, so 350 becomes -10 and fits the ±MaxPitch clamp.
		if (pitch > 180f) pitch -= 360f;
	}

	/// <summary>Recalcula a vista a partir da pose atual, mantendo a câmera onde está.</summary>
	public void Reset()
	{
		// Keeps the current distance as the pivot depth, never less than MinDistance.
		ViewFromTransform(transform.position, transform.eulerAngles, Mathf.Max(Distance, MinDistance),
			out Vector3 pivot, out float distance, out float yaw, out float pitch);
		SetView(pivot, distance, yaw, pitch);
	}

	void Start()
	{
		// Applies clamped values without writing them back to the fields.
		ApplyView(transform, Pivot, Mathf.Clamp(Distance, MinDistance, MaxDistance), Yaw, Mathf.Clamp(Pitch, -MaxPitch, MaxPitch));
	}

	public void Orbit(float pitchDelta, float yawDelta)
	{
		SetView(Pivot, Distance, Yaw + yawDelta, Pitch + pitchDelta);
	}

	/// <summary>
	/// Translada pivô e câmera no plano da vista; metros por pixel saem do fov, da altura do
	/// viewport e da distância escolhida por PanMode.
	/// </summary>
	public void Pan(float dxPixels, float dyPixels)
	{
		Camera cam = GetCam();
		float fov = cam != null ? cam.fieldOfView : 60f;
		float viewportHeight = cam != null ? Mathf.Max(1, cam.pixelHeight) : Mathf.Max(1, Screen.height);
		float reference = Mathf.Max(0.0001f, PanReferenceDistance);
		float panDistance;

		switch (PanMode) {
			case PanSpeedMode.RaizDaDistancia:
				// Geometric mean of distance and reference, e.g. distance 80 and reference 20 give
				// 40.
				panDistance = Mathf.Sqrt(Mathf.Max(0f, Distance) * reference);
				break;
			case PanSpeedMode.Fixa:
				panDistance = reference;
				break;
			default:
				panDistance = Distance;
				break;
		}

		// View height at panDistance divided by pixel rows. With fov 60, distance 20 and 1080 px,
		// that is 2*20*tan(30°)/1080 ≈ 0.0214 per pixel.
		float metersPerPixel = 2f * panDistance * Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad) / viewportHeight * PanFactor;

		if (DebugPan) {
			Debug.Log(string.Format("Pan: fov={0:0.0} viewportH={1} screenH={2} dist={3:0.00} dpan={4:0.00} modo={5} m/px={6:0.0000}",
				fov, cam != null ? cam.pixelHeight : -1, Screen.height, Distance, panDistance, PanMode, metersPerPixel));
		}

		// Negative right makes the scene follow the cursor horizontally. The caller has already
		// flipped the vertical delta.
		Vector3 offset = (-transform.right * dxPixels + transform.up * dyPixels) * metersPerPixel;
		SetView(Pivot + offset, Distance, Yaw, Pitch);
	}

	public void Dolly(float factor)
	{
		// Zero or negative factors are ignored, since they would zero or invert the distance.
		if (factor <= 0f) return;
		SetView(Pivot, Distance * factor, Yaw, Pitch);
	}

	/// <summary>Avança pivô e câmera juntos na direção do olhar.</summary>
	public void MoveForward(float meters)
	{
		if (meters == 0f) return;
		// Pivot and camera move together, so the distance stays the same and no distance clamp
		// stops the motion.
		SetView(Pivot + transform.forward * meters, Distance, Yaw, Pitch);
	}

	public void ZoomSteps(float clicks)
	{
		if (clicks == 0f) return;

		if (WheelMode == ZoomMode.AvancarLivre) {
			MoveForward(clicks * FlyStep);
			return;
		}

		// Each click divides the distance by WheelFactor, e.g. 10 becomes about 9.09 at 1.1.
		Dolly(Mathf.Pow(WheelFactor, -clicks));
	}

	public void ZoomIn()
	{
		ZoomSteps(1f);
	}

	public void ZoomOut()
	{
		ZoomSteps(-1f);
	}

	/// <summary>Põe o pivô no alvo; opcionalmente ajusta a distância ao tamanho do renderer.</summary>
	public void FocusOn(Transform target, bool adjustDistance)
	{
		if (target == null) return;

		float distance = Distance;
		if (adjustDistance) {
			Renderer renderer = target.GetComponentInChildren<Renderer>();
			if (renderer != null) {
				// 2.5 times the bounds' half-diagonal, e.g. extents of length 2 give a distance of
				// 5.
				distance = Mathf.Max(MinDistance, renderer.bounds.extents.magnitude * 2.5f);
			}
		}

		SetView(target.position, distance, Yaw, Pitch);
	}

	#endregion

	#region CORE: entradas (arrasto, roda)

	private static bool PointerOverUI(int pointerId)
	{
		if (EventSystem.current == null) return false;
		return EventSystem.current.IsPointerOverGameObject(pointerId);
	}

	private static bool AnyPointerOverUI()
	{
		// -1, -2 and -3 are the event system's ids for the left, right and middle mouse buttons.
		return PointerOverUI(-1) || PointerOverUI(-2) || PointerOverUI(-3);
	}

	// Um frame de mouse: decide o gesto pelos botões segurados e aplica o delta arrastado;
	// depois trata a roda.
	public void UpdateCamera()
	{
		Vector3 mouse = Input.mousePosition;
		bool left = Input.GetMouseButton(0);
		bool right = Input.GetMouseButton(1);
		bool middle = Input.GetMouseButton(2);
		bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

		// Releasing all buttons ends the drag. The wheel below is still handled this frame.
		if (!(left | right | middle)) {
			m_dragging = false;
		} else if (!m_dragging) {
			// não arrasta quem começou em cima da UI
			if (AnyPointerOverUI()) return;
			m_dragging = true;
			// The first pressed frame only records the position, so the drag does not jump.
			m_lastMouse = mouse;
		} else {
			float dx = mouse.x - m_lastMouse.x;
			// Screen y grows upward, so dragging down gives a positive dyUp.
			float dyUp = -(mouse.y - m_lastMouse.y);
			m_lastMouse = mouse;

			if (dx != 0f || dyUp != 0f) {
				// & binds tighter than ||, so this means middle, or left with Shift. It is checked
				// before plain left, so Shift+left dollies instead of orbiting.
				if (middle || left & shift) {
					if (WheelMode == ZoomMode.AvancarLivre) {
						MoveForward(-dyUp * FlyStep * 0.1f);
					} else {
						// Distance scales by 1.01 per pixel, e.g. 10 pixels down gives about 1.105
						// times the distance.
						Dolly(Mathf.Pow(1.01f, dyUp));
					}
				} else if (left) {
					// At 0.4 degrees per pixel, dragging down 10 pixels raises pitch by 4 degrees.
					Orbit(dyUp * OrbitDegPerPixel, -dx * OrbitDegPerPixel);
				} else if (right) {
					Pan(dx, dyUp);
				}
			}
		}

		float wheel = Input.GetAxis("Mouse ScrollWheel");
		if (wheel != 0f && !AnyPointerOverUI()) {
			// Scaled by 10, so a wheel value of 0.1 becomes one zoom step.
			ZoomSteps(wheel * 10f);
		}
	}

	#endregion
}
