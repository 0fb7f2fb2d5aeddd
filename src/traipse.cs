using UnityEngine;

/// <summary>
/// Follows target while keeping the offset it had at Start, with a random follow speed per
/// instance.
/// </summary>
public class traipse : MonoBehaviour
{
    public GameObject target;
    private Vector3 offset;
    private float speed;

    // Start is called before the first frame update
    void Start()
    {
        // Stored as target minus self, so subtracting it from the target's position gives back the
        // starting offset.
        offset = target.transform.position - transform.position;
        speed = Random.Range(5f, 10f);

    }

    // Update is called once per frame
    void Update()
    {
        transform.position = Vector3.Lerp(transform.position, target.transform.position - offset, Time.deltaTime * speed);
    }
}
