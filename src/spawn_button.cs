/*
 * Closes the HUD's spawn list, then passes this entry's own GameObject name to the player's
 * controller, which spawns and grabs that object.
 */
using UnityEngine;
using UnityEngine.UI;

public class spawn_button : MonoBehaviour
{
    public GameObject player;
    public GameObject hud;
    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.Find("Player");
        hud = GameObject.Find("HUD");
    }


    public void click()
    {   
        
        hud.GetComponent<hud_runner>().listshow = false;
        player.GetComponent<controller>().spawn(name);

    }
}
