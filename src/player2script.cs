/*
 * Drives a second character that runs left and mirrors its hp, sp and def to a spawned status bar
 * every frame. Other code steers it through public fields: animationTrigger names an Animator
 * trigger fired each frame, and "die" marks it dead, moves it and child 7 to the "dead" layer and
 * pops it upward. Emotes react to hp crossing half and a fifth of maxHp.
 */
using UnityEngine;

public class player2script : MonoBehaviour
{

    public int runningSpeed;
    public Sprite shieldSprite;

    public GameObject StatusBar;
    public bool d;    
    public AnimationClip atkAnim;


    GameObject emotion;
    GameObject knightStatusBar;

    Rigidbody2D rigidBody;

    SpriteRenderer shield;
    
    Animator anim;

    statusBar statusBarScript;

    bool lessThanHalfEmote;
    bool lowHpEmote;

    [Header("Character Stats")]
    public string animationTrigger;
    public int lvl;
    public int maxHp;
    public int hp;
    public int maxSp;
    public int sp;
    public int maxDef;
    public int def;
    public bool hit;


    void Start()
    {
        shield = transform.GetChild(9).gameObject.GetComponent<SpriteRenderer>();
        emotion = transform.GetChild(8).gameObject;
        rigidBody = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();

        // Parented to the character, offset up and right, and scaled to 80 by 60.
        knightStatusBar = Instantiate(StatusBar, new Vector3(transform.position.x + 1.3f, transform.position.y + 1.5f, transform.position.z), Quaternion.identity, transform);
        knightStatusBar.transform.localScale = new Vector3(80, 60, 0);
        statusBarScript = knightStatusBar.GetComponent<statusBar>();
        // Fills the bar right away rather than waiting for this script's first Update.
        statusbarCheck();
    }

    void Update()
    {
        statusbarCheck();
        if (!d)
        {
            if (hit)
            {
                // Only with no shield left does a hit push the character right at 0.5 units per
                // second.
                if(def < 1)
                {
                    rigidBody.velocity = new Vector2(.5f, rigidBody.velocity.y);
                }
            }

            // An empty trigger means no request; a non-empty one is re-sent every frame until it
            // is changed.
            if (animationTrigger != string.Empty)
            {
                anim.SetTrigger(animationTrigger);
            }

            if (animationTrigger == "die")
            {
                d = true;
                gameObject.layer = LayerMask.NameToLayer("dead");
                transform.GetChild(7).gameObject.layer = LayerMask.NameToLayer("dead");
                emotion.GetComponent<emote>().emotion = "cry";
                rigidBody.velocity = Vector2.up * 5;
            }
       
            // Running speed is applied only while the current clip is named "run" and the
            // character is not hit.
            if (!hit && anim.GetCurrentAnimatorClipInfo(0)[0].clip.name == "run")
            {
                rigidBody.velocity = new Vector2(-runningSpeed, rigidBody.velocity.y);
            }


            // Each flag lets its emote fire once per downward crossing and is cleared when hp
            // climbs back above. For maxHp 100 the thresholds are hp 50 and hp 20.
            if (hp <= maxHp / 2 && !lessThanHalfEmote)
            {
                lessThanHalfEmote = true;
                emotion.GetComponent<emote>().emotion = "wah";
            }
            if (hp > maxHp / 2 && lessThanHalfEmote)
            {
                lessThanHalfEmote = false;
            }

            if (hp <= maxHp*.2 && !lowHpEmote)
            {
                lowHpEmote = true;
                emotion.GetComponent<emote>().emotion = "omg";
            }
            if (hp > maxHp*.2 && lowHpEmote)
            {
                lowHpEmote = false;
            }

            if (def > 0 && shield.sprite != shieldSprite)
            {
                shield.sprite = shieldSprite;
            }
            if (def < 1)
            {
                shield.sprite = null;
            }
        }     
    }

    void statusbarCheck()
    {
        statusBarScript.maxDef = maxDef;
        statusBarScript.def = def;
        statusBarScript.maxHp = maxHp;
        statusBarScript.hp = hp;
        statusBarScript.maxSp = maxSp;
        statusBarScript.sp = sp;
    }
}
