/*
 * Spawns a rainDrop every time seconds for as long as the object lives. Each drop is placed at a
 * random x offset between startRect.x and endRect.x from the level camera, and at an absolute
 * random y between startRect.y and endRect.y.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class pirateshipRain : MonoBehaviour
{
    public GameObject rainDrop;
    public float time;
    public Vector2 startRect;
    public Vector2 endRect;
    
    GameObject lvlCam;
    float lvCamPosX;

    void Start()
    {
        lvlCam = GameObject.Find("level Camera");

        StartCoroutine(rain());
    }

    IEnumerator rain()
    {
        while (true)
        {
            yield return new WaitForSeconds(time);
            lvCamPosX = lvlCam.transform.position.x;
            Instantiate(rainDrop, new Vector2(lvCamPosX + Random.Range(startRect.x, endRect.x), Random.Range(startRect.y, endRect.y)), Quaternion.identity);
        }
    }
}
