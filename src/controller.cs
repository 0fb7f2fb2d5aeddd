/*
 * Flies the player's Rigidbody from three on-screen stick objects and four held buttons, and lets
 * the player grab, spawn, pin and delete physics objects. Each physics step raycasts up to 500
 * units from the camera to find what is in sight, reports sight and grab state to the HUD's
 * hud_runner, and pulls any held object toward a point ahead. It then reads each stick as an
 * offset from its start position and turns the offsets into acceleration and angular acceleration.
 * Outside a 50-unit dead zone a stick drives its axis; inside it, a damping term pushes that local
 * velocity toward zero. Button handlers only set flags or grab state, which the next step reads.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

public class controller : MonoBehaviour
{
   
    public Camera cam;
    public Canvas hud;

    private Rigidbody player;


    public GameObject joystick_left;
    public GameObject joystick_right;
    public GameObject joystick_reticule;

    public GameObject sight;
    public GameObject clamp;

    

    /// <summary>
    /// Start positions of the three sticks, captured once in Start. Every stick reading is the
    /// current position minus these, so the sticks must rest centred when Start runs.
    /// </summary>
    private Vector3 center_jleft;
    private Vector3 center_jright;
    private Vector3 center_jreticule;
    private Vector3 clamp_vector;
    /// <summary>
    /// Set when grabbing so the pull target starts exactly at the object's position. spawn and
    /// release zero it, so a spawned object is pulled straight onto the forward line.
    /// </summary>
    private Vector3 clamp_offset_vector;

    private float joystick_left_vertical;
    private float joystick_left_horizontal;
    private float joystick_right_vertical;
    private float joystick_right_horizontal;
    private float joystick_reticule_vertical;
    private float joystick_reticule_horizontal;

    private float z;
    private float y;
    private float x;
    public float roll;
    private float pitch;
    private float yaw;

    public float velz;
    public float vely;
    public float velx;

    public float angvelz;
    public float angvely;
    public float angvelx;

    /// <summary>
    /// Previous step's local velocities, stored at the end of FixedUpdate. The damping terms take
    /// differences against them to estimate how fast each velocity is changing.
    /// </summary>
    private float lvelz;
    private float lvely;
    private float lvelx;

    private float langvelz;
    private float langvely;
    private float langvelx;

    private float clamp_distance;
    

    public bool clamp_fixed;
    
    private bool rright;
    private bool rleft;
    private bool up;
    private bool down;



    public GameObject Box;
    public GameObject Platform;
    public GameObject Sentinel;
    public GameObject Fighter;
    public GameObject Transport;
    public GameObject Gunship;
    public GameObject Cruiser;
    public GameObject Flagship;

    /// <summary>
    /// Positions must line up with the order Start adds prefabs to obj_objects, because spawn looks
    /// a name up here and uses that index there.
    /// </summary>
    private List<string> obj_names = new List<string> { "Box", "Platform", "Sentinel", "Fighter", "Transport", "Gunship", "Cruiser", "Flagship" };
    private List<GameObject> obj_objects = new List<GameObject>();



    void Start()
    {   
        player = GetComponent<Rigidbody>();


        center_jleft = joystick_left.transform.position;
        center_jright = joystick_right.transform.position;
        center_jreticule = joystick_reticule.transform.position;

        
        obj_objects.Add(Box);
        obj_objects.Add(Platform);
        obj_objects.Add(Sentinel);
        obj_objects.Add(Fighter);
        obj_objects.Add(Transport);
        obj_objects.Add(Gunship);
        obj_objects.Add(Cruiser);
        obj_objects.Add(Flagship);
    }

    private void FixedUpdate()
    {   


        //sight
        RaycastHit sightinfo;
        // Only the first collider within 500 units along the camera's forward axis counts as in
        // sight.
        if (Physics.Raycast(cam.transform.position, cam.transform.forward, out sightinfo, 500))
        {   
            sight = sightinfo.transform.gameObject;
        }
        else
        {
            sight = null;
        }


        //target on sight

        if (sight)
        {
            hud.GetComponent<hud_runner>().sight = true;
           

            if (clamp != null)
            {
                hud.GetComponent<hud_runner>().clamped = true;
            }
            else
            {
                hud.GetComponent<hud_runner>().clamped = false;
            }
        }
        else if(!clamp)
        {
            // Reached only when nothing is in sight and nothing is held. While an object is held
            // and the ray misses, neither branch runs, so the HUD keeps its last flags.
            hud.GetComponent<hud_runner>().sight = false;
            hud.GetComponent<hud_runner>().clamped = false;
        }
        

        //clamping
        if (clamp)
        {
            // Overrides the raycast result until the next step's raycast, so delete_object
            // destroys the held object rather than whatever the ray last hit.
            sight = clamp;
            // The target is the point clamp_distance ahead minus the grab offset, so the object
            // follows the craft's aim. With factor 10 × 0.02 at a 0.02 s step, it closes a fifth
            // of the remaining gap each step.
            clamp.transform.position = Vector3.Lerp(clamp.transform.position, (transform.position + (transform.forward * clamp_distance)) - clamp_offset_vector, Time.deltaTime * 10);
            // Velocity and spin keep 96% of their value each step at a 0.02 s step (factor 0.04),
            // so the held object settles.
            clamp.GetComponent<Rigidbody>().velocity = Vector3.Lerp(clamp.GetComponent<Rigidbody>().velocity, Vector3.zero, Time.deltaTime * 2);
            clamp.GetComponent<Rigidbody>().angularVelocity = Vector3.Lerp(clamp.GetComponent<Rigidbody>().angularVelocity, Vector3.zero, Time.deltaTime * 2);
        }

        //velocity
        velz = transform.InverseTransformDirection(player.velocity).z;
        // Velocities are expressed in the craft's local axes, so each force term below matches its
        // AddRelativeForce axis.
        vely = transform.InverseTransformDirection(player.velocity).y;
        velx = transform.InverseTransformDirection(player.velocity).x;

        angvelz = transform.InverseTransformDirection(player.angularVelocity).z;
        angvely = transform.InverseTransformDirection(player.angularVelocity).y;
        angvelx = transform.InverseTransformDirection(player.angularVelocity).x;


        //joystick_left
        joystick_left_vertical = Mathf.Clamp(joystick_left.transform.position.y - center_jleft.y, -200, 200);
        // Offsets are clamped to ±200, so stick inputs never exceed 200/20 = 10 for force or
        // 200/75 ≈ 2.67 for torque.
        joystick_left_horizontal = Mathf.Clamp(joystick_left.transform.position.x - center_jleft.x, -200, 200);
        //joystick_right
        joystick_right_vertical = Mathf.Clamp(joystick_right.transform.position.y - center_jright.y, -200, 200);
        joystick_right_horizontal = Mathf.Clamp(joystick_right.transform.position.x - center_jright.x, -200, 200);
        //joystick_reticule
        joystick_reticule_vertical = Mathf.Clamp(joystick_reticule.transform.position.y - center_jreticule.y, -200, 200);
        joystick_reticule_horizontal = Mathf.Clamp(joystick_reticule.transform.position.x - center_jreticule.x, -200, 200);





        //rotating clamped object
        if (clamp)
        {
            // An offset past 50 rotates the held object about its own axis by offset/100 degrees
            // per step. For example, 150 turns it 1.5 degrees each step.
            if(Mathf.Abs(joystick_reticule_vertical) > 50)
            {
                clamp.transform.Rotate(new Vector3((joystick_reticule_vertical / 100), 0, 0));
            }
            if(Mathf.Abs(joystick_reticule_horizontal) > 50)
            {
                clamp.transform.Rotate(new Vector3(0, (joystick_reticule_horizontal / 100), 0));
            }
        }



        //y force
        if (up)
        {
            // A held up or down button gives a fixed ±50; up wins if both are held.
            y = 50f;
        }
        else if (down)
        {
            y = -50f;
        }
        else
        {
            // With neither button held, y is a damping term: 5 times the negated local velocity
            // plus 0.7 times its change over the step time. For vely 2 after 2.5 at a 0.02 s step:
            // -10 + 0.7 × (-25) = -27.5.
            y = ((5f) * (0f - vely)) + (float)((0.7) * ((vely - lvely) / Time.deltaTime));
        }

        //z force
        z = (joystick_left_vertical / 20f);
        // Damping replaces the stick value only inside the 50-unit dead zone and only while that
        // axis is moving. An offset of 120 gives z = 6. An offset of 30 with a nonzero velz gives
        // the damping term instead.
        if (velz != 0 && Mathf.Abs(joystick_left_vertical) < 50)
        {
            z = ((5f) * (0f - (velz))) + (float)((0.7) * ((velz - lvelz) / Time.deltaTime));
        }
        //x force
        x = (joystick_left_horizontal / 20f);
        if (velx != 0 && Mathf.Abs(joystick_left_horizontal) < 50)
        {
            x = ((5f) * (0f - (velx))) + (float)((0.7) * ((velx - lvelx) / Time.deltaTime));
        }


        //z torque
        if (rright)
        {
            // Right wins if both roll buttons are held. Rotational damping uses derivative gain
            // 0.2 instead of 0.7.
            roll = -10f;
        }
        else if (rleft)
        {
            roll = 10f;
        }
        else
        {
            roll = ((5f) * (0f - (angvelz))) + (float)((0.2) * ((angvelz - langvelz) / Time.deltaTime));
        }

        //y torque
        yaw = (joystick_right_horizontal / 75f);
        // Torque inputs divide by 75 rather than 20 and share the same 50 dead zone.
        if (angvely != 0 && Mathf.Abs(joystick_right_horizontal) < 50)
        {
            yaw = ((5f) * (0f - (angvely))) + (float)((0.2) * ((angvely - langvely) / Time.deltaTime));
        }
        //x torque
        pitch = (joystick_right_vertical / 75f);
        if (angvelx != 0 && Mathf.Abs(joystick_right_vertical) < 50)
        {
            pitch = ((5f) * (0f - (angvelx))) + (float)((0.2) * ((angvelx - langvelx) / Time.deltaTime));
        }


        // Acceleration ignores mass and is scaled by the step, so these values are the velocity
        // gained per second regardless of the craft's Rigidbody.
        player.AddRelativeForce(new Vector3(x, y, z), ForceMode.Acceleration);
        player.AddRelativeTorque(new Vector3(pitch, yaw, roll), ForceMode.Acceleration);

        // Must come after the force terms: the next step's derivative parts subtract these values.
        lvelz = velz;
        lvely = vely;
        lvelx = velx;

        langvelz = angvelz;
        langvely = angvely;
        langvelx = angvelx;

    }

    public void spawn(string obj)
    {
        clamp_offset_vector = Vector3.zero;
       

        // obj must match an entry of obj_names. The copy is named after it and becomes the held
        // object straight away.
        GameObject new_spawn = Instantiate(obj_objects[obj_names.IndexOf(obj)]);
        new_spawn.name = obj;

        // Places the spawn 10 units past its largest collider extent; for example, bounds of 4 × 2
        // × 6 give a distance of 16. The clamp pull then keeps it there.
        clamp_distance = 10 + Mathf.Max(new_spawn.GetComponent<Collider>().bounds.size.x, new_spawn.GetComponent<Collider>().bounds.size.y, new_spawn.GetComponent<Collider>().bounds.size.z);
        
        new_spawn.transform.position = transform.position + (transform.forward * clamp_distance);
        clamp = new_spawn;
        clamp_fixed = false;
    }

    /// <summary>
    /// Toggles the grab: releases if something is held, else grabs what is in sight if it has a
    /// Rigidbody, since the pull, the damping and the pin all act on it.
    /// </summary>
    public void clamp_object()
    {
        if (clamp)
        {
            clamp = null;
            clamp_distance = 0;
            clamp_vector = Vector3.zero;
            clamp_offset_vector = Vector3.zero;
        }
        else if (sight && sight.GetComponent<Rigidbody>())
        {
            clamp_distance = Mathf.Abs(Vector3.Distance(transform.position, sight.transform.position));
            clamp_vector = transform.position;
            // The offset is the gap between the point that far along forward and the object's real
            // position. This puts the pull target in FixedUpdate exactly on the object, so
            // grabbing causes no jump.
            clamp_offset_vector = (transform.forward * clamp_distance) - (sight.transform.position - transform.position);
            clamp = sight;
            // clamp_fixed reports whether the grabbed body already has every position and rotation
            // axis frozen, the state fix_object sets.
            if (clamp.GetComponent<Rigidbody>().constraints == (RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation))
            {
                clamp_fixed = true;
            }
            else
            {
                clamp_fixed = false;
            }
        }
    }
    public void delete_object()
    {
        // While an object is held, sight equals that object after each physics step, so the held
        // object is what gets removed. Otherwise the removed object is whatever the ray last hit.
        // Destroy takes effect at the end of the frame.
        if (sight) {
            Destroy(sight);
            clamp = null;
            clamp_distance = 0;
            clamp_vector = Vector3.zero;
            clamp_offset_vector = Vector3.zero;
        }
    }
    public void fix_object()
    {
        if (clamp)
        {
            // Toggles between no constraints and a full freeze. Any partial constraint set counts
            // as unpinned and becomes fully frozen.
            if(clamp.GetComponent<Rigidbody>().constraints == (RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation))
            {
                clamp.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
                clamp_fixed = false;
            }
            else{
                clamp.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
                clamp_fixed = true;
            }
        }
    }

    public void roll_right_down()
    {
        // These handlers only set flags, which FixedUpdate reads on the next physics step.
        rright = true;
    }
    public void roll_right_up()
    {
        rright = false;
    }
    public void roll_left_down()
    {
        rleft = true;
    }
    public void roll_left_up()
    {
        rleft = false;
    }

    public void up_down()
    {
        up = true;
    }
    public void up_up()
    {
        up = false;
    }
    public void down_down()
    {
        down = true;
    }
    public void down_up()
    {
        down = false;
    }
}
