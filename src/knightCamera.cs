using UnityEngine;

public class knightCamera : MonoBehaviour {

    public float FollowSpeed = 2.0f;
    public Vector3 offset;
    public Transform Target;
    public float shakeDuration, shakeAmount = 0.3f, decreaseFactor = 1.0f;

    Vector3 originalPos;

    void Start()
    {
        originalPos = transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 newPos = Target.position + offset;
        // Height comes from the offset alone, so the camera never follows the target vertically.
        newPos.y = offset.y;
        newPos.z = -10f;
        transform.position = Vector3.Lerp(originalPos, newPos, FollowSpeed * Time.deltaTime);
        // Captured after the lerp each frame, and the lerp starts from it, so the shake jitters
        // around the followed position rather than accumulating.
        originalPos = transform.localPosition;
        if (shakeDuration > 0)
        {
            transform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;
            shakeDuration -= Time.deltaTime * decreaseFactor;
        }
    }
}
