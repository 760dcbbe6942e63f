/*
 * Runs the player knight. Start and lvlUp derive every stat from lvl, and Update moves the knight
 * left while the run clip plays, handles low-hp reactions and levels it up. Pickup effects arrive
 * through the public chain methods, and enemy weapon triggers spend defence before hp. The flags
 * d, atakin, frozen and hit gate what each method may do, and timed Invoke calls clear them.
 * statusbarCheck copies hp, sp and def to the spawned status bar every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class knightController : MonoBehaviour {
    public int runningSpeed, lvl, exp, maxExp, expMultiplier, maxHp,hp, maxSp, sp, maxDef, def, plusHP, plusDef;
    /// <summary>
    /// Set once plusHP or plusDef has been folded into the max values, so a bonus set after Start
    /// is applied only once.
    /// </summary>
    private bool maxHpCheck, maxDefCheck;
    public Sprite shieldSprite;
    public GameObject StatusBar, knightPoints, hitEffect, DeathDialog;
    private GameObject emotion, knightStatusBar, knightcamera;
    private SpriteRenderer shield;
    private Rigidbody2D rigidBody;
    private Animator anim;
    private statusBar statusBarScript;
    /// <summary>
    /// d marks death: Update's main block and the public effect methods do nothing while it is
    /// true. spec stays true from a special attack until unAtack.
    /// </summary>
    public bool spec, d;
    public AnimationClip atkAnim;
    public int atk, defUpMultiplier, spUpMultiplier, expUpMultiplier, expDownMultiplier, hpUpMultiplier, hpDrainPercent, spDrainPercent, reflectPercent;
    public bool notFreezeInShield, lowHpShield;
    public float crystalDropChance;
    /// <summary>
    /// atakin blocks new attacks until unAtack runs. hit stops the running velocity for 0.2 s after
    /// a hit. Each emote flag makes its threshold emote fire once per downward crossing.
    /// </summary>
    private bool frozen, lessThanHalfEmote, lowHpEmote, hit, atakin;
    private timerScript timer;
    private AudioSource deskAusor, ausor;
    public AudioClip atackSound, lvUpSound, specialSound, dieSound;
    private LevelGenerate lvGen;

	void Start () {
        lvGen = GameObject.Find("level").GetComponent<LevelGenerate>();
        timer = GameObject.Find("timer").GetComponent<timerScript>();
        deskAusor = GameObject.Find("desk").GetComponent<AudioSource>();
        ausor = GetComponent<AudioSource>();
        ausor.volume = deskAusor.volume;
        // Child indices are fixed: 9 holds the shield sprite and 8 the emote cloud. The layer of
        // child 7 is switched in die and resurrect.
        shield = transform.GetChild(9).gameObject.GetComponent<SpriteRenderer>();
        emotion = transform.GetChild(8).gameObject;
        rigidBody = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        atk = lvl;

        // With lvl 3 and plusHP 0, maxHp is 30 and the knight starts at full hp.
        maxHp = lvl * 10 + plusHP;
        hp = maxHp;

        // The special meter gets cheaper as level rises: lvl 1 needs 200 sp, and from lvl 199 on
        // it stays at the floor of 2.
        maxSp = (201 - lvl);
        if (maxSp < 2) maxSp = 2;
        sp = 0;

        maxDef = lvl * 5;
        def = 0;

        // Experience needed grows with the square of level: lvl 3 needs 90.
        maxExp = lvl * lvl * 10;

        // The bar is parented to the knight so it follows it. statusBarScript must be set before
        // statusbarCheck is called.
        knightStatusBar = Instantiate(StatusBar, new Vector3(transform.position.x + 1.3f, transform.position.y + 1.5f, transform.position.z), Quaternion.identity, transform);
        knightStatusBar.transform.localScale = new Vector3(80, 60, 0);
        statusBarScript = knightStatusBar.GetComponent<statusBar>();
        statusbarCheck();
        knightcamera = GameObject.Find("level Camera");
    }
	
	void Update () {
        // The d flag makes die run only once. The bar is still refreshed after death so it shows
        // the final values.
        if (hp <= 0 && !d) die();
        statusbarCheck();
        if(!d){
            // Bottles and drains can push hp past the maximum, and this clamp trims the excess one
            // frame later.
            if (hp > maxHp) hp = maxHp;
            // A plusHP set after Start raises maxHp here and also refills hp.
            if(!maxHpCheck && plusHP > 0){
                maxHp = lvl * 10 + plusHP;
                hp = maxHp;
                maxHpCheck = true;
            }
            if (!maxDefCheck && plusDef > 0) {
                maxDef = lvl * 5 + plusDef;
                maxDefCheck = true;
            }
            // Reads the first clip on layer 0, so that layer must have a clip playing.
            if (!hit && anim.GetCurrentAnimatorClipInfo(0)[0].clip.name == "run")
                rigidBody.velocity = new Vector2(-runningSpeed, rigidBody.velocity.y);
            // This uses integer division: with maxHp 30 the threshold is 15. The flag rearms only
            // when hp climbs back above it.
            if (hp <= maxHp / 2 && !lessThanHalfEmote) {
                lessThanHalfEmote = true;
                emotion.GetComponent<emote>().emotion = "wah";
            } else if(hp > maxHp / 2 && lessThanHalfEmote){
                lessThanHalfEmote = false;
            }


            // The threshold is 20 percent in integers: maxHp 30 gives 6. With lowHpShield, each
            // crossing adds half of maxDef to def, and this line does not clamp def to maxDef.
            if (hp <= maxHp * 20 / 100 && !lowHpEmote) {
                lowHpEmote = true;
                emotion.GetComponent<emote>().emotion = "omg";
                if (lowHpShield) def += maxDef / 2;
            }
            else if (hp > maxHp * 20 / 100 && lowHpEmote) {
                lowHpEmote = false;
            }
            // At most one level per frame. lvlUp sets exp to 0, so any surplus over maxExp is
            // discarded.
            if(exp >= maxExp){
                lvlUp();
            }
            // The cyan tint marks that shield points currently block freezing (see iceCube).
            if(def > 0 && shield.sprite != shieldSprite){
                shield.sprite = shieldSprite;
                if (notFreezeInShield)
                    shield.color = new Color(0, 1, 1, 1);
                else
                    shield.color = Color.white;
            }
            if (def < 1) {
                shield.sprite = null;
            }
        }
	}
    void statusbarCheck() {
        statusBarScript.maxDef = maxDef;
        statusBarScript.def = def;
        statusBarScript.maxHp = maxHp;
        statusBarScript.hp = hp;
        statusBarScript.maxSp = maxSp;
        statusBarScript.sp = sp;
    }
    /// <summary>
    /// Spawns a floating number at a random offset up and right of the knight. sign picks the icon
    /// kind, and negative marks a loss.
    /// </summary>
    public void drawpts(string sign, int amount = 0, bool negative = false) {
        GameObject point = Instantiate(knightPoints, new Vector3(transform.position.x + Random.Range(0.5f, 1.6f), transform.position.y + Random.Range(1.0f, 2.1f), transform.position.z), Quaternion.identity);
        point.transform.localScale = new Vector3(1.1f, 1.1f, 0);
        point.GetComponent<points>().sign = sign;
        point.GetComponent<points>().amount = amount;
        point.GetComponent<points>().negative = negative;
    }
    /// <summary>
    /// Runs at half speed for 3 s of scaled time. The dead layer takes the knight and child 7 out
    /// of their usual layers. Pending triggers are reset so that only "die" plays, then the death
    /// dialog spawns with the same delay.
    /// </summary>
    void die() {
        d = true;
        ausor.Stop();
        ausor.clip = dieSound;
        ausor.Play();
        timer.stopTimer();
        Time.timeScale = 0.5f;
        Invoke("unTime", 3f);
        GameObject camera = GameObject.Find("level Camera");
        camera.GetComponent<knightCamera>().offset.x = 2.0f;
        gameObject.layer = LayerMask.NameToLayer("dead");
        transform.GetChild(7).gameObject.layer = LayerMask.NameToLayer("dead");
        sp = 0;
        anim.ResetTrigger("die");
        anim.ResetTrigger("special");
        anim.ResetTrigger("atack");
        anim.ResetTrigger("freeze");
        anim.ResetTrigger("run");
        anim.SetTrigger("die");
        emotion.GetComponent<emote>().emotion = "cry";
        rigidBody.velocity = Vector2.up * 5f;
        Invoke("deadDialog",3f);
    }
    void deadDialog() {
        Instantiate(DeathDialog);
    }
    /// <summary>
    /// For example, going from lvl 2 to 3 gives maxExp 90, maxHp 30+plusHP, maxSp 198 and maxDef
    /// 15+plusDef, with hp and def fully restored.
    /// </summary>
    void lvlUp() {
        ausor.Stop();
        ausor.clip = lvUpSound;
        ausor.Play();
        lvl += 1;
        exp = 0;
        maxExp = lvl * lvl * 10;
        atk += 1;
        maxHp = lvl * 10 + plusHP;
        hp = maxHp;
        maxSp = (201 - lvl);
        if (maxSp < 2) maxSp = 2;
        maxDef = lvl * 5 + plusDef;
        def = maxDef;
        drawpts("power");
        emotion.GetComponent<emote>().emotion = "ho";
    }
    /// <summary>
    /// Runs at half speed for 1 s, shakes the camera at 0.6 s and empties sp, so the next atack
    /// takes the normal branch.
    /// </summary>
    void special() {
        ausor.Stop();
        ausor.clip = specialSound;
        ausor.Play();
        spec = true;
        Time.timeScale = 0.5f;
        Invoke("unTime", 1);
        Invoke("camShake", 0.6f);
        anim.SetTrigger("special");
        emotion.GetComponent<emote>().emotion = "angry";
        sp = 0;
    }
    void camShake() {
        // knightCamera's Update counts this shake time down.
        knightcamera.GetComponent<knightCamera>().shakeDuration = 0.5f;
    }
    void unTime() {
        Time.timeScale = 1;
    }

    //these spesial triggers

    public void hpBottle(int chain) {
        if(!d){
            // The multiplier is chain minus 2: with maxHp 30 and a chain of 4, the gain is
            // ceil(6*2)=12 times hpUpMultiplier. A chain of 2 gives nothing.
            int amount = Mathf.CeilToInt(((float)maxHp / 5) * (chain - 2)) * hpUpMultiplier;
            hp += amount;
            drawpts("heart", amount);
        }
    }
    public void spBottle(int chain) {
        if(!d){
            // A chain of 5 gives 3*4=12 times spUpMultiplier. There is no clamp, and once sp
            // reaches maxSp the next atack becomes a special.
            int amount = (chain - 2) * 4 * spUpMultiplier;
            sp += amount;
            drawpts("bottle", amount);
        }
    }
    public void coin(int chain) {
        if(!d){
            // The integer product is formed left to right and divided last, so truncation happens
            // after all the multiplying. expDownMultiplier must be nonzero.
            exp += lvl * lvGen.expTestMultiplier * (chain - 2) * expMultiplier * expUpMultiplier / expDownMultiplier;
        }
    }
    public void defShield(int chain) {
        if(!d){
            // With maxDef 15 and a chain of 3, the gain is ceil(3)=3 times defUpMultiplier, then
            // capped at maxDef.
            int amount = Mathf.CeilToInt(((float)maxDef / 5) * (chain - 2)) * defUpMultiplier;
            def += amount;
            if (def > maxDef) def = maxDef;
            drawpts("shield", amount);
        }
    }
    public void iceCube(int chain) {
        // The freeze lasts chain minus 2 seconds. With notFreezeInShield, any remaining def
        // prevents it. While frozen, both attacks and new freezes are refused.
        if(!d && !frozen){
            if(notFreezeInShield){
                if (def < 1){
                    anim.SetTrigger("freeze");
                    frozen = true;
                    Invoke("unfreeze", 1 * (chain - 2));
                }
            }else{
                anim.SetTrigger("freeze");
                frozen = true;
                Invoke("unfreeze", 1 * (chain - 2));
            }
        }
    }
    /// <summary>
    /// Each entry counts extra items, and adding 2 turns count x into multiplier x in the chain
    /// methods. The order is coin, hp, sp, def, so the array needs at least four elements.
    /// </summary>
    public void bonusBomb(int[] chain) {
        if(!d){
            if (chain[0] > 0)
                coin(chain[0] + 2);
            if (chain[1] > 0)
                hpBottle(chain[1] + 2);
            if (chain[2] > 0)
                spBottle(chain[2] + 2);
            if (chain[3] > 0)
                defShield(chain[3] + 2);
        }
    }
    /// <summary>
    /// Restarts running only if the knight is still alive.
    /// </summary>
    void unfreeze() {
        frozen = false;
        if(!d)
            anim.SetTrigger("run");
    }


    private void OnTriggerEnter2D(Collider2D collision) {
        // Damage is ceil(lvl*atkMultiplier) of the attacking mob, found as a melee mob first and a
        // ranged mob otherwise. Reflection returns its percentage of the full damage before
        // defence applies.
        if (collision.tag == "weap") {
            int dmg = 0;
            if(collision.gameObject.GetComponentInParent<meleeMobController>() != null){
                var target = collision.gameObject.GetComponentInParent<meleeMobController>();
                dmg = Mathf.CeilToInt(target.lvl * target.atkMultiplier);
                if(reflectPercent > 0){
                    target.dmgIt(Mathf.CeilToInt(dmg * reflectPercent/100f));
                }
            }
            else{
                var target = collision.gameObject.GetComponentInParent<rangeMobController>();
                dmg = Mathf.CeilToInt(target.lvl * target.atkMultiplier);
                if (reflectPercent > 0) {
                    target.dmgIt(Mathf.CeilToInt(dmg * reflectPercent / 100f));
                }
            }

            // The small rightward knockback applies only when no shield points are left.
            if(def < 1){
                rigidBody.velocity = new Vector2(0.5f, rigidBody.velocity.y);
            }

            // Defence absorbs first. With def 10 and dmg 4, def becomes 6 and hp is untouched.
            // With def 5 and dmg 8, the knight shows a 5 shield loss and a 3 heart loss, def
            // becomes 0 and hp drops by 3.
            if (def >= dmg){
                if(def > 0){
                    drawpts("shield", dmg, true);
                }
                def -= dmg;
                dmg = 0;
            }
            else{
                if (def > 0){
                    drawpts("shield", def, true);
                }
                dmg -= def;

                drawpts("heart", dmg, true);
                def = 0;
            }

            hp -= dmg;
            hit = true;
            Invoke("unhit", 0.2f);
            // The level layer only, cast rightward from just left of the weapon to place the hit
            // effect.
            var layerMask = 1 << LayerMask.NameToLayer("level");
            var pos = new Vector2(collision.transform.position.x - 1f, collision.transform.position.y);
            var hit2d = Physics2D.Raycast(pos, Vector2.right, layerMask: layerMask, distance: Mathf.Infinity);
            if (hit2d) {
                Instantiate(hitEffect, hit2d.point, Quaternion.identity);
            }
        }
    }

    void unhit() {
        if (hit) {
            hit = false;
        }
    }
    /// <summary>
    /// Below maxSp this is a normal attack locked by the level cooldown. At full sp it is a special
    /// locked for 1 s. Drains apply on both paths, but sp gained here is wiped by special.
    /// </summary>
    public void atack() {
        if(!d){
            if (sp < maxSp) {
                if (!atakin && !frozen)
                {
                    if (hpDrainPercent > 0)
                    {
                        int amount = Mathf.CeilToInt((maxHp * hpDrainPercent / 100f));
                        drawpts("heart", amount);
                        hp += amount;
                    }
                    if (spDrainPercent > 0)
                    {
                        int amount = Mathf.CeilToInt((maxSp * spDrainPercent / 100f));
                        drawpts("bottle", amount);
                        sp += amount;
                    }
                    ausor.Stop();
                    ausor.clip = atackSound;
                    ausor.Play();
                    anim.SetTrigger("atack");
                    // Cooldown shrinks with level but never below the attack clip length.
                    var cooldown = 4f - lvl / lvGen.aspdLvl;

                    if (cooldown < atkAnim.length) cooldown = atkAnim.length;
                    Invoke("unAtack", cooldown);
                    atakin = true;
                }
            } else {
                if (!atakin && !frozen)
                {
                    if (hpDrainPercent > 0)
                    {
                        int amount = Mathf.CeilToInt((maxHp * hpDrainPercent / 100f));
                        drawpts("heart", amount);
                        hp += amount;
                    }
                    if (spDrainPercent > 0)
                    {
                        int amount = Mathf.CeilToInt((maxSp * spDrainPercent / 100f));
                        drawpts("bottle", amount);
                        sp += amount;
                    }
                    special();
                    Invoke("unAtack", 1);
                    atakin = true;
                }
            }
        }
    }
    /// <summary>
    /// Also ends the special state begun by special.
    /// </summary>
    void unAtack() {
        atakin = false;
        spec = false;
    }
    /// <summary>
    /// Restores full hp and def, points the camera offset back, returns the layers to "level" and
    /// "weaps", and resumes the timer. d is cleared last.
    /// </summary>
    public void resurrect(){
        hp = maxHp;
        def = maxDef;
        GameObject camera = GameObject.Find("level Camera");
        camera.GetComponent<knightCamera>().offset.x = -1.0f;
        gameObject.layer = LayerMask.NameToLayer("level");
        transform.GetChild(7).gameObject.layer = LayerMask.NameToLayer("weaps");
        emotion.GetComponent<emote>().emotion = "ho";
        timer.runTimer();
        anim.SetTrigger("run");
        d = false;
    }

    public void quitLevel(){
        // While the fade object is active a quit is already underway, so repeated calls are
        // ignored. The start scene loads after 0.6 s of fading.
        if(lvGen.fadeDesk.activeSelf == false){
            lvGen.fadeinpls();
            Invoke("quitToStart", 0.6f);
        }
    }
    void quitToStart(){
        SceneManager.LoadScene("start");
    }
}
