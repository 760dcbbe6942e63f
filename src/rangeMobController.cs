/*
 * Drives a ranged enemy. Start sets lvl to the knight's level minus one, at least 1, and sizes hp
 * from it. A boss gets ten times the hp, 1.5 times the attack and a half-size status bar. Each
 * frame the mob fires when within a distance threshold of the knight. Once it is right of the
 * knight's collider center, it switches to the "dead" layer and moves off. Sword triggers cost hp;
 * at zero the mob grants experience and possibly a crystal, then destroys itself.
 */
using UnityEngine;

public class rangeMobController : MonoBehaviour
{
    Animator anim;
    Rigidbody2D rigidBody;

    public int runningSpeed, lvl, hpMultiplier, expMultiplier;
    public float atkMultiplier, defMultiplier;
    public GameObject statusBar, points, hitEffect, cryst;
    public RuntimeAnimatorController bulletAnimator;
    /// <summary>
    /// d marks the mob as dead. Once d is set, Update skips everything except the fall check.
    /// </summary>
    public bool d, boss;
    public float knightDistance;
    public AudioClip atkSound, dieSound, crystalSound;
    public AnimationClip atkAnim;

    int hp;
    knightController knightCtrl;
    LevelGenerate lvGen;
    GameObject knight, mobStatusBar;
    bool hit, atakin;
    statusBar statusBarScript;
    /// <summary>
    /// A random offset in [-0.5, 0.5] added to knightDistance, so the stopping distance differs
    /// from mob to mob.
    /// </summary>
    float distanceTrashold;
    AudioSource auso, deskAuso;
    PolygonCollider2D mobCol, knightCol;

    // Start is called before the first frame update
    void Start()
    {
        knight = GameObject.Find("knight");
        lvGen = GameObject.Find("level").GetComponent<LevelGenerate>();
        deskAuso = GameObject.Find("desk").GetComponent<AudioSource>();
        auso = GetComponent<AudioSource>();
        auso.volume = deskAuso.volume;
        knightCtrl = knight.GetComponent<knightController>();
        anim = GetComponent<Animator>();
        rigidBody = GetComponent<Rigidbody2D>();
        mobCol = GetComponent<PolygonCollider2D>();
        knightCol = knight.GetComponent<PolygonCollider2D>();
        // For example, knight level 1 or 2 gives lvl 1, and level 6 gives lvl 5.
        lvl = knightCtrl.lvl - 1;
        if (lvl < 1)
        {
            lvl = 1;
        }
        if (!boss)
        {
            // For example, lvl 5 with hpMultiplier 4 gives 20 hp, or 200 hp for a boss.
            hp = lvl * hpMultiplier;
            mobStatusBar = Instantiate(statusBar, new Vector3(transform.position.x, transform.position.y + Random.Range(1.5f, 2f), transform.position.z), Quaternion.identity, transform);
        }
        else
        {
            hp = lvl * hpMultiplier * 10;
            atkMultiplier = atkMultiplier * 1.5f;
            mobStatusBar = Instantiate(statusBar, new Vector3(transform.position.x, transform.position.y + Random.Range(2f, 2.5f), transform.position.z), Quaternion.identity, transform);
            mobStatusBar.transform.localScale = new Vector3(mobStatusBar.transform.localScale.x / 2, mobStatusBar.transform.localScale.y / 2, 0f);
        }
        hit = false;
        d = false;
        statusBarScript = mobStatusBar.GetComponent<statusBar>();
        // Both values start at hp so the bar begins full; Update copies hp to the bar every frame.
        statusBarScript.maxHp = hp;
        statusBarScript.hp = hp;
        distanceTrashold = Random.Range(-0.5f, 0.5f);
    }

    // Update is called once per frame
    void Update()
    {
        if (!d)
        {
            statusBarScript.hp = hp;
            if (hp <= 0)
            {
                die();
            }
            // Passing the knight's collider center moves the mob and its child 1 to the "dead"
            // layer. That stops its attacks and switches its movement to runningSpeed + 1.
            if (transform.position.x > knightCol.bounds.center.x)
            {
                gameObject.layer = LayerMask.NameToLayer("dead");
                transform.GetChild(1).gameObject.layer = LayerMask.NameToLayer("dead");
            }
            if (!knightCtrl.d)
            {
                if (gameObject.layer != LayerMask.NameToLayer("dead"))
                {
                    if (mobCol.Distance(knightCol).distance <= knightDistance + distanceTrashold)
                    {
                        atack();
                    }
                }
            }
            if (!hit)
            {
                // Velocity is only set in the "move" state and never during the 0.3 s after a hit,
                // so the knockback is not overwritten.
                if (anim.GetCurrentAnimatorStateInfo(0).IsName("move"))
                {
                    if (!knightCtrl.d)
                    {
                        if (gameObject.layer != LayerMask.NameToLayer("dead"))
                        {
                            // The mob moves at runningSpeed while farther than the threshold and
                            // at -runningSpeed within it, so it hovers around that distance.
                            if (mobCol.Distance(knightCol).distance > knightDistance + distanceTrashold)
                            {
                                rigidBody.velocity = new Vector2(runningSpeed, rigidBody.velocity.y);
                            }
                            else
                            {
                                rigidBody.velocity = new Vector2(-runningSpeed, rigidBody.velocity.y);
                            }
                        }
                        else
                        {
                            rigidBody.velocity = new Vector2(runningSpeed + 1, rigidBody.velocity.y);
                        }
                    }
                    else
                    {
                        // While the knight is dead, ordinary mobs move on at runningSpeed + 1 and
                        // a boss stands still.
                        if (!boss)
                        {
                            rigidBody.velocity = new Vector2(runningSpeed + 1, rigidBody.velocity.y);
                        }
                        else
                        {
                            rigidBody.velocity = new Vector2(0f, rigidBody.velocity.y);
                        }
                    }
                }
            }
        }
        // Falling below y 0 removes the mob, whether dead or alive.
        if (transform.position.y < 0)
        {
            destroy();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!hit)
        {
            // Any collider whose object name contains "sword" does damage. hit blocks repeat
            // damage until unhit runs 0.3 s later.
            if (collision.gameObject.name.Contains("sword"))
            {
                int dmgAmount = 0;
                if (knightCtrl.spec)
                {
                    // A special attack deals five times atk and rounds to nearest, while a normal
                    // hit rounds up. For example, atk 3 with defMultiplier 0.5 gives 2 normally
                    // and 8 for a special.
                    dmgAmount = Mathf.RoundToInt(knightCtrl.atk * 5 * defMultiplier);
                }
                else
                {
                    dmgAmount = Mathf.CeilToInt(knightCtrl.atk * defMultiplier);
                }
                rigidBody.velocity = new Vector2(-4f, 0f);
                dmgIt(dmgAmount);
                hit = true;
                Invoke("unhit", 0.3f);
                // The ray starts one unit right of the sword and casts left against the "mobs"
                // layer to find where to spawn the flipped hit effect.
                int layerMask = (1 << LayerMask.NameToLayer("mobs"));
                Vector2 pos = new Vector2(collision.transform.position.x + 1, collision.transform.position.y);
                RaycastHit2D hitRay = Physics2D.Raycast(pos, Vector2.left, Mathf.Infinity, layerMask);
                if (hitRay)
                {
                    GameObject hE = Instantiate(hitEffect, hitRay.point, Quaternion.identity);
                    hE.GetComponent<SpriteRenderer>().flipX = true;
                }
            }
        }
    }

    /// <summary>
    /// Lowers hp and spawns a yellow negative heart popup showing the amount. Death is checked by
    /// Update in a later frame, not here.
    /// </summary>
    public void dmgIt(int amount)
    {
        hp -= amount;
        GameObject point = Instantiate(points, new Vector3(transform.position.x + Random.Range(-3f, -1.1f), transform.position.y + Random.Range(1f, 2.1f), transform.position.z), Quaternion.identity);
        point.transform.localScale = new Vector3(1.1f, 1.1f, 0f);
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
        // Setting d stops Update from calling die again during the 0.5 s before removal.
        d = true;
        if (!boss)
        {
            // Experience is lvl × expTestMultiplier × expMultiplier, and ten times that for a
            // boss; for example, 5 × 2 × 3 = 30. crystalDropChance is a percentage, so 25 drops a
            // crystal on rolls up to 0.25.
            knightCtrl.exp += lvl * lvGen.expTestMultiplier * expMultiplier;
            if (Random.Range(0f, 1f) <= knightCtrl.crystalDropChance / 100f)
            {
                getCrystal();
            }
        }
        else
        {
            knightCtrl.exp += lvl * lvGen.expTestMultiplier * expMultiplier * 10;
            getCrystal();
        }
        anim.SetTrigger("die");
        // The delay lets the die animation play before the object is removed.
        Invoke("destroy", 0.5f);
    }

    void getCrystal()
    {
        lvGen.userCrystals++;
        auso.Stop();
        auso.clip = crystalSound;
        auso.Play();
        Instantiate(cryst, transform.position, Quaternion.identity);
    }

    void destroy()
    {
        Destroy(this.gameObject);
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
            drawBullet();
            // The cooldown shrinks as lvl rises but never drops below the attack animation length
            // plus 0.3 s. For example, lvl 10 with aspdLvl 5 gives 6 - 2 = 4 s.
            float countDown = 6f - (lvl / lvGen.aspdLvl);
            if (countDown < atkAnim.length + 0.3f)
            {
                countDown = atkAnim.length + 0.3f;
            }
            Invoke("unAtack", countDown);
        }
    }

    void drawBullet()
    {
        // Child 0 is cloned as the bullet at its own position, parented to the mob and given this
        // mob's bulletAnimator.
        GameObject fireSpot = transform.GetChild(0).gameObject;
        GameObject bullet = Instantiate(fireSpot, new Vector2(fireSpot.transform.position.x, fireSpot.transform.position.y), Quaternion.identity, transform);
        bullet.GetComponent<bulletController>().bulletAnimator = bulletAnimator;
    }

    void unAtack()
    {
        atakin = false;
    }

    private void OnDestroy()
    {
        // Removing a boss clears lvGen.BOSStime, however the boss was destroyed.
        if (boss)
        {
            if (lvGen.BOSStime)
            {
                lvGen.BOSStime = false;
            }
        }
    }
}
