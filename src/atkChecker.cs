/*
 * While its trigger overlaps a collider tagged "mob", repeatedly calls atack on the
 * knightController taken from knt in Start.
 */
using UnityEngine;

public class atkChecker : MonoBehaviour
{
    public GameObject knt;
    knightController kntScript;

    void Start()
    {
        kntScript = knt.GetComponent<knightController>();
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "mob")
        {
            kntScript.atack(); 
        }
    }

}
