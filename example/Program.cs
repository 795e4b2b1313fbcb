/*
 * Runs the game as a console loop. Each input line is parsed into Host input calls and frame
 * steps, each sound recorded during a stepped frame is printed once, and "show" prints a text
 * snapshot of the screen. Host.Reset must run before House.Build so the scene lands in an empty
 * engine. The loop ends as soon as a scene load has been recorded.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Plays Unity's part: builds the house, runs frames of 1/60 s and takes the player's keys and
/// mouse as typed commands, one a line; prints what the screen and speakers would show.
/// </summary>
public static class Program
{
    public const float Frame = 1f / 60f;
    /// <summary>
    /// This counts the entries of Host.Sounds already printed; Frames prints from here onward.
    /// </summary>
    static int soundsShown;

    public static int Main()
    {
        Host.Reset();
        House house = House.Build();
        Console.WriteLine("The house is built. Commands: hold KEY, release KEY, press KEY, click, mouse DX DY, wait SECONDS, show.");
        string command;
        while ((command = Console.ReadLine()) != null)
        {
            string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped without stepping a frame.
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            if (!Run(house, words))
            {
                Console.WriteLine("Can't read: " + command);
                continue;
            }
            if (Host.LoadedScene != null)
            {
                Console.WriteLine("Scene loaded: " + Host.LoadedScene);
                return 0;
            }
        }
        return 0;
    }

    static bool Run(House house, string[] words)
    {
        KeyCode key = KeyCode.None;
        // A key command needs exactly two words and a KeyCode name in any case, such as "press e".
        // Enum.TryParse also accepts a number, so "press 3" reads as the KeyCode with value 3.
        bool hasKey = words.Length == 2 && Enum.TryParse(words[1], true, out key);
        switch (words[0])
        {
            // Hold and release step no frame; the next command that steps frames sees the change.
            case "hold" when hasKey: Host.Hold(key); return true;
            case "release" when hasKey: Host.Release(key); return true;
            // One frame is stepped so the press is seen once before Host's end of frame clears it.
            case "press" when hasKey: Host.Press(key); Frames(1); return true;
            case "click" when words.Length == 1: Host.Click(); Frames(1); return true;
            case "show" when words.Length == 1: Console.Write(Show(house)); return true;
            case "mouse" when words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y):
                Host.SetMouse(x, y);
                Frames(1);
                return true;
            // The frame count is rounded up after taking off 0.001 to absorb float error. For
            // example, 0.5 s gives ceil(29.999) = 30 frames, 0.51 s gives 31, and 0 gives 0.
            case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0f:
                Frames(Mathf.CeilToInt(seconds * 60f - 0.001f));
                return true;
        }
        return false;
    }

    /// <summary>
    /// Steps frames, printing each sound as it plays; stops early when a scene load is asked for.
    /// </summary>
    public static void Frames(int count)
    {
        for (int i = 0; i < count && Host.LoadedScene == null; i++)
        {
            Host.Step(Frame);
            for (; soundsShown < Host.Sounds.Count; soundsShown++) Console.WriteLine("[sound] " + Host.Sounds[soundsShown]);
        }
    }

    static string Visible(TMPro.TextMeshProUGUI text) => text.gameObject.activeInHierarchy ? text.text : "";

    /// <summary>
    /// What the screen shows now, one line each.
    /// </summary>
    public static string Show(House h)
    {
        var s = new StringBuilder();
        Transform p = h.player.transform;
        s.AppendLine($"player {p.position} facing {p.eulerAngles.y:0} pitch {h.cameraHolder.transform.localRotation.eulerAngles.x:0} {(h.player.GetComponent<CrouchSystem>().isCrouching ? "crouching" : "standing")} height {h.player.GetComponent<CharacterController>().height:0.00}");
        s.AppendLine("objective: " + Visible(h.objective));
        s.AppendLine("message: " + Visible(h.message));
        s.AppendLine("prompt: " + Visible(h.prompt));
        if (h.dialoguePanel.activeInHierarchy)
            s.AppendLine($"dialogue: {h.npcName.text}: {h.line.text} {Visible(h.continuePrompt)}");
        if (h.keyPanel.activeInHierarchy)
            s.AppendLine($"key panel: {h.keyName.text} - {h.keyDescription.text} (click to close)");
        if (h.catchPanel.activeInHierarchy)
            s.AppendLine($"caught: {h.catchText.text} bar {h.catchBar.fillAmount:0.00}");
        // The wake fade wins when both fade panels are active; with neither, 0 is printed.
        GameObject fadePanel = h.wakeFade.activeInHierarchy ? h.wakeFade : h.catchFade.activeInHierarchy ? h.catchFade : null;
        s.AppendLine($"fade: {(fadePanel != null ? fadePanel.GetComponent<CanvasGroup>().alpha : 0f):0.00}");
        s.AppendLine("inventory " + (h.inventoryPanel.activeInHierarchy ? "(open):" : "(closed):"));
        int width = InventoryManager.Instance?.gridWidth ?? 1;
        // The row count is cells divided by grid width. Before InventoryUI.Start has built the
        // cells, no rows print, and without a manager the width falls back to 1.
        for (int row = 0; row < (h.inventoryUI.cellImages?.Length ?? 0) / width; row++)
            s.AppendLine("  " + string.Join(" | ", h.inventoryUI.cellImages.Skip(row * width).Take(width)
                .Select(c => c.enabled && c.sprite != null ? c.sprite.name.PadRight(9) : ".".PadRight(9))));
        // This uses activeSelf, so a pursuer that deactivated itself prints as gone.
        s.AppendLine(h.holmes.gameObject.activeSelf ? $"holmes: {h.holmes.currentState} at {h.holmes.transform.position}" : "holmes: gone");
        s.AppendLine("fps: " + string.Join(" ", Host.Labels));
        s.AppendLine("cursor: " + Cursor.lockState);
        return s.ToString();
    }
}
