/*
 * Scrolls a stage-select camera horizontally by swiping. Each frame it takes its right limit from
 * main.lastStageButtonX. The back arrow shows only when x is above 1, and the forward arrow only
 * when x is below maxX - 1. While main's fade object is hidden, the first touch's drag moves the
 * camera. When the camera overshoots either end by more than 0.1, it eases back toward 0 or maxX.
 * moving is true while a drag is in progress.
 */
using UnityEngine;

public class cameraScript : MonoBehaviour
{
    public GameObject mainscript, backArrow, forwardArrow;
    public bool moving;

    main mn;
    float maxX;

    // Start is called before the first frame update
    void Start()
    {
        mn = mainscript.GetComponent<main>();
    }

    // Update is called once per frame
    void Update()
    {
        if(mn.lastStageButtonX != maxX)
        {
            maxX = mn.lastStageButtonX;
        }
        if(transform.position.x <= 1f)
        {
            backArrow.SetActive(false);
        }
        else
        {
            backArrow.SetActive(true);
        }
        if(transform.position.x >= maxX - 1f)
        {
            forwardArrow.SetActive(false);
        }
        else
        {
            forwardArrow.SetActive(true);
        }

        if (!mn.fade.activeSelf)
        {
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                if (!moving)
                {
                    moving = true;
                }
                Vector2 deltaPos = Input.GetTouch(0).deltaPosition;
                // The delta is negated so the view follows the finger. For example, a 20-pixel
                // rightward drag at 60 fps moves the camera 20 × (1/60) × 0.5 ≈ 0.17 units left.
                transform.Translate(-deltaPos.x * Time.deltaTime * 0.5f, 0f, 0f);
            }
            else
            {
                if (moving)
                {
                    moving = false;
                }
            }
            if (transform.position.x < (-0.1f))
            {
                // Lerping by deltaTime × 10 closes a fixed fraction of the gap each frame, so the
                // camera slows as it nears the edge.
                transform.position = Vector3.Lerp(transform.position, new Vector3(0f, 0f, -10f), Time.deltaTime * 10f);
            }
            if (transform.position.x > (maxX + 0.1f))
            {
                transform.position = Vector3.Lerp(transform.position, new Vector3(maxX, 0f, -10f), Time.deltaTime * 10f);
            }
        }
    }
}
