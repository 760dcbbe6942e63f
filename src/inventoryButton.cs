/*
 * Sets inv to true on a completed click; nothing here ever resets it.
 */
using UnityEngine;

public class inventoryButton : MonoBehaviour
{
    public bool inv;

    private void OnMouseUpAsButton()
    {
        inv = true;
    }
}
