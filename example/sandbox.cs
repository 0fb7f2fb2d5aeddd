// The engine's part for the scripts in src/, and no more: builds the scene in code, wires the
// scripts' public fields, runs frames, turns typed commands into touches and button presses, and
// prints the state. The engine itself is the stand-in in stubs/UnityEngine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class sandbox
{
    public const string usage = "commands: drag left|right|reticule X Y; lift left|right|reticule; hold|let up|down|roll_left|roll_right; tap grab|pin|delete|list|next|ENTRY; step N";

    public GameObject player;
    public controller craft;
    public hud_runner runner;
    public GameObject hexagon;

    private static readonly string[] controls = { "left", "right", "reticule" };
    private static readonly string[] buttons = { "up", "down", "roll_left", "roll_right" };
    /// <summary>
    /// Maps each control to the id of the finger now down on it; drag adds an entry and lift
    /// removes it. Ids come from next_finger, which only counts up, so within one sandbox no id is
    /// used twice.
    /// </summary>
    private Dictionary<string, int> fingers = new Dictionary<string, int>();
    private int next_finger;

    /// <summary>
    /// Prints the state once, then for each line of standard input prints either the new state or,
    /// for a line run rejects, the usage. It stops when input runs out.
    /// </summary>
    public static void Main()
    {
        sandbox s = new sandbox();
        Console.WriteLine(s.state());
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine(s.run(line) ? s.state() : usage);
        }
    }

    /// <summary>Builds the scene: the Player craft, the HUD, the prefabs; then runs the first frame.</summary>
    public sandbox()
    {
        // The scene, the pending destroys and the fingers are held in static lists. Resetting
        // first gives each new sandbox an empty scene, which the tests rely on when they build
        // several in one run.
        host.reset();
        player = new GameObject("Player", typeof(Rigidbody), typeof(controller));
        craft = player.GetComponent<controller>();
        GameObject eye = new GameObject("Camera", typeof(Camera));
        eye.transform.SetParent(player.transform);
        craft.cam = eye.GetComponent<Camera>();

        GameObject hud = ui("HUD", null, 0, 0, typeof(Canvas), typeof(hud_runner));
        hud.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);
        runner = hud.GetComponent<hud_runner>();
        runner.player = player;
        runner.main_canvas = craft.hud = hud.GetComponent<Canvas>();
        // Each name must be a public field of hud_runner, set by reflection; an unknown name makes
        // GetField return null and the call throw. Every one of these starts at the screen centre,
        // 640, 360.
        foreach (string n in new[] { "fix", "x_p", "y_p", "z_p", "x_m", "y_m", "z_m", "precision_mode", "sidebutton_left", "sidebutton_right", "list", "listfade" })
        {
            typeof(hud_runner).GetField(n).SetValue(runner, ui(n, hud, 640, 360));
        }
        // These two go under runner.list, so they must come after the loop above has set that
        // field.
        runner.listcategory = ui("listcategory", runner.list, 0, 0, typeof(Text));
        runner.listgrid = ui("listgrid", runner.list, 0, 0);
        // The runner and the craft are given the same object for each of these controls.
        runner.reticule = craft.joystick_reticule = ui("reticule", hud, 640, 360, typeof(Button));
        runner.joystick_left = craft.joystick_left = ui("joystick_left", hud, 200, 200);
        runner.joystick_right = craft.joystick_right = ui("joystick_right", hud, 1080, 200);
        foreach (string n in new[] { "reticule_normal", "reticule_clamped", "obj_fixed", "obj_unfixed" })
        {
            typeof(hud_runner).GetField(n).SetValue(runner, new Sprite { name = n });
        }
        hexagon = ui("hexagon", hud, 640, 400, typeof(hud_hexagon), typeof(traipse));
        hexagon.GetComponent<traipse>().target = runner.reticule;

        // The template for list entries: tagged selection, with a Text child named label.
        // host.prefab then takes it and that child out of the scene, so frames and searches skip
        // it.
        runner.selection = ui("selection", null, 0, 0, typeof(Button), typeof(spawn_button));
        runner.selection.tag = "selection";
        ui("label", runner.selection, 0, 0, typeof(Text));
        host.prefab(runner.selection);
        // Blank placeholder prefabs, a unit box each.
        Type[] parts = { typeof(Rigidbody), typeof(BoxCollider), typeof(sentinal_ai) };
        foreach (string n in new[] { "Box", "Platform", "Sentinel", "Fighter", "Transport", "Gunship", "Cruiser", "Flagship" })
        {
            // Take keeps Rigidbody and BoxCollider for every prefab and adds sentinal_ai for
            // Sentinel alone. Each name must match a public field of controller.
            GameObject prefab = new GameObject(n, parts.Take(n == "Sentinel" ? 3 : 2).ToArray());
            host.prefab(prefab);
            typeof(controller).GetField(n).SetValue(craft, prefab);
        }
        frames(1);
    }

    /// <summary>A HUD element at screen point x, y: a RectTransform and an Image, with the given parts.</summary>
    private static GameObject ui(string name, GameObject parent, float x, float y, params Type[] parts)
    {
        // RectTransform is always among the types, so the object uses it in place of a plain
        // Transform. The position is set after parenting, so it is a world point.
        GameObject g = new GameObject(name, parts.Append(typeof(RectTransform)).Append(typeof(Image)).ToArray());
        g.transform.SetParent(parent?.transform);
        g.transform.position = new Vector3(x, y, 0);
        return g;
    }

    /// <summary>Carries out one typed command and the frames it takes; false when it is none.</summary>
    public bool run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The second word is the subject for lines of two or four words; other lengths leave it
        // empty. Only the drag branch accepts four words.
        string what = w.Length == 2 || w.Length == 4 ? w[1] : "";
        // This is resolved before the chain, so the tap branch only has to test for null. For tap
        // Box, no fixed word matches, so the list entry named Box supplies its spawn_button click;
        // an unknown word gives null, and the line falls through to rejection.
        Action tap = w.Length == 2 && w[0] == "tap" ? tap_action(what) : null;
        if (w.Length == 4 && w[0] == "drag" && controls.Contains(what) && float.TryParse(w[2], out float x) && float.TryParse(w[3], out float y))
        {
            drag(what, x, y);
        }
        else if (w.Length == 2 && w[0] == "lift" && controls.Contains(what))
        {
            if (fingers.Remove(what, out int id))
            {
                Input.fingers.RemoveAll(f => f.fingerId == id);
            }
            // The end-of-drag handler runs even when no finger was on the control.
            handler("enddrag" + what);
        }
        else if (w.Length == 2 && (w[0] == "hold" || w[0] == "let") && buttons.Contains(what))
        {
            // For example, hold up calls up_down and let roll_left calls roll_left_up on the
            // controller.
            typeof(controller).GetMethod(what + (w[0] == "hold" ? "_down" : "_up")).Invoke(craft, null);
        }
        else if (tap != null)
        {
            tap();
        }
        else if (w.Length == 2 && w[0] == "step" && int.TryParse(what, out int n))
        {
            // Runs exactly N frames, with no extra one afterwards. A zero or negative N still
            // counts as a valid command and runs none.
            frames(n);
            return true;
        }
        else
        {
            return false;
        }
        // Every other accepted command is followed by one frame, so its effect shows in the
        // printed state.
        frames(1);
        return true;
    }

    private Action tap_action(string what) => what switch
    {
        "grab" => craft.clamp_object,
        "pin" => craft.fix_object,
        "delete" => craft.delete_object,
        "list" => runner.addobject,
        "next" => runner.nextcategory,
        _ => entries().FirstOrDefault(t => t.name == what)?.GetComponent<spawn_button>() is spawn_button entry ? entry.click : null,
    };

    public IEnumerable<Transform> entries() => runner.listgrid.transform.Cast<Transform>();

    /// <summary>A finger goes down on the control at x, y, or the finger already on it moves there.</summary>
    private void drag(string control, float x, float y)
    {
        if (fingers.TryGetValue(control, out int id))
        {
            // Touch is a struct, so the moved finger is replaced whole at its index, which keeps
            // its place in the order.
            Input.fingers[Input.fingers.FindIndex(f => f.fingerId == id)] = new Touch { fingerId = id, position = new Vector2(x, y) };
        }
        else
        {
            fingers[control] = next_finger;
            Input.fingers.Add(new Touch { fingerId = next_finger++, position = new Vector2(x, y) });
            // dragdown fires only for a new finger; frames reports the moves after that each
            // frame.
            handler("dragdown" + control);
        }
    }

    /// <summary>
    /// The name must be a public method of hud_runner, such as dragdownleft, or GetMethod returns
    /// null and the call throws.
    /// </summary>
    private void handler(string name) => typeof(hud_runner).GetMethod(name).Invoke(runner, null);

    /// <summary>Runs n frames; before each, every control with a finger on it gets its drag event.</summary>
    public void frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            // The handlers run while fingers.Keys is being enumerated, so they must not add to
            // fingers or remove from it.
            foreach (string control in fingers.Keys)
            {
                handler("ondrag" + control);
            }
            host.frame();
        }
    }

    public string state()
    {
        Image look = runner.reticule.GetComponent<Image>();
        Vector2 size = runner.reticule.GetComponent<RectTransform>().sizeDelta;
        List<string> lines = new List<string>
        {
            $"craft at {player.transform.position} facing {player.transform.forward}, local velocity ({craft.velx:F2}, {craft.vely:F2}, {craft.velz:F2}), turning ({craft.angvelx:F2}, {craft.angvely:F2}, {craft.angvelz:F2})",
            $"in sight: {label(craft.sight)}; held: {label(craft.clamp)}" + (craft.clamp ? (craft.clamp_fixed ? ", pinned" : ", free") : ""),
            $"reticule: colour {look.color}, sprite {look.sprite.name}, size {size.x}x{size.y}",
            $"list: {(runner.listshow ? "open" : "closed")}, {runner.listcategory.GetComponent<Text>().text}: {string.Join(", ", entries().Select(t => t.name))}",
        };
        // Lists every body in the scene except the craft; prefabs are out of the scene, so only
        // spawned objects appear.
        foreach (Rigidbody body in UnityEngine.Object.FindObjectsOfType<Rigidbody>().Where(b => b.gameObject != player))
        {
            lines.Add($"{body.name} at {body.transform.position} facing {body.transform.forward}");
        }
        return string.Join("\n", lines);
    }

    private static string label(GameObject g) => g ? g.name : "nothing";
}
