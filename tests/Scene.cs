using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets the example's house on a fresh engine and drives it as a player would.
/// </summary>
public abstract class Scene
{
    protected readonly House h;
    protected Transform P => h.player.transform;
    protected HolmesAI Holmes => h.holmes;

    protected Scene()
    {
        Host.Reset();
        h = House.Build();
    }

    protected static void Run(float seconds)
    {
        for (int i = 0; i < Mathf.CeilToInt(seconds * 60f - 0.001f); i++) Host.Step(Program.Frame);
    }

    /// <summary>Past the wake-up, with the pursuer switched off unless asked for.</summary>
    protected void WakeUp(bool withHolmes = false)
    {
        if (!withHolmes) Holmes.DeactivateHolmes();
        Run(7.5f);
    }

    /// <summary>
    /// Turns by the mouse, right and down in positive degrees, then lets a frame see the new view.
    /// </summary>
    protected static void Turn(float yaw, float pitch = 0f)
    {
        Host.SetMouse(yaw * 0.6f, -pitch * 0.6f);
        Run(2 * Program.Frame);
    }

    protected static void Walk(float seconds, params KeyCode[] keys)
    {
        foreach (KeyCode k in keys) Host.Hold(k);
        Run(seconds);
        foreach (KeyCode k in keys) Host.Release(k);
    }

    protected void LookAt(float x, float z)
    {
        float yaw = Mathf.Rad2Deg * (float)System.Math.Atan2(x - P.position.x, z - P.position.z);
        Turn(((yaw - P.eulerAngles.y) % 360f + 540f) % 360f - 180f);
    }

    /// <summary>Faces the point and walks there at walking speed.</summary>
    protected void GoTo(float x, float z)
    {
        LookAt(x, z);
        Walk(Vector3.Distance(P.position, new Vector3(x, P.position.y, z)) / 3f, KeyCode.W);
    }

    protected static void Press(KeyCode key)
    {
        Host.Press(key);
        Run(Program.Frame);
    }

    protected static void Click()
    {
        Host.Click();
        Run(Program.Frame);
    }

    /// <summary>Places the pursuer facing the given yaw and the player, then runs one frame.</summary>
    protected void Place(Vector3 holmes, float yaw, Vector3 player)
    {
        if (Time.frameCount == 0) Run(Program.Frame);
        Holmes.transform.position = holmes;
        Holmes.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        P.position = player;
        Run(Program.Frame);
    }

    protected static int Count(string sound) => Host.Sounds.Count(s => s == sound);
}
