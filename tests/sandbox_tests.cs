/*
 * Drives a sandbox through the same typed commands as the console and checks the craft, the HUD
 * objects and the spawned bodies by reading their fields and transforms. Each test builds a new
 * sandbox, whose constructor empties the shared scene, and chains commands through run, which
 * fails on the first line the sandbox rejects. Spawned objects are found by name among the scene's
 * Rigidbodies, and controller axes are read by reflection. Positions are compared within a
 * distance, since motion comes in steps of 0.02 seconds.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One class, so the tests run one at a time: the engine stand-in keeps a single scene.
public class sandbox_tests
{
    /// <summary>
    /// Asserts each line is accepted, naming the line on failure, and hands the sandbox back so
    /// calls can chain.
    /// </summary>
    private static sandbox run(sandbox s, params string[] lines)
    {
        foreach (string line in lines)
        {
            Assert.True(s.run(line), line);
        }
        return s;
    }

    private static void near(Vector3 want, Vector3 got, float within = 0.5f) =>
        Assert.True(Vector3.Distance(want, got) < within, $"{got} is not near {want}");

    /// <summary>
    /// Prefabs are out of the scene, so only spawned copies match; after a delete it gives null.
    /// </summary>
    private static GameObject spawned(string name) =>
        UnityEngine.Object.FindObjectsOfType<Rigidbody>().Select(b => b.gameObject).FirstOrDefault(g => g.name == name);

    /// <summary>
    /// The named field must be a public float of controller, or GetField gives null or the unboxing
    /// cast fails.
    /// </summary>
    private static float axis(sandbox s, string name) => (float)typeof(controller).GetField(name).GetValue(s.craft);

    /// <summary>
    /// Each row gives a command that pushes one control, the command that lets it go, the
    /// controller field it should drive and that field's expected sign. For drag left 200 350, the
    /// finger sits 150 above the left stick's rest at 200, 200, and velz must pass +0.5.
    /// </summary>
    [Theory]
    [InlineData("drag left 200 350", "lift left", "velz", 1)]
    [InlineData("drag left 50 200", "lift left", "velx", -1)]
    [InlineData("hold up", "let up", "vely", 1)]
    [InlineData("drag right 1200 200", "lift right", "angvely", 1)]
    [InlineData("drag right 1080 350", "lift right", "angvelx", 1)]
    [InlineData("hold roll_left", "let roll_left", "angvelz", 1)]
    public void fly_each_control_drives_its_axis_and_the_craft_comes_back_to_rest(string push, string release, string name, int sign)
    {
        // Thirty frames are 0.6 seconds at 0.02 a frame; after the release, 150 frames must bring
        // the axis back within 0.01 of zero.
        sandbox s = run(new sandbox(), push, "step 30");
        Assert.True(sign * axis(s, name) > 0.5f, $"{name} is {axis(s, name)}");
        run(s, release, "step 150");
        Assert.True(Math.Abs(axis(s, name)) < 0.01f, $"{name} is {axis(s, name)}");
    }

    [Fact]
    public void hud_stick_follows_its_finger_and_springs_back()
    {
        sandbox s = run(new sandbox(), "drag left 300 300", "step 40");
        near(new Vector3(300, 300, 0), s.runner.joystick_left.transform.position);
        run(s, "lift left", "step 60");
        near(new Vector3(200, 200, 0), s.runner.joystick_left.transform.position);
    }

    [Fact]
    public void hud_sticks_hold_still_for_a_finger_on_the_other_half_or_inside_the_dead_zone()
    {
        // The HUD is 1280 wide, so x 900 is on the right half and x 300 on the left; each stick
        // must stay at its rest.
        sandbox s = run(new sandbox(), "drag left 900 300", "drag right 300 300", "step 40");
        near(new Vector3(200, 200, 0), s.runner.joystick_left.transform.position);
        near(new Vector3(1080, 200, 0), s.runner.joystick_right.transform.position);
        // A finger 40 above each stick's rest must leave speed and pitch rate at zero and the nose
        // level.
        s = run(new sandbox(), "drag left 200 240", "drag right 1080 240", "step 60");
        Assert.True(Math.Abs(s.craft.velz) < 0.01f && Math.Abs(s.craft.angvelx) < 0.01f);
        Assert.Equal(0, s.player.transform.forward.y, 2);
    }

    [Fact]
    public void sight_finds_what_lies_ahead_and_tints_the_reticule()
    {
        // The spawned Box starts out held, so this grab lets it go while it stays in sight.
        sandbox s = run(new sandbox(), "tap list", "tap Box", "tap grab");
        Assert.True(s.runner.sight);
        Assert.Equal("Box", s.craft.sight.name);
        Assert.Equal(new Color(0.3f, 0.82f, 0.88f, 1), s.runner.reticule.GetComponent<Image>().color);
        // Turning hard right for 50 frames takes the Box out of sight, and the reticule goes back
        // to white.
        run(s, "drag right 1280 200", "step 50");
        Assert.False(s.runner.sight);
        Assert.Equal(new Color(1, 1, 1, 1), s.runner.reticule.GetComponent<Image>().color);
    }

    [Fact]
    public void grab_keeps_the_offset_shows_the_clamped_reticule_and_follows_the_craft_until_released()
    {
        sandbox s = run(new sandbox(), "tap list", "tap Box", "tap grab");
        GameObject box = spawned("Box");
        // The Box is set 0.3 to the side and 11 ahead, then grabbed again; after flying, the
        // offset is checked in world axes, which holds because the craft still faces +z.
        box.transform.position = new Vector3(0.3f, 0, 11);
        run(s, "tap grab", "step 20");
        Assert.Equal(box, s.craft.clamp);
        Image look = s.runner.reticule.GetComponent<Image>();
        Assert.Equal("reticule_clamped", look.sprite.name);
        Assert.Equal(65, s.runner.reticule.GetComponent<RectTransform>().sizeDelta.x);
        Assert.True(s.runner.reticule.GetComponent<Button>().interactable);
        Assert.True(s.runner.fix.transform.localScale.x > 0.9f);
        run(s, "drag left 200 350", "step 30", "lift left", "step 100");
        Assert.True(s.player.transform.position.z > 1);
        near(s.player.transform.position + new Vector3(0.3f, 0, 11), box.transform.position, 0.01f);
        Vector3 left_at = box.transform.position;
        run(s, "tap grab", "drag left 200 350", "step 30");
        near(left_at, box.transform.position, 0.01f);
        s = new sandbox();
        // The Rock is made after new sandbox so the reset does not wipe it; having a collider and
        // no Rigidbody, a grab on it must hold nothing and leave the craft free to fly.
        new GameObject("Rock", typeof(BoxCollider)).transform.position = new Vector3(0, 0, 20);
        run(s, "step 1", "tap grab", "drag left 200 350", "step 30");
        Assert.False(s.craft.clamp);
        Assert.True(s.craft.velz > 0.5f);
    }

    [Fact]
    public void turn_a_reticule_drag_rotates_the_held_object_about_its_y_axis()
    {
        // The reticule is dragged 120 right of its 640, 360 rest while the Box is held; the Box
        // should turn about y only, so its forward gains x and keeps y at zero.
        sandbox s = run(new sandbox(), "tap list", "tap Box", "drag reticule 760 360", "step 60");
        Vector3 facing = spawned("Box").transform.forward;
        Assert.True(facing.x > 0.1f && Math.Abs(facing.y) < 0.01f, facing.ToString());
    }

    [Fact]
    public void turn_the_reticule_ignores_a_drag_inside_its_dead_zone_outside_the_middle_or_with_nothing_held()
    {
        // Three cases, each on a new sandbox: a 40 px drag turns nothing, a drag out to x 1000
        // leaves the reticule at rest, and so does a drag with nothing held.
        sandbox s = run(new sandbox(), "tap list", "tap Box", "drag reticule 680 360", "step 60");
        near(new Vector3(0, 0, 1), spawned("Box").transform.forward, 0.001f);
        s = run(new sandbox(), "tap list", "tap Box", "drag reticule 1000 360", "step 20");
        near(new Vector3(640, 360, 0), s.runner.reticule.transform.position);
        s = run(new sandbox(), "drag reticule 760 360", "step 20");
        near(new Vector3(640, 360, 0), s.runner.reticule.transform.position);
    }

    [Fact]
    public void pin_freezes_the_held_object_and_frees_it_again()
    {
        sandbox s = run(new sandbox(), "tap list", "tap Box", "tap pin");
        Rigidbody body = spawned("Box").GetComponent<Rigidbody>();
        Assert.Equal(RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation, body.constraints);
        Assert.Equal("obj_fixed", s.runner.fix.GetComponent<Image>().sprite.name);
        run(s, "tap pin");
        Assert.Equal(RigidbodyConstraints.None, body.constraints);
        Assert.Equal("obj_unfixed", s.runner.fix.GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void delete_removes_the_held_object_from_the_scene()
    {
        sandbox s = run(new sandbox(), "tap list", "tap Box", "tap delete");
        Assert.Null(spawned("Box"));
        Assert.False(s.craft.clamp);
    }

    [Fact]
    public void pin_with_nothing_held_and_grab_or_delete_with_nothing_in_sight_change_nothing()
    {
        // The grab releases the spawned Box, so the pin has nothing held; after turning away, the
        // grab and the delete have nothing in sight.
        sandbox s = run(new sandbox(), "tap list", "tap Box", "tap grab", "tap pin", "drag right 1280 200", "step 50", "tap grab", "tap delete");
        GameObject box = spawned("Box");
        Assert.NotNull(box);
        Assert.False(s.craft.clamp);
        Assert.Equal(RigidbodyConstraints.None, box.GetComponent<Rigidbody>().constraints);
    }

    [Fact]
    public void spawn_list_slides_in_and_out_hides_the_grab_controls_and_cycles_its_categories()
    {
        // Spawning closes the list, so the third tap reopens it; after 40 frames it has slid in,
        // the fade is at half alpha, and the hexagon and the fix control have shrunk.
        sandbox s = run(new sandbox(), "tap list", "tap Box", "tap list", "step 40");
        Assert.True(s.runner.listshow);
        Assert.True(s.runner.list.transform.localPosition.x < 1);
        Assert.True(s.hexagon.transform.localScale.x < 0.05f);
        Assert.Equal(0.5f, s.runner.listfade.GetComponent<Image>().color.a, 2);
        Assert.True(s.runner.fix.transform.localScale.x < 0.05f);
        run(s, "tap list", "step 40");
        Assert.True(s.runner.list.transform.localPosition.x > 299);
        Assert.True(s.hexagon.transform.localScale.x > 0.95f);
        // The list starts on Objects, so next walks to Robots, then Vehicles, then back to
        // Objects.
        foreach (string listed in new[] { "Robots: Sentinel", "Vehicles: Fighter, Transport, Gunship, Cruiser, Flagship", "Objects: Box, Platform" })
        {
            run(s, "tap next");
            Assert.Equal(listed, s.runner.listcategory.GetComponent<Text>().text + ": " + string.Join(", ", s.entries().Select(t => t.name)));
        }
    }

    [Fact]
    public void spawn_closes_the_list_and_holds_the_object_dead_ahead_clear_of_the_craft()
    {
        sandbox s = run(new sandbox(), "tap list", "step 10", "tap Box");
        Assert.False(s.runner.listshow);
        Assert.Equal("Box", s.craft.clamp.name);
        // The craft sits at the origin facing +z, so the Box appears 11 ahead, at 0, 0, 11.
        near(new Vector3(0, 0, 11), spawned("Box").transform.position, 0.01f);
    }

    [Fact]
    public void spawn_every_entry_of_every_category_including_the_vehicles()
    {
        sandbox s = new sandbox();
        foreach (string category in new[] { "Objects", "Robots", "Vehicles" })
        {
            foreach (string entry in s.entries().Select(t => t.name).ToList())
            {
                run(s, "tap list", "tap " + entry);
                Assert.Equal(entry, s.craft.clamp.name);
                near(s.player.transform.forward * 11, s.craft.clamp.transform.position, 0.01f);
            }
            run(s, "tap next");
        }
        // Two objects, one robot and five vehicles make eight spawned bodies; the craft's own
        // Rigidbody brings the count to nine.
        Assert.Equal(9, UnityEngine.Object.FindObjectsOfType<Rigidbody>().Length);
    }

    [Fact]
    public void sentinel_turns_to_face_the_player()
    {
        // Next moves the list to Robots, and grab lets the Sentinel go; at 0, 0, 11 it should turn
        // to face -z, back towards the craft at the origin.
        sandbox s = run(new sandbox(), "tap list", "tap next", "tap Sentinel", "tap grab", "step 100");
        near(new Vector3(0, 0, -1), spawned("Sentinel").transform.forward, 0.05f);
    }

    [Fact]
    public void follower_hexagon_trails_the_reticule_at_its_starting_offset()
    {
        sandbox s = run(new sandbox(), "tap list", "tap Box", "drag reticule 760 300", "step 100");
        Vector3 reticule = s.runner.reticule.transform.position;
        near(new Vector3(760, 300, 0), reticule, 1);
        // The hexagon starts at 640, 400 and the reticule at 640, 360, so it should settle 40
        // above the reticule's new place.
        near(reticule + new Vector3(0, 40, 0), s.hexagon.transform.position, 1);
    }
}
