/*
 * Turns ItemList into item prefabs and builds the woops popup. Items walks the table in order, so
 * list index i is always the prefab for ItemList[i]. Each prefab is scaled to a tenth, drawn only
 * inside a sprite mask, and given a description child and a hidden price counter. Its cost is
 * written by reflection into the item script's public cost field. Woops builds an inactive popup
 * that holds the given fade object and the shared fadein controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The 19 item prefabs in the one order that shop, inventory and battle share (the save keeps index + 1), with their costs.</summary>
    public static readonly (string name, Type script, int cost)[] ItemList =
    {
        ("woodenSword", typeof(woodenSword), 5), ("ironMail", typeof(ironMail), 10), ("tornyShield", typeof(tornyShield), 8),
        ("healthPotion", typeof(healthPotion), 6), ("sharpBlade", typeof(sharpBlade), 15), ("greatShield", typeof(greatShield), 20),
        ("warmJacket", typeof(warmJacket), 12), ("deffenseCharm", typeof(deffenseCharm), 18), ("powerRing", typeof(powerRing), 25),
        ("emeraldRing", typeof(emeraldRing), 30), ("healthElexire", typeof(healthElexire), 22), ("swordTalisman", typeof(swordTalisman), 28),
        ("rabbitPendant", typeof(rabbitPendant), 35), ("bloodyKnife", typeof(bloodyKnife), 40), ("bloodStone", typeof(bloodStone), 45),
        ("battleManual", typeof(battleManual), 50), ("kapelnica", typeof(kapelnica), 55), ("greenEmerald", typeof(emerald), 60),
        ("unknownItem", typeof(unknownItem), 99),
    };

    static List<GameObject> Items()
    {
        var list = new List<GameObject>();
        foreach (var (name, script, cost) in ItemList)
        {
            // The 8 by 8 box under the 0.1 scale set below is 0.8 by 0.8 in world units.
            var g = Engine.Prefab(Obj(name)).Box(8, 8);
            g.layer = LayerMask.NameToLayer("Dialogs");
            g.transform.localScale = new Vector3(0.1f, 0.1f, 0);
            // With VisibleInsideMask the item sprite is drawn only where a SpriteMask covers it.
            g.Renderer().maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            Obj("description", 1.5f, 0, g.transform).Renderer();
            // The price counter starts inactive; only its script's numbers are set here.
            Counter("price", 0.6f, -0.2f, g.transform).gameObject.SetActive(false);
            // Every script in ItemList needs a public instance field named cost; GetField returns
            // null otherwise and SetValue then throws. The value is set on the component just
            // added, not on the type.
            script.GetField("cost").SetValue(g.AddComponent(script), cost);
            list.Add(g);
        }
        return list;
    }

    /// <summary>A "woops" popup that leads back to the title.</summary>
    static GameObject Woops(GameObject fade, string name = "woops")
    {
        // It sits at z -2 and starts inactive, so nothing shows until a script turns it on.
        var woops = Obj(name, 0, 0, null, -2).Box(4, 3).Off();
        woops.Renderer();
        var sww = woops.Add<somethingWentWrong>();
        sww.fade = fade; sww.fadein = fadein;
        return woops;
    }
}
