/*
 * Drives a bullet. Only instantiated copies, whose names contain "Clone", get the animator and a
 * dynamic body. They then fly right at moveSpeed until they are 0.8 units past the knight, where
 * they are destroyed.
 */
using UnityEngine;

public class bulletController : MonoBehaviour
{
    public RuntimeAnimatorController bulletAnimator;
    public int moveSpeed;

    GameObject knight;
    Rigidbody2D rig;
    bool clone;

    void Start()
    {
        // Unity appends "(Clone)" to instantiated names, so the placed template never moves.
        if (gameObject.name.Contains("Clone"))
        {
            GetComponent<Animator>().runtimeAnimatorController = bulletAnimator;
            knight = GameObject.Find("knight");
            rig = GetComponent<Rigidbody2D>();
            rig.isKinematic = false;
            clone = true;
        }
        
    }

    
    void Update()
    {
        if (clone)
        {
            if (transform.position.x >= knight.transform.position.x + .8f)
            {
                Destroy(gameObject);
            }
            else
            {
                rig.velocity = new Vector2(moveSpeed, 0);
            }
        }
    }
}
