using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VLB;

/// <summary>
/// The program's scene, built in code as the engine would load it, and the user's actions on it:
/// one text line each, standing in for the screen and the mouse.
/// </summary>
public class ExampleScene
{
    public GameObject Root;
    public VisualizerGlobals VisualizerGlobals;
    public GameManager GameManager;
    public UDPReceive UDPReceive;
    public SaveController SaveController;
    public VisualizerUIController FogUI;
    public Slider FogSlider;
    public Slider SpeedSlider;
    public zenvivel.Toggle TourToggle;
    public zenvivel.Toggle LoopToggle;
    public TextMeshProUGUI SpeedLabel;
    public CameraABUIController TourUI;
    public GameObject OptionsPanel;
    public AlwaysOnTop AlwaysOnTop;
    public GameUIController GameUI;
    public CameraBehaviour[] Viewpoints = new CameraBehaviour[3];
    public CamerasController CamerasController;
    public CameraMovement TourCamera;
    public CameraABController Tour;

    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    // Mouse and keyboard changes still to apply, one per frame.
    private readonly Queue<Action> m_input = new Queue<Action>();

    /// <summary>True while a drag or a wheel turn is still being played.</summary>
    public bool Busy { get { return m_input.Count > 0; } }

    /// <summary>
    /// Builds every object under an inactive root. SaveController comes first, so the singleton is
    /// found by the Awake calls that ask for it.
    /// </summary>
    public static ExampleScene Build()
    {
        ExampleScene s = new ExampleScene();
        s.Root = new GameObject("Visualizer");
        // The root stays inactive until Activate, so no Awake or OnEnable runs before every
        // reference below has been set.
        s.Root.SetActive(false);

        s.SaveController = Child(s.Root, "SaveController").AddComponent<SaveController>();

        GameObject main = Child(s.Root, "GameManager");
        s.VisualizerGlobals = main.AddComponent<VisualizerGlobals>();
        s.GameManager = main.AddComponent<GameManager>();
        s.UDPReceive = main.AddComponent<UDPReceive>();

        // UI
        GameObject canvas = Child(s.Root, "Canvas");
        GameObject fog = Child(canvas, "Fog");
        s.FogUI = fog.AddComponent<VisualizerUIController>();
        s.FogSlider = NewSlider(fog, "FogSlider", 0, 2);

        GameObject tourUI = Child(canvas, "CameraAB");
        s.TourUI = tourUI.AddComponent<CameraABUIController>();
        s.SpeedSlider = NewSlider(tourUI, "LoopTimeSlider", 1, 30);
        s.TourToggle = Child(tourUI, "StartStop").AddComponent<zenvivel.Toggle>();
        s.LoopToggle = Child(tourUI, "Loop").AddComponent<zenvivel.Toggle>();
        s.SpeedLabel = Child(tourUI, "LoopTimeLabel").AddComponent<TextMeshProUGUI>();

        s.OptionsPanel = Child(canvas, "Options");
        s.OptionsPanel.SetActive(false);
        GameObject gameUI = Child(canvas, "GameUI");
        s.AlwaysOnTop = gameUI.AddComponent<AlwaysOnTop>();
        s.GameUI = gameUI.AddComponent<GameUIController>();

        // Viewpoints 1 to 3: 1 is Manual and first selected, 2 is A, 3 is B.
        GameObject cameras = Child(s.Root, "Cameras");
        s.CamerasController = cameras.AddComponent<CamerasController>();
        for (int i = 0; i < 3; i++)
        {
            GameObject go = Child(cameras, "Camera" + (i + 1));
            go.tag = "MainCamera";
            go.AddComponent<Camera>();
            go.AddComponent<CameraNavigation>();
            CameraBehaviour cb = go.AddComponent<CameraBehaviour>();
            cb.DefaultValues = new CameraModel
            {
                Camera = (Enums.Camera)i,
                Type = (Enums.CameraType)i,
                FirstSelected = i == 0,
            };
            s.Viewpoints[i] = cb;
        }

        // The tour
        GameObject tour = Child(s.Root, "CameraAB");
        s.Tour = tour.AddComponent<CameraABController>();
        GameObject tourCamera = Child(tour, "TourCamera");
        tourCamera.AddComponent<Camera>();
        s.TourCamera = tourCamera.AddComponent<CameraMovement>();
        // Off in its own right, so it stays inactive even after Activate turns the root on.
        tourCamera.SetActive(false);

        List<CameraBehaviour> viewpoints = s.Viewpoints.ToList();
        // Field names must match the declared ones exactly, spelling included, or Set throws
        // MissingFieldException.
        Set(s.GameManager, "m_visualizerUIController", s.FogUI);
        Set(s.GameManager, "m_vg", s.VisualizerGlobals);
        s.UDPReceive.gameManager = s.GameManager;
        Set(s.SaveController, "m_cameraController", s.CamerasController);
        Set(s.SaveController, "m_cameraABController", s.Tour);
        Set(s.SaveController, "m_fogSlider", s.FogSlider);
        Set(s.FogUI, "m_sliderFog", s.FogSlider);
        Set(s.TourUI, "m_sliderSpeeed", s.SpeedSlider);
        Set(s.TourUI, "m_startStop", s.TourToggle);
        Set(s.TourUI, "m_loop", s.LoopToggle);
        Set(s.TourUI, "m_sliderText", s.SpeedLabel);
        Set(s.GameUI, "m_optionsUI", s.OptionsPanel);
        Set(s.GameUI, "m_alwaysOnTopScript", s.AlwaysOnTop);
        Set(s.CamerasController, "m_cameras", viewpoints);
        Set(s.Tour, "m_cameraUI", s.TourUI);
        Set(s.Tour, "m_camera", s.TourCamera);
        // A separate copy, so adding to or removing from one controller's list leaves the other's
        // unchanged; both start with the same three viewpoints.
        Set(s.Tour, "m_cameras", viewpoints.ToList());
        return s;
    }

    public void Activate()
    {
        Root.SetActive(true);
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static Slider NewSlider(GameObject parent, string name, float min, float max)
    {
        Slider slider = Child(parent, name).AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        return slider;
    }

    /// <summary>Sets a serialized field, as the scene file would.</summary>
    static void Set(object target, string field, object value)
    {
        // GetField does not return private fields declared on a base class, so each type up the
        // chain is searched in turn.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null)
            {
                f.SetValue(target, value);
                return;
            }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    /// <summary>The viewpoint shown and navigated: the one marked first selected.</summary>
    public CameraBehaviour Selected
    {
        // Null when no viewpoint is marked; the reset and zoom commands then fall through to the
        // unknown reply.
        get { return Viewpoints.FirstOrDefault(v => v.DefaultValues != null && v.DefaultValues.FirstSelected); }
    }

    /// <summary>Performs one user action; returns the text to print, or null.</summary>
    public string Handle(string line)
    {
        // A null separator splits on any whitespace; a null line counts as empty and gets the
        // unknown reply.
        string[] w = (line ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        float a = 0, b = 0;
        // a and b hold parsed values only when the word count matches, so each case checks one or
        // two before using them.
        bool one = w.Length == 2 && Num(w[1], out a);
        bool two = w.Length == 4 && Num(w[2], out a) && Num(w[3], out b);
        bool bare = w.Length == 1;
        CameraBehaviour sel = Selected;
        switch (w.Length > 0 ? w[0] : "")
        {
            case "fog" when one: FogSlider.value = a; return null;
            case "speed" when one: SpeedSlider.value = a; return null;
            case "tour" when bare: TourToggle.OnClick(); return null;
            case "loop" when bare: LoopToggle.OnClick(); return null;
            case "options" when bare: GameUI.OnShowClick(); return null;
            case "ontop" when bare: GameUI.OnTopClick(); return null;
            case "exit" when bare: GameUI.OnExitClick(); return null;
            // Accepts only 1, 2 or 3 as whole numbers: "camera 2" picks Viewpoints[1], while
            // "camera 2.5" or "camera 4" is unknown.
            case "camera" when one && a >= 1 && a <= 3 && a == (int)a:
                CamerasController.SelectCamera(Viewpoints[(int)a - 1]);
                return null;
            case "reset" when bare && sel != null: sel.Reset(); return null;
            case "zoomin" when bare && sel != null: sel.Navigation.ZoomIn(); return null;
            case "zoomout" when bare && sel != null: sel.Navigation.ZoomOut(); return null;
            case "drag" when two:
                // "shift" drags with the left button while Left Shift is held, so index 3 maps to
                // button 0.
                int button = Array.IndexOf(new[] { "left", "right", "middle", "shift" }, w[1]);
                // An unrecognised button name breaks out to the unknown reply.
                if (button < 0)
                    break;
                Drag(button == 3 ? 0 : button, button == 3, a, b);
                return null;
            case "wheel" when one:
                // The wheel value is scaled by 0.1 and held for one frame: "wheel 3" sets the axis
                // to 0.3, and the next frame sets it back to 0.
                m_input.Enqueue(() => Input.SetAxis("Mouse ScrollWheel", a * 0.1f));
                m_input.Enqueue(() => Input.SetAxis("Mouse ScrollWheel", 0f));
                return null;
            case "print" when bare: return Print();
        }
        return "unknown: " + line;
    }

    static bool Num(string s, out float v)
    {
        // Invariant culture, so "0.5" parses on any system locale and "0,5" does not.
        return float.TryParse(s, NumberStyles.Float, Inv, out v);
    }

    // Press on one frame, move in four equal steps, one a frame, then release.
    void Drag(int button, bool shift, float dx, float dy)
    {
        // Moves are relative to the current mouse position: "drag left 100 -40" moves 25 and -10 a
        // frame, and with press and release takes six frames.
        const int steps = 4;
        m_input.Enqueue(() =>
        {
            Input.SetKey(KeyCode.LeftShift, shift);
            Input.SetMouseButton(button, true);
        });
        for (int i = 0; i < steps; i++)
            m_input.Enqueue(() => Input.mousePosition = Input.mousePosition + new Vector3(dx / steps, dy / steps, 0));
        m_input.Enqueue(() =>
        {
            Input.SetMouseButton(button, false);
            Input.SetKey(KeyCode.LeftShift, false);
        });
    }

    /// <summary>Applies the next pending input, then runs one engine frame.</summary>
    public void Frame(float deltaTime)
    {
        // Input is applied before the step, so scripts see it in this frame's Update.
        if (m_input.Count > 0)
            m_input.Dequeue()();
        Host.Step(deltaTime);
    }

    // --- print ---

    /// <summary>Every object under its parent, with the state of what it shows.</summary>
    public string Print()
    {
        StringBuilder sb = new StringBuilder();
        foreach (GameObject go in Host.Roots)
            Print(sb, go, 0);
        return sb.ToString().TrimEnd('\n');
    }

    static void Print(StringBuilder sb, GameObject go, int depth)
    {
        string pad = new string(' ', depth * 2);
        Transform t = go.transform;
        // Position and rotation are world values and scale is lossy, so each line shows where the
        // object ends up, not its local values.
        sb.Append(pad + go.name + " pos " + V(t.position) + " rot " + V(t.eulerAngles) + " scale " + V(t.lossyScale)
            + (go.activeSelf ? "" : " [inactive]") + "\n");
        pad += "  ";
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c is Light l)
                sb.Append(pad + "light " + OnOff(l.enabled) + " color " + C(l.color) + " intensity " + F(l.intensity)
                    + " range " + F(l.range) + " spot " + l.spotAngle.ToString("0.0", Inv)
                    + " cookie " + (l.cookie != null ? l.cookie.name : "none") + "\n");
            else if (c is Renderer r)
                PrintRenderer(sb, pad, r);
            else if (c is VolumetricLightBeam vb)
                sb.Append(pad + "beam " + OnOff(vb.enabled) + " intensity " + F(vb.intensityGlobal)
                    + (vb.ixdeviaIsPrism ? " prism" : "") + "\n");
            else if (c is Camera cam)
                sb.Append(pad + "camera " + OnOff(cam.enabled) + " fov " + cam.fieldOfView.ToString("0.##", Inv) + "\n");
            else if (c is Slider slider)
                sb.Append(pad + "slider " + F(slider.value) + "\n");
            else if (c is TextMeshProUGUI label)
                sb.Append(pad + "text " + label.text + "\n");
            else if (c is MeshFilter mf)
                sb.Append(pad + "mesh " + (mf.sharedMesh == null ? "none" : mf.sharedMesh.name + " vertices "
                    + mf.sharedMesh.vertexCount + " submeshes " + mf.sharedMesh.subMeshCount) + "\n");
        }
        for (int i = 0; i < t.childCount; i++)
            Print(sb, t.GetChild(i).gameObject, depth + 1);
    }

    /// <summary>
    /// One line for the renderer: each material slot's colour and the property block that applies
    /// to it (its own, else the renderer's); then the rows of each texture, top row first.
    /// </summary>
    static void PrintRenderer(StringBuilder sb, string pad, Renderer r)
    {
        MaterialPropertyBlock all = new MaterialPropertyBlock();
        // The renderer-wide block, used for any slot whose own block is empty.
        r.GetPropertyBlock(all);
        sb.Append(pad + "renderer");
        StringBuilder rows = new StringBuilder();
        Material[] mats = r.sharedMaterials;
        for (int i = 0; i < mats.Length; i++)
        {
            Material m = mats[i];
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            r.GetPropertyBlock(block, i);
            if (block.isEmpty)
                block = all;
            // An empty slot prints "none" and gets no texture rows.
            sb.Append(m == null ? " none" : " " + m.name + " color " + C(m.color));
            if (!block.isEmpty)
                sb.Append(" block " + C(block.GetColor("_Color")));
            Texture2D tex = m != null ? m.mainTexture as Texture2D : null;
            if (tex == null)
                continue;
            rows.Append((pad + "  texture " + tex.width + "x" + tex.height + " " + tex.name).TrimEnd() + "\n");
            // GetPixel counts y from the bottom row, so counting down prints the top row first.
            for (int y = tex.height - 1; y >= 0; y--)
            {
                rows.Append(pad + "   ");
                for (int x = 0; x < tex.width; x++)
                {
                    Color p = tex.GetPixel(x, y);
                    // Each pixel as six hex digits, red, green, blue: (1, 0.5, 0) prints ff8000.
                    rows.Append(" " + B(p.r).ToString("x2") + B(p.g).ToString("x2") + B(p.b).ToString("x2"));
                }
                rows.Append("\n");
            }
        }
        // The renderer line ends only after all slots, and the texture rows follow it.
        sb.Append("\n").Append(rows);
    }

    static string OnOff(bool on) { return on ? "on" : "off"; }

    /// <summary>
    /// Clamped, then rounded: 0.5 gives 128, 1.2 gives 255 and -0.1 gives 0.
    /// </summary>
    static int B(float v) { return Mathf.RoundToInt(Mathf.Clamp01(v) * 255); }

    static string C(Color c) { return "(" + B(c.r) + ", " + B(c.g) + ", " + B(c.b) + ")"; }

    static string F(float v)
    {
        string s = v.ToString("0.00", Inv);
        // A small negative such as -0.001 formats as "-0.00"; printing it as "0.00" keeps rounding
        // noise from flipping the sign in the output.
        return s == "-0.00" ? "0.00" : s;
    }

    static string V(Vector3 v) { return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")"; }
}
