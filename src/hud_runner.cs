/*
 * Drives the touch HUD: three draggable stick graphics that ease back to their start positions, a
 * reticule coloured and shaped by the sight and clamped flags the controller writes, tool buttons
 * that grow in while something is held, and a slide-in spawn list. Each drag binds to one finger
 * id when it starts and follows only that finger within its screen region. The list is rebuilt
 * from the category name held in a Text label. Its entries are named so spawn_button can pass the
 * name to controller.spawn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI; 
using System;

public class hud_runner : MonoBehaviour
{
    public GameObject player;

    public Canvas main_canvas;

    public GameObject reticule;

    public GameObject fix;
    public GameObject x_p;
    public GameObject y_p;
    public GameObject z_p;
    public GameObject x_m;
    public GameObject y_m;
    public GameObject z_m;

    public Sprite reticule_normal;
    public Sprite reticule_clamped;
    public Sprite obj_fixed;
    public Sprite obj_unfixed;


    public GameObject joystick_left;
    public GameObject joystick_right;

    public GameObject precision_mode;

    public GameObject sidebutton_left;
    public GameObject sidebutton_right;



    public GameObject list;
    public GameObject listfade;
    public GameObject listcategory;
    public GameObject listgrid;

    public GameObject selection;

    /// <summary>
    /// True while a stick is released, so Update eases it back toward its start position. The
    /// dragdown handlers set it false when they bind a finger.
    /// </summary>
    private bool center_left = true;
    private bool center_right = true;
    private bool center_reticule = true;
    
    /// <summary>
    /// Written by controller each physics step and read here in Update.
    /// </summary>
    public bool sight;
    public bool clamped;

    /// <summary>
    /// Toggled by addobject and cleared by spawn_button. hud_hexagon also reads it, and it hides
    /// the tool buttons while true.
    /// </summary>
    public bool listshow;



    /// <summary>
    /// Finger ids bound when each drag starts; the drag handlers ignore every other touch.
    /// </summary>
    private int fingeridleft;
    private int fingeridright;
    private int fingeridreticule;

    /// <summary>
    /// Canvas size in pixels (rect size times scaleFactor), so it can be compared with
    /// Touch.position, which is in screen pixels.
    /// </summary>
    private Vector2 canvas_dimensions;

    private Vector3 center_jleft;
    private Vector3 center_jright;
    private Vector3 center_jreticule;

    /// <summary>
    /// This order sets the cycle nextcategory follows, and each listed name must also appear in
    /// controller's obj_names for spawn to find it.
    /// </summary>
    private List<string> categories = new List<string> { "Objects", "Robots", "Vehicles"};
    private List<string> objects = new List<string> { "Box", "Platform"};
    private List<string> robots = new List<string> { "Sentinel"};
    private List<string> vehicles = new List<string> { "Fighter", "Transport", "Gunship", "Cruiser", "Flagship"};

    // Use this for initialization
    void Start()
    {
        canvas_dimensions = new Vector2(main_canvas.GetComponent<RectTransform>().rect.width * main_canvas.scaleFactor, main_canvas.GetComponent<RectTransform>().rect.height * main_canvas.scaleFactor);

        reticule.GetComponent<Image>().sprite = reticule_normal;

        fix.SetActive(true);
        x_p.SetActive(true);
        y_p.SetActive(true);
        z_p.SetActive(true);
        x_m.SetActive(true);

        precision_mode.SetActive(true);

        // Tools start at zero scale so Update can grow them in when a grab begins.
        fix.transform.localScale = new Vector2(0, 0);
        x_p.transform.localScale = new Vector2(0, 0);
        y_p.transform.localScale = new Vector2(0, 0);
        z_p.transform.localScale = new Vector2(0, 0);
        x_m.transform.localScale = new Vector2(0, 0);
        y_m.transform.localScale = new Vector2(0, 0);
        z_m.transform.localScale = new Vector2(0, 0);

        precision_mode.transform.localScale = new Vector2(0, 0);

        center_jleft = joystick_left.transform.position;// center position of left joystick
        center_jright = joystick_right.transform.position;// center position of right joystick
        center_jreticule = reticule.transform.position;

        // Update resets this every frame: the reticule is draggable only while something is held
        // and the list is closed.
        reticule.GetComponent<Button>().interactable = false;
        listcategory.GetComponent<Text>().text = "Objects";
        loadoptions();

        // The list starts pushed 300 units to the side, with a transparent, inactive fade. Update
        // slides the list to 0 while listshow is true.
        list.transform.localPosition = new Vector3(300, 0, 0);
        listfade.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        listfade.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (center_left)
        {
            // Each frame closes 10 × deltaTime of the remaining gap, about a sixth at 60 frames
            // per second, so a released stick slows as it nears home.
            joystick_left.transform.position = Vector2.Lerp(joystick_left.transform.position, center_jleft, Time.deltaTime * 10);
        }
        if (center_right)
        {
            joystick_right.transform.position = Vector2.Lerp(joystick_right.transform.position, center_jright, Time.deltaTime * 10);
        }
        if (center_reticule)
        {
            reticule.transform.position = Vector2.Lerp(reticule.transform.position, center_jreticule, Time.deltaTime * 10);
        }
        
        // Cyan while the controller has something in sight, white otherwise.
        if (sight)
        {
            reticule.GetComponent<Image>().color = new Color(0.3f, 0.82f, 0.88f, 1);
        }
        else
        {
            reticule.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        }


        // The tools and clamped reticule show only while holding with the list closed. Scales ease
        // by 20 × deltaTime, about a third of the gap per frame at 60 fps.
        if (clamped && !listshow)
        {
            reticule.GetComponent<Button>().interactable = true;
            reticule.GetComponent<Image>().sprite = reticule_clamped;
            reticule.GetComponent<RectTransform>().sizeDelta = new Vector2(65, 65);

            fix.transform.localScale = Vector2.Lerp(fix.transform.localScale, new Vector2(1, 1), Time.deltaTime * 20);
            x_p.transform.localScale = Vector2.Lerp(x_p.transform.localScale, new Vector2(1, 1), Time.deltaTime * 20);
            y_p.transform.localScale = Vector2.Lerp(y_p.transform.localScale, new Vector2(1, 1), Time.deltaTime * 20);
            z_p.transform.localScale = Vector2.Lerp(z_p.transform.localScale, new Vector2(1, 1), Time.deltaTime * 20);
            x_m.transform.localScale = Vector2.Lerp(x_m.transform.localScale, new Vector2(1, 1), Time.deltaTime * 20);
            y_m.transform.localScale = Vector2.Lerp(y_m.transform.localScale, new Vector2(1, 1), Time.deltaTime * 20);
            z_m.transform.localScale = Vector2.Lerp(z_m.transform.localScale, new Vector2(1, 1), Time.deltaTime * 20);

            precision_mode.transform.localScale = Vector2.Lerp(precision_mode.transform.localScale, new Vector2(1, 1), Time.deltaTime * 20);

        }
        else
        {
            reticule.GetComponent<Button>().interactable = false;
            reticule.GetComponent<Image>().sprite = reticule_normal;
            reticule.GetComponent<RectTransform>().sizeDelta = new Vector2(75, 75);


            fix.transform.localScale = Vector2.Lerp(fix.transform.localScale, new Vector2(0, 0), Time.deltaTime * 20);
            x_p.transform.localScale = Vector2.Lerp(x_p.transform.localScale, new Vector2(0, 0), Time.deltaTime * 20);
            y_p.transform.localScale = Vector2.Lerp(y_p.transform.localScale, new Vector2(0, 0), Time.deltaTime * 20);
            z_p.transform.localScale = Vector2.Lerp(z_p.transform.localScale, new Vector2(0, 0), Time.deltaTime * 20);
            x_m.transform.localScale = Vector2.Lerp(x_m.transform.localScale, new Vector2(0, 0), Time.deltaTime * 20);
            y_m.transform.localScale = Vector2.Lerp(y_m.transform.localScale, new Vector2(0, 0), Time.deltaTime * 20);
            z_m.transform.localScale = Vector2.Lerp(z_m.transform.localScale, new Vector2(0, 0), Time.deltaTime * 20);


            precision_mode.transform.localScale = Vector2.Lerp(precision_mode.transform.localScale, new Vector2(0, 0), Time.deltaTime * 20);
        }

        // The pin button's sprite follows controller.clamp_fixed, which spawn, clamp_object and
        // fix_object set.
        if (player.GetComponent<controller>().clamp_fixed)
        {
            fix.GetComponent<Image>().sprite = obj_fixed;
        }
        else
        {
            fix.GetComponent<Image>().sprite = obj_unfixed;
        }

        

        if (listshow)
        {
            // The fade is activated before its alpha eases up to 0.5. On close, its colour resets
            // at once and it is deactivated, so it fades in but never out.
            listfade.SetActive(true);
            list.transform.localPosition = Vector3.Lerp(list.transform.localPosition, new Vector3(0, 0, 0), Time.deltaTime * 20);
            listfade.GetComponent<Image>().color = Color.Lerp(listfade.GetComponent<Image>().color, new Color(0, 0, 0, 0.5f), Time.deltaTime * 20);
        }
        else
        {
            listfade.GetComponent<Image>().color = new Color(0, 0, 0, 0);
            listfade.SetActive(false);
            list.transform.localPosition = Vector3.Lerp(list.transform.localPosition, new Vector3(300, 0, 0), Time.deltaTime * 20);
        }            

    }
    private void loadoptions()
    {
        // Clears the previous category's entries first. Destroy takes effect at the end of the
        // frame, after the new entries below are created.
        GameObject[] selected_objects = GameObject.FindGameObjectsWithTag("selection");
            foreach(GameObject obj in selected_objects)
        {
            Destroy(obj);
        }

        // The category is chosen by comparing the label text, so a label matching none of the
        // three leaves the grid empty.
        if (listcategory.GetComponent<Text>().text == "Objects")
        {
            
            foreach (string obj in objects)
            {
                GameObject new_obj = Instantiate(selection);
                // Each entry is parented to the grid and reset to unit scale. It is named after
                // its object so spawn_button.click can hand that name to controller.spawn.
                new_obj.transform.SetParent(listgrid.transform);
                new_obj.transform.localScale = new Vector2(1, 1);
                new_obj.name = obj;
                new_obj.GetComponentInChildren<Text>().text = obj;
            }
        }

        if (listcategory.GetComponent<Text>().text == "Robots")
        {

            foreach (string obj in robots)
            {
                GameObject new_obj = Instantiate(selection);
                new_obj.transform.SetParent(listgrid.transform);
                new_obj.transform.localScale = new Vector2(1, 1);
                new_obj.name = obj;
                new_obj.GetComponentInChildren<Text>().text = obj;
            }
        }

        if (listcategory.GetComponent<Text>().text == "Vehicles")
        {   

            foreach (string obj in vehicles)
            {
                GameObject new_obj = Instantiate(selection);
                new_obj.transform.SetParent(listgrid.transform);
                new_obj.transform.localScale = new Vector2(1, 1);
                new_obj.name = obj;
                new_obj.GetComponentInChildren<Text>().text = obj;
            }
        }

    }

    public void dragdownleft()
    {
        if (center_left)
        {
            center_left = false;
            // Binds the finger of the last entry in Input.touches, and only while the stick is
            // free, so a second press during a drag does not rebind it.
            fingeridleft = Input.GetTouch(Input.touches.Length - 1).fingerId;
        }
        
    }
    public void ondragleft()
    {   
        foreach(Touch t in Input.touches)
        {
            if(fingeridleft == t.fingerId)
            {
                // The left stick follows its finger only while the touch is in the left half of
                // the canvas; on a 1920-pixel-wide canvas, that means x below 960.
                if(t.position.x < canvas_dimensions.x / 2)
                {
                    joystick_left.transform.position = Vector3.Lerp(joystick_left.transform.position, new Vector3(t.position.x, t.position.y, 0), 10 * Time.deltaTime);
                }
            }
        }
    }
    public void enddragleft()
    {
        // Hands the stick back to Update's return easing. The old finger id is simply ignored
        // until the next press binds a new one.
        center_left = true;
    }

    public void dragdownright()
    {
        if (center_right)
        {
            center_right = false;
            fingeridright = Input.GetTouch(Input.touches.Length - 1).fingerId;
        }

    }
    public void ondragright()
    {
        foreach (Touch t in Input.touches)
        {
            if (fingeridright == t.fingerId)
            {
                // Right half only: the touch x must exceed half the canvas width.
                if (t.position.x > canvas_dimensions.x / 2)
                {

                    joystick_right.transform.position = Vector3.Lerp(joystick_right.transform.position, new Vector3(t.position.x, t.position.y, 0), 10 * Time.deltaTime);
                }
            }
        }
    }
    public void enddragright()
    {
        center_right = true; 
    }

    public void dragdownreticule()
    {
        // A reticule drag can start only while the button is interactable, which Update allows
        // only while something is held and the list is closed.
        if (reticule.GetComponent<Button>().interactable && center_reticule)
        {
            center_reticule = false;
            fingeridreticule = Input.GetTouch(Input.touches.Length - 1).fingerId;
        }

    }
    public void ondragreticule()
    {
        if (reticule.GetComponent<Button>().interactable)
        {
            foreach (Touch t in Input.touches)
            {
                if (fingeridreticule == t.fingerId)
                {
                    // The reticule follows only in the middle band, 25% to 75% of the canvas
                    // width; at 1920 pixels, that is x between 480 and 1440.
                    if (t.position.x > canvas_dimensions.x * 0.25f)
                    {
                        if(t.position.x < canvas_dimensions.x * 0.75f)
                        {
                            reticule.transform.position = Vector3.Lerp(reticule.transform.position, new Vector3(t.position.x, t.position.y, 0), 10 * Time.deltaTime);
                        }
                        
                    }
                }
            }
        }
    }
    public void enddragreticule()
    {
        center_reticule = true;
    }


    /// <summary>
    /// Toggles listshow; Update then slides the list in or out.
    /// </summary>
    public void addobject()
    {
        if (listshow)
        {
            listshow = false;
        }
        else
        {
            listshow = true;
        }
    }

    public void nextcategory()
    {

        try
        {
            // Steps to the next name in categories. After Vehicles, index 3 is out of range and
            // the catch wraps to Objects. A label matching no category gives IndexOf -1, so index
            // 0, which is also Objects.
            listcategory.GetComponent<Text>().text = categories[categories.IndexOf(listcategory.GetComponent<Text>().text) + 1];
        }catch
        {
            listcategory.GetComponent<Text>().text = "Objects";
        }
        // Rebuilds the grid for the new category.
        loadoptions();
    }
}
