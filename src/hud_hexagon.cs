/*
 * Each frame, eases this element's scale toward zero while the HUD's spawn list is shown and back
 * to one otherwise. The easing rate is redrawn at random between 5 and 20 every frame.
 */
using UnityEngine;

public class hud_hexagon : MonoBehaviour
{

    public GameObject hud;

    private float speed;
    // Use this for initialization
    void Start()
    {
        hud = GameObject.Find("HUD");
        
    }

    // Update is called once per frame
    void Update()
    {
        speed = Random.Range(5f, 20f);
        if (hud.GetComponent<hud_runner>().listshow)
        {
            transform.localScale = Vector3.Lerp(transform.localScale, Vector2.zero, Time.deltaTime * speed);
        }
        else
        {
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one, Time.deltaTime * speed);
        }
    }
}
