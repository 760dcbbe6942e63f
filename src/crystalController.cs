/*
 * Slides a spawned crystal along distance each frame and destroys it once lifetime seconds have
 * passed.
 */
using UnityEngine;

public class crystalController : MonoBehaviour
{
    public Vector2 distance;
    public float lifetime;

    Vector2 startPos;

    void Start()
    {
        Destroy(gameObject, lifetime);
        startPos = transform.position;
    }

    void Update()
    {
        transform.position = Vector2.Lerp(startPos, startPos += distance, Time.deltaTime);
    }
}
