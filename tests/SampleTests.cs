/*
 * Exercises two components directly on the engine host without a Rig: a pose mover stepped by
 * hand, and a dropdown sample wired up through reflection. The constructor and Dispose both reset
 * the host, and xUnit builds a new instance for each test, so every test starts and ends on an
 * empty scene.
 */
using System;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>The parts that no packet or user line reaches: the pose mover and the dropdown sample.</summary>
public class SampleTests : IDisposable
{
    public SampleTests()
    {
        Host.Reset();
    }

    public void Dispose()
    {
        Host.Reset();
    }

    [Fact]
    public void PoseMoverGoesLinearlyToTheTargetThenFinishes()
    {
        CameraMovment mover = new GameObject("mover").AddComponent<CameraMovment>();
        int finished = 0;
        mover.OnFinish += () => finished++;
        Host.Step(Rig.Dt);
        mover.ChangeDuration(1);
        mover.ResetPos(Vector3.zero, Vector3.zero);
        mover.ChangeTarget(new Vector3(10, 0, 0), new Vector3(0, 90, 0));
        for (int i = 0; i < 29; i++)
            Host.Step(Rig.Dt);
        // After 29 steps the mover is expected at exactly the halfway point, 5 of 10 and 45 of 90
        // degrees, so position and angle must advance linearly and together.
        Rig.Near(new Vector3(5, 0, 0), mover.transform.position);
        Assert.Equal(45f, mover.transform.eulerAngles.y, 2);
        Assert.Equal(0, finished);
        // The 35 further steps run well past the one-second duration. The pose must then rest on
        // the target, and OnFinish must have fired just once.
        for (int i = 0; i < 35; i++)
            Host.Step(Rig.Dt);
        Rig.Near(new Vector3(10, 0, 0), mover.transform.position);
        Assert.Equal(90f, mover.transform.eulerAngles.y, 2);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void DropdownSampleShowsBothValuesOrAsksForASelection()
    {
        GameObject go = new GameObject("sample");
        TextMeshProUGUI text = go.AddComponent<TextMeshProUGUI>();
        TMP_Dropdown plain = go.AddComponent<TMP_Dropdown>();
        TMP_Dropdown withPlaceholder = go.AddComponent<TMP_Dropdown>();
        DropdownSample sample = go.AddComponent<DropdownSample>();
        // The three references are private fields set by name. A renamed field makes GetField
        // return null, and the test fails here.
        foreach (var (field, value) in new (string, object)[]
            { ("text", text), ("dropdownWithoutPlaceholder", plain), ("dropdownWithPlaceholder", withPlaceholder) })
            typeof(DropdownSample).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(sample, value);

        plain.value = 1;
        withPlaceholder.value = 2;
        sample.OnButtonClick();
        Assert.Equal("Selected values:\n1 - 2", text.text);
        withPlaceholder.value = -1;
        sample.OnButtonClick();
        Assert.Equal("Error: Please make a selection", text.text);
    }
}
