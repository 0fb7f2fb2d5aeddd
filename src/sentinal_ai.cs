using UnityEngine;

public class sentinal_ai : MonoBehaviour
{
    public GameObject target;
    // Start is called before the first frame update
    void Start()
    {
        target = GameObject.Find("Player");
    }

    void FixedUpdate()
    {
        // Turns about 5*dt of the way toward the object named "Player" each step; that object must
        // exist when this starts.
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(target.transform.position - transform.position), (5 * Time.deltaTime));
    }
}
