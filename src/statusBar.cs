/*
 * Clamps hp, sp and def into 0 to their maximum and converts each into a 0 to 10 step value for
 * its child bar: child 0 for armor, 1 for hp and 2 for sp. Only a value that changed since the
 * last frame is recomputed.
 */
using UnityEngine;

public class statusBar : MonoBehaviour
{
    public int maxDef;
    public int def;
    public int maxHp;
    public int hp;
    public int maxSp;
    public int sp;


    int curDef;
    int curHp;
    int curSp;

    statusBarArmor armorBar;
    statusBarHP hpBar;
    statusBarSP spBar;

    void Start()
    {
        armorBar = transform.GetChild(0).gameObject.GetComponent<statusBarArmor>();
        hpBar = transform.GetChild(1).gameObject.GetComponent<statusBarHP>();
        spBar = transform.GetChild(2).gameObject.GetComponent<statusBarSP>();

        // -1 matches no value, so the first Update fills all three bars.
        curDef = -1;
        curHp = -1;
        curSp = -1;
    }
    void Update()
    {
        if(def != curDef)
        {
            
            if (def < 0)
                def = 0;
            if (def > maxDef)
                def = maxDef;

            // E.g. def 37 of maxDef 50 gives 3700 / 50 / 10 = 7.4, whose ceiling is 8; any value
            // above zero shows at least one step.
            armorBar.x = (byte)Mathf.Ceil((def * 100f) / maxDef / 10f);
            curDef = def;
        }
        if(hp != curHp)
        {
            if (hp < 0)
                hp = 0;
            if (hp > maxHp)
                hp = maxHp;

            hpBar.x = (byte)Mathf.Ceil((hp * 100f) / maxHp / 10f);
            curHp = hp;
        }
        if(sp != curSp)
        {
            if (sp < 0)
                sp = 0;
            if (sp > maxSp)
                sp = maxSp;

            spBar.x = (byte)Mathf.Ceil((sp * 100f) / maxSp / 10f);
            curSp = sp;
        }
    }
}
