/*
 * Runs one melee enemy: it scales hp to the knight's level, runs at runningSpeed, attacks when its
 * collider comes within 0.2 of the knight's, takes sword damage from trigger hits, and on death
 * grants exp and may drop a crystal. Update drives movement and these checks, OnTriggerEnter2D and
 * dmgIt lower hp, and die, getCrystal and destroy finish it. Boss instances get ten times the hp
 * and exp, 1.5 times atkMultiplier and a guaranteed crystal. The hit flag, cleared 0.3 s later by
 * unhit, and atakin, cleared by unAtack, gate repeat hits and attacks.
 */
using UnityEngine;

public class meleeMobController : MonoBehaviour
{   
    
    public AudioClip atkSound;
    public AudioClip dieSound;
    public AudioClip crystalSound;
    public AnimationClip atkAnim;

    public int runningSpeed;
    public int lvl;
    public int hpMultiplier;
    public int expMultiplier;
    public float atkMultiplier;
    public float defMultiplier;
    public GameObject statusBar;
    public GameObject points;
    public GameObject hitEffect;
    public GameObject cryst;

    /// <summary>
    /// Set once the mob has died; later Update frames then skip everything except the fall check.
    /// </summary>
    public bool d;
    public bool boss;

    Animator anim;
    Rigidbody2D rigidBody;
    int hp;

    knightController knightCtrl;
    LevelGenerate lvGen;
    GameObject knight;

    bool hit;
    bool atakin;

    GameObject mobStatusBar;
    statusBar statusBarScript;
    AudioSource auso;
    AudioSource deskAuso;
    PolygonCollider2D mobCol;
    PolygonCollider2D knightCol;

    void Start()
    {
        knight = GameObject.Find("knight");
        lvGen = GameObject.Find("level").GetComponent<LevelGenerate>();
        deskAuso = GameObject.Find("desk").GetComponent<AudioSource>();
        auso = GetComponent<AudioSource>();
        auso.volume = deskAuso.volume;

        knightCtrl = knight.GetComponent<knightController>();
        anim = GetComponent < Animator>();
        rigidBody = GetComponent<Rigidbody2D>();
        mobCol = GetComponent<PolygonCollider2D>();
        knightCol = knight.GetComponent<PolygonCollider2D>();

        // Copied once at spawn, so hp, exp reward and attack timing do not follow later knight
        // level-ups.
        lvl = knightCtrl.lvl;

        if (!boss)
        {
            hp = lvl * hpMultiplier;
            // Parented to the mob so it moves with it, at a random height between 1.5 and 2 units
            // above.
            mobStatusBar = Instantiate(statusBar, new Vector3(transform.position.x, transform.position.y + Random.Range(1.5f, 2f), transform.position.z), Quaternion.identity, transform);
        }
        else
        {
            hp = lvl * hpMultiplier * 10;
            atkMultiplier *= 1.5f;
            mobStatusBar = Instantiate(statusBar, new Vector3(transform.position.x, transform.position.y + Random.Range(2.5f, 3f), transform.position.z), Quaternion.identity, transform);
            // The boss bar is halved in x and y.
            mobStatusBar.transform.localScale = new Vector3(mobStatusBar.transform.localScale.x / 2, mobStatusBar.transform.localScale.y / 2, 0);
        }
        hit = false;
        d = false;
        statusBarScript = mobStatusBar.GetComponent<statusBar>();
        // Both start equal, so the bar opens full.
        statusBarScript.maxHp = hp;
        statusBarScript.hp = hp;
    }

    
    void Update()
    {
        if (!d)
        {
            // Pushed every frame; statusBar redraws only when the value actually changes.
            statusBarScript.hp = hp;

            // die sets d, so it runs only once even though hp stays at or below zero.
            if (hp <= 0)
                die();

            // Once the mob passes the knight's collider centre, it and child 1 move to the "dead"
            // layer, which also disables the attack check below.
            if (transform.position.x > knightCol.bounds.center.x)
            {
                gameObject.layer = LayerMask.NameToLayer("dead");
                transform.GetChild(1).gameObject.layer = LayerMask.NameToLayer("dead");
            }

            if (!knightCtrl.d && gameObject.layer != LayerMask.NameToLayer("dead"))
            {
                // This is the gap between the two polygon colliders, and under 0.2 units counts as
                // contact; atack ignores calls while atakin is set.
                if (mobCol.Distance(knightCol).distance < 0.2f)
                {
                    atack();
                }

            }

            // Speed is only driven while the Animator is in "move" and the mob is not knocked
            // back. After the knight dies, ordinary mobs run one unit faster and bosses stop.
            if (!hit)
            {
                if (anim.GetCurrentAnimatorStateInfo(0).IsName("move"))
                {
                    if (!knightCtrl.d)
                        rigidBody.velocity = new Vector2(runningSpeed, rigidBody.velocity.y);
                    else if (!boss)
                        rigidBody.velocity = new Vector2(runningSpeed + 1, rigidBody.velocity.y);
                    else
                        rigidBody.velocity = new Vector2(0, rigidBody.velocity.y);
                }
            }
        }

        // Falling below y 0 removes the mob whether it is alive or dead.
        if (transform.position.y < 0)
            destroy();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // hit blocks further sword damage until unhit runs 0.3 s later.
        if (!hit && collision.gameObject.name.Contains("sword"))
        {
            int damage = 0;

            // With atk 10 and defMultiplier 0.8, spec gives round(40) = 40; otherwise the damage
            // is ceil(8) = 8.
            if (knightCtrl.spec)
                damage = Mathf.RoundToInt(knightCtrl.atk * 5*defMultiplier);
            else
                damage = Mathf.CeilToInt(knightCtrl.atk*defMultiplier);

            dmgIt(damage);

            // Knockback to the left; while hit is set, Update does not overwrite this velocity.
            rigidBody.velocity = new Vector2(-4, 0);

            

            hit = true;
            Invoke("unhit", .3f);

            //----------------HIT EFFECT !!!!!--------------------

            int layermask = (1 << LayerMask.NameToLayer("mobs"));
            Vector2 origin = new Vector2(collision.transform.position.x + 1, collision.transform.position.y);
            // A ray cast left from one unit right of the sword, against the mobs layer only,
            // places the effect at the first mob edge it meets; with no hit, no effect appears.
            var rayHit = Physics2D.Raycast(origin, Vector2.left, Mathf.Infinity, layermask);
            if (rayHit)
            {
                GameObject hit_effect = Instantiate(hitEffect, rayHit.point, Quaternion.identity);
                hit_effect.GetComponent<SpriteRenderer>().flipX = true;
            }
        }
    }

    public void dmgIt(int amount)
    {
        // hp may drop below zero; Update catches that on the next frame.
        hp -= amount;

        // Spawns a floating points label left of and above the mob that shows the loss as a yellow
        // heart.
        GameObject point = Instantiate(points, new Vector3(transform.position.x + Random.Range(-3f, -1.1f), transform.position.y + Random.Range(1f, 2.1f), transform.position.z), Quaternion.identity);
        point.transform.localScale = new Vector3(1.1f, 1.1f, 0);
        point.GetComponent<points>().heartNegative = Color.yellow;
        point.GetComponent<points>().sign = "heart";
        point.GetComponent<points>().amount = amount;
        point.GetComponent<points>().negative = true;
    }

    void die()
    {
        auso.Stop();
        auso.clip = dieSound;
        auso.Play();

        gameObject.layer = LayerMask.NameToLayer("dead");
        transform.GetChild(1).gameObject.layer = LayerMask.NameToLayer("dead");
        d = true;

        if (!boss)
        {
            // Exp gained is lvl × expTestMultiplier × expMultiplier, e.g. 5 × 1 × 3 = 15; ordinary
            // mobs then drop a crystal with crystalDropChance percent odds.
            knightCtrl.exp += lvl * lvGen.expTestMultiplier * expMultiplier;

            if (Random.Range(0f, 1f) <= knightCtrl.crystalDropChance / 100f)
                getCrystal();
        }
        else
        {
            knightCtrl.exp += lvl * lvGen.expTestMultiplier * expMultiplier*10;
            getCrystal();
        }
        anim.SetTrigger("die");
        // Leaves 0.5 s for the die animation before removal.
        Invoke("destroy", .5f);
    }

    void getCrystal()
    {
        // Counts the crystal on the level and spawns a visual crystal at the mob's position.
        lvGen.userCrystals++;

        auso.Stop();
        auso.clip = crystalSound;
        auso.Play();

        Instantiate(cryst, transform.position, Quaternion.identity);
    }

    void destroy()
    {
        Destroy(gameObject);
    }

    void unhit()
    {
        hit = false;
    }

    void atack()
    {
        if (!atakin)
        {
            atakin = true;

            auso.Stop();
            auso.clip = atkSound;
            auso.Play();

            anim.SetTrigger("atack");
            // With lvl 7 and aspdLvl 3.5 this gives 5 - 2 = 3 s; the cooldown is
            // never shorter than the attack animation.
            float timing = 5 - lvl / lvGen.aspdLvl;

            if (timing < atkAnim.length)
                timing = atkAnim.length;

            Invoke("unAtack", timing);
        }
    }

    void unAtack()
    {
        atakin = false;
    }

    private void OnDestroy()
    {
        // Clears the level's BOSStime flag when a boss is removed, whether it was killed or fell.
        if (boss && lvGen.BOSStime)
            lvGen.BOSStime = false;
    }
}
