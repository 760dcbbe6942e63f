/*
 * Drives the match-3 battle scene through Player commands and checks the desk component in two
 * ways: from outside by tapping and dragging tiles, and from inside by calling its methods and
 * reading its fields through reflection. Most tests start a battle with Battle, repaint the 8 by 8
 * board with SetBoard so the layout is known, then act and assert. Tile lookups and tap targets
 * share one mapping: column i sits at x = -3.5 + i and row j at y = -24.5 + j. So cell (0, 0) is
 * at (-3.5, -24.5) and cell (7, 7) is at (3.5, -17.5).
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BoardTests
{
    /// <summary>
    /// Trigger and state names indexed by tile type. Types 0 to 3 make up the base pattern, and
    /// index 4 is only used when a test sets a cell to it.
    /// </summary>
    static readonly string[] types = { "coin", "hp", "sp", "def", "fail" };

    static deskController Desk => Game.Find<deskController>("desk");

    /// <summary>
    /// Starts the match3 scene on stage 1 at the given level, then waits one second so the desk and
    /// its tiles exist before Desk or Tile are used.
    /// </summary>
    static Game Battle(int level = 10) =>
        new Game(Game.NewSave(d => { d.stage = 1; d.userLvl = level; }), scene: "match3").Run("wait 1");

    /// <summary>
    /// Invokes a desk method by name, public or not, on the live desk; callers cast the returned
    /// object to that method's return type.
    /// </summary>
    static object Call(string method, params object[] args) =>
        typeof(deskController).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(Desk, args);

    /// <summary>
    /// Finds the clickable tile clone at cell (i, j) by position, within 0.01 on each axis. Single
    /// demands exactly one match and throws when there are none or several.
    /// </summary>
    static GameObject Tile(int i, int j) => Engine.Live().Single(g => g.name == "tile(Clone)" && g.GetComponent<BoxCollider2D>().enabled
        && System.Math.Abs(g.transform.position.x - (-3.5f + i)) < 0.01f && System.Math.Abs(g.transform.position.y - (-24.5f + j)) < 0.01f);

    /// <summary>
    /// A tile's type is read from its animator state, whose names are the entries of types.
    /// </summary>
    static string Type(int i, int j) => Player.State(Tile(i, j).GetComponent<Animator>());

    /// <summary>A board with no line and no move: type (i + 2j) % 4, then the given cells changed.</summary>
    static void SetBoard(params (int i, int j, int type)[] cells)
    {
        // The base pattern cycles 0, 1, 2, 3 along a row, and each row up shifts it by 2. For
        // example, row 0 reads 0, 1, 2, 3, 0, ... and row 1 reads 2, 3, 0, 1, 2, ...
        for (int i = 0; i < 8; i++)
            for (int j = 0; j < 8; j++)
                Tile(i, j).GetComponent<Animator>().SetTrigger(types[(i + 2 * j) % 4]);
        // Overrides are applied after the base pattern so they win, as later triggers on the same
        // animator.
        foreach (var (i, j, t) in cells) Tile(i, j).GetComponent<Animator>().SetTrigger(types[t]);
        // Gives the animators time to enter the triggered states before a test reads or taps them.
        Player.Wait(0.05f);
    }

    static string At(int i, int j) => $"tap {-3.5f + i} {-24.5f + j}";

    /// <summary>
    /// Each of the 64 cells must hold exactly one clickable tile, which shows the board has fallen
    /// and refilled after a clear.
    /// </summary>
    static void AllOnTheGrid() => Assert.Equal(64, Enumerable.Range(0, 64).Count(n => Tile(n / 8, n % 8) != null));

    [Fact]
    public void NewBoardHasNoLineAndAMoveAndSwapsClearFallAndRefill()
    {
        var g = Battle();
        // A fresh board must start with no match (getAllMatches returns null) and at least one
        // possible move.
        Assert.Null(Call("getAllMatches"));
        Assert.True((bool)Call("canGo"));

        SetBoard();
        // On the plain pattern, tapping (5, 5) then (5, 4) forms no line, so the tiles go back.
        // (5, 5) keeps type (5 + 10) % 4 = 3, def, and (5, 4) keeps (5 + 8) % 4 = 1, hp.
        g.Run(At(5, 5), At(5, 4), "wait 0.5");
        Assert.Equal(new[] { "def", "hp" }, new[] { Type(5, 5), Type(5, 4) });

        // Type 4 at (0, 0), (1, 0) and (2, 1) leaves one move: swapping (2, 1) down to (2, 0)
        // completes a row of three. That match must add at least 3 to score[4] and leave a full
        // grid.
        SetBoard((0, 0, 4), (1, 0, 4), (2, 1, 4));
        g.Run(At(2, 1), At(2, 0), "wait 2");
        Assert.True(Desk.score[4] >= 3);
        AllOnTheGrid();

        SetBoard((0, 0, 1), (1, 0, 1), (2, 1, 1));
        // Same setup with type 1, but the move is a drag from cell (2, 1) at (-1.5, -23.5) down to
        // cell (2, 0) at (-1.5, -24.5).
        g.Run($"drag {-1.5f} {-23.5f} {-1.5f} {-24.5f}", "wait 2");
        Assert.True(Desk.score[1] >= 3);
        AllOnTheGrid();
    }

    [Fact]
    public void ASpacedBoardIsReadColumnByColumn()
    {
        Battle();
        // A nonzero offset spaces the tiles before generateDesk rebuilds the board. Tiles are then
        // read from the private tiles field rather than found by position.
        Desk.offset = new Vector2(0.1f, 0);
        Desk.StartCoroutine((IEnumerator)Call("generateDesk"));
        Player.Wait(1);
        var tiles = (GameObject[,])typeof(deskController).GetField("tiles", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Desk);
        var grid = (byte[,])Call("getGrid");
        // getGrid must give, at each [i, j], the type of the tile object stored at tiles[i, j].
        for (int i = 0; i < 8; i++)
            for (int j = 0; j < 8; j++)
                Assert.Equal(Player.State(tiles[i, j].GetComponent<Animator>()), types[grid[i, j]]);
    }

    [Fact]
    public void EachTileTypeActsOnTheKnight()
    {
        var g = Battle(2);
        var k = Game.Find<knightController>("knight");
        // hp is lowered to 5 so that a gain from the hp tiles stays visible.
        k.hp = 5;
        var before = (k.exp, k.hp, k.sp, k.def);
        // Types 0 to 3 are matched in turn with the same three-cell move, so coin, hp, sp and def
        // each act once.
        for (int t = 0; t < 4; t++)
        {
            SetBoard((0, 0, t), (1, 0, t), (2, 1, t));
            g.Run(At(2, 1), At(2, 0), "wait 1.5");
        }
        Assert.True(k.exp >= before.exp + 2 && k.hp >= 5 + 4 && k.sp >= 4);
        Assert.True(k.def > 0);
        // A type 4 match, fail, must put the knight into the freeze state within 0.3 s. Over the
        // next 0.6 s its x must stay within 0.5 of where it was.
        SetBoard((0, 0, 4), (1, 0, 4), (2, 1, 4));
        g.Run(At(2, 1), At(2, 0), "wait 0.3");
        Assert.Equal("freeze", Player.State(k.GetComponent<Animator>()));
        var x = k.transform.position.x;
        g.Run("wait 0.6");
        Assert.Equal(x, k.transform.position.x, 0.5f);
    }

    [Fact]
    public void MatchPatternsFindEveryShapeAndStayInsideTheEdges()
    {
        var g = Battle();
        var grid = new byte[8, 8];
        // Builds the same base pattern as SetBoard as a plain byte grid, so matchPattern can be
        // tested without touching the scene.
        for (int i = 0; i < 8; i++) for (int j = 0; j < 8; j++) grid[i, j] = (byte)((i + 2 * j) % 4);
        // Any asks matchPattern about every cell (x = n % 8, y = n / 8) and patterns 1 to 6. True
        // means some pattern finds a move there.
        bool Any(byte[,] b) => Enumerable.Range(0, 64).Any(n => Enumerable.Range(1, 6).Any(p => (bool)Call("matchPattern", (byte)(n % 8), (byte)(n / 8), (byte)p, b)));
        Assert.False(Any(grid));
        (int, int)[][] shapes =
        {
            new[] { (0, 0), (1, 0), (3, 0) }, new[] { (0, 0), (1, 0), (2, 1) }, new[] { (5, 1), (6, 1), (7, 0) },
            new[] { (4, 0), (6, 0), (7, 0) }, new[] { (0, 0), (0, 1), (0, 3) }, new[] { (7, 5), (7, 6), (6, 7) },
            new[] { (3, 0), (3, 2), (2, 1) }, new[] { (2, 7), (4, 7), (3, 6) }, new[] { (6, 4), (7, 5), (7, 6) },
        };
        // Each shape sets type 4 on three cells that one swap turns into a line, including shapes
        // at each edge, and each must be found. For example, (0, 0), (1, 0), (3, 0) becomes a row
        // of three when (3, 0) moves to (2, 0).
        foreach (var s in shapes)
        {
            var b = (byte[,])grid.Clone();
            foreach (var (i, j) in s) b[i, j] = 4;
            Assert.True(Any(b), string.Join(" ", s));
        }
        // Pairs in the last two columns of row 0 and in the last two rows of column 0 would need a
        // third cell beyond the board, so no pattern may report them.
        var edge = (byte[,])grid.Clone();
        edge[6, 0] = edge[7, 0] = 4;
        edge[0, 6] = edge[0, 7] = 4;
        Assert.False(Any(edge));

        // With no move on the plain board, clearing an empty match list must still replace the
        // board. The old tile at (0, 0) is destroyed and the new board has a move.
        SetBoard();
        Assert.False((bool)Call("canGo"));
        var old = Tile(0, 0);
        Desk.StartCoroutine((IEnumerator)Call("clearMatches", new List<GameObject>(), false, null));
        Player.Wait(1.5f);
        Assert.True(old == null);
        Assert.True((bool)Call("canGo"));
    }

    [Fact]
    public void AllMatchesAreFoundOnceEach()
    {
        var g = Battle();
        // A row of four in row 3 and a column of three in column 6 do not touch, so getAllMatches
        // must return the 7 tiles with none repeated.
        SetBoard((0, 3, 4), (1, 3, 4), (2, 3, 4), (3, 3, 4), (6, 0, 4), (6, 1, 4), (6, 2, 4));
        var m = (List<GameObject>)Call("getAllMatches");
        Assert.Equal(7, m.Count);
        Assert.Equal(7, m.Distinct().Count());
    }

    [Fact]
    public void FiveInALineMakesABombOnTheMovedTileWhichClearsItsRowAndColumn()
    {
        var g = Battle();
        // Type 4 at columns 0, 1, 3 and 4 of row 0 plus (2, 1): swapping (2, 1) down fills the gap
        // and makes five in a row.
        SetBoard((0, 0, 4), (1, 0, 4), (3, 0, 4), (4, 0, 4), (2, 1, 4));
        var moved = Tile(2, 1);
        g.Run(At(2, 1), At(2, 0), "wait 1.5");
        // The moved tile stays and becomes the bomb, while score[4] still counts all 5 matched
        // tiles.
        Assert.True(moved.GetComponent<tileController>().isBomb);
        Assert.Equal("bomb", Player.State(moved.GetComponent<Animator>()));
        Assert.Equal(5, Desk.score[4]);

        // getBoomTiles returns the bomb's full row and column: 8 + 8 minus the shared bomb cell
        // gives 15 tiles, each sharing x or y with it.
        var cross = (List<GameObject>)Call("getBoomTiles", moved);
        var p = moved.transform.position;
        Assert.Equal(15, cross.Count);
        Assert.All(cross, t => Assert.True(t.transform.position.x == p.x || t.transform.position.y == p.y));

        // Swapping the bomb with its neighbour at (3, 0) sets it off. Afterwards its isBomb flag
        // is false and the grid is full again.
        g.Run(At(2, 0), At(3, 0), "wait 2");
        Assert.False(moved.GetComponent<tileController>().isBomb);
        AllOnTheGrid();
    }
}
