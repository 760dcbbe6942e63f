/*
 * Activates canv when this object's collider is pressed; nothing here hides it again.
 */
using UnityEngine;

public class plusScript : MonoBehaviour
{
    public GameObject canv;

    private void OnMouseDown()
    {
        canv.SetActive(true);
    }
}
