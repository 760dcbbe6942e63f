/*
 * Handles input on one tile: a click selects it, or swaps it with an already selected adjacent
 * tile; a drag past a pixel threshold swaps it with the nearest tile in the swipe direction.
 * Selection lives in the desk's currentTile and prevousTile, shared by all tiles, and input is
 * ignored while the timer is paused or stopped or the desk is moving. isBomb is set and cleared by
 * the desk and passed to swap to choose a bomb clear.
 */
using System.Collections.Generic;
using UnityEngine;

public class tileController : MonoBehaviour
{
    public LayerMask layerMask;

    public GameObject SelectionFrame;

    public bool isBomb;

    timerScript TimerScript;

    GameObject selFrame;

    Vector3 mousePos;
    deskController mainScript;

    private void Awake()
    {
        // Looks up the objects named "desk" and "timer", so both must exist in the scene when the
        // tile wakes.
        mainScript = GameObject.Find("desk").GetComponent<deskController>();
        TimerScript = GameObject.Find("timer").GetComponent<timerScript>(); 
    }

    private void OnMouseDown()
    {
        if (!TimerScript.paused && !TimerScript.stoped)
        {
            // Recorded before the isMoving check; it is the starting point getSwipeDirection
            // measures the drag from.
            mousePos = Input.mousePosition;
            if (!mainScript.isMoving)
            {
                mainScript.prevousTile = mainScript.currentTile;
                mainScript.currentTile = gameObject;

                // Clicking the selected tile again deselects it. Otherwise the old selection loses
                // its frame, and an adjacent pair is swapped while a distant click just selects
                // the new tile.
                if (mainScript.currentTile != mainScript.prevousTile)
                {
                    if (mainScript.prevousTile != null)
                    {
                        mainScript.prevousTile.GetComponent<tileController>().deselect();
                        if (isNear(mainScript.currentTile, mainScript.prevousTile))
                        {
                            // The bomb flag comes from the first selected tile, which is passed as
                            // tile2, the tile a bomb clear starts from.
                            StartCoroutine(mainScript.swap(mainScript.currentTile, mainScript.prevousTile, mainScript.prevousTile.GetComponent<tileController>().isBomb));
                        }
                        else
                        {
                            select();
                        }
                    }
                    else
                    {
                        select();
                    }
                }
                else
                {
                    deselect();
                    mainScript.currentTile = null;
                }
            }
        }
    }

    private void OnMouseDrag()
    {
        if (!TimerScript.paused && !TimerScript.stoped)
        {
            // currentTile is non-null only after OnMouseDown selected a tile, so a drag that began
            // as a deselecting click does nothing.
            if (!mainScript.isMoving && mainScript.currentTile != null)
            {
                Vector2 dirction = getSwipeDirection();
                if (dirction != Vector2.zero)
                {
                    RaycastHit2D hit = Physics2D.Raycast(transform.position, dirction, Mathf.Infinity, layerMask);
                    if (hit)
                    {
                        deselect();
                        mainScript.currentTile = hit.collider.gameObject;
                        mainScript.prevousTile = gameObject;
                        // This tile goes in as tile2, so its own isBomb decides a bomb clear.
                        StartCoroutine(mainScript.swap(mainScript.currentTile, mainScript.prevousTile, this.isBomb));
                    }
                }
            }
        }
    }

    public void select()
    {
        // Parented to the tile so the frame moves with it; deselect destroys it.
        selFrame = Instantiate(SelectionFrame, (Vector2)transform.position, Quaternion.identity); 
        selFrame.transform.parent = transform; 
    }
    public void deselect()
    {
        Destroy(selFrame);
    }

    bool isNear(GameObject curr, GameObject prev)
    {
       if (getNear(curr).Contains(prev))
       {
          return true;
       }
       return false; 
    }

    /// <summary>
    /// The neighbours are the first tile hit in each of the four directions from this tile's
    /// centre.
    /// </summary>
    List<GameObject> getNear(GameObject tile)
    {
        List<GameObject> nearTiles = new List<GameObject>();
        RaycastHit2D hit = Physics2D.Raycast(tile.transform.position, Vector2.up, Mathf.Infinity, layerMask);
        if (hit.collider != null)
        {
            nearTiles.Add(hit.collider.gameObject);
        } 
        hit = Physics2D.Raycast(tile.transform.position, -Vector2.up, Mathf.Infinity, layerMask);
        if (hit.collider != null)
        {
            nearTiles.Add(hit.collider.gameObject);
        }
        hit = Physics2D.Raycast(tile.transform.position, -Vector2.right, Mathf.Infinity, layerMask);
        if (hit.collider != null)
        {
            nearTiles.Add(hit.collider.gameObject);
        }
        hit = Physics2D.Raycast(tile.transform.position, Vector2.right, Mathf.Infinity, layerMask);
        if (hit.collider != null)
        {
            nearTiles.Add(hit.collider.gameObject);
        }
        return nearTiles;
    }
       
    Vector2 getSwipeDirection()
    {
        Vector3 swipeDir = Input.mousePosition - mousePos;
        int sensetive = 36;
        swipeDir.Normalize();
        float dotProduct = Vector3.Dot(swipeDir, Vector3.up);

        // Drags shorter than 36 pixels give no direction.
        if (Vector3.Distance(mousePos, Input.mousePosition) < sensetive)
        {
            return Vector2.zero;
        }
        // A dot product of at least 0.5 means within 60 degrees of up. The vertical test runs
        // first, so a 45-degree drag counts as vertical. Example: a drag of (40, 10) pixels is
        // about 41 long; normalized it is about (0.97, 0.24), so up fails and right succeeds.
        if (dotProduct >= 0.5)
        {
            return Vector2.up;
        }
        else if (dotProduct <= -0.5)
        {
            return -Vector2.up;
        }
        dotProduct = Vector3.Dot(swipeDir, Vector3.right);
        if (dotProduct >= 0.5)
        {
            return Vector2.right;
        }
        else if (dotProduct <= -0.5)
        {
            return -Vector2.right;
        }

        return Vector2.zero;
    }

}
