/*
 * Builds and runs a match-three board: it lays out an xSize by ySize grid of animated tiles,
 * rebuilding it until at least one swap could form a line, then drives each swap, match clearing,
 * falling and refilling as chained coroutines. A tile's type is the name of its Animator's current
 * clip, matched against tileTypes. After the first layout, neighbours are found by 2D raycasts on
 * layerMask rather than by array indices, because swaps and falls move tiles without reordering
 * the tiles array. Cleared tiles are recycled above the board with a new random type instead of
 * being destroyed. Match counts are sent to the knight and added to score.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class deskController : MonoBehaviour
{
    /// <summary>
    /// Every raycast in this class is filtered by this mask, so only colliders on these layers
    /// count as tiles or neighbours.
    /// </summary>
    public LayerMask layerMask;
    /// <summary>
    /// Each name must be both an Animator trigger and the clip name it leads to; a name's index
    /// here is the type code used by getGrid, scoreCalc and score.
    /// </summary>
    public List<string> tileTypes;
    public GameObject tile;
    public int xSize, ySize;
    /// <summary>
    /// Added to a tile's unit size, so column i is centred at startPosX + i * (1 + offset.x), and
    /// rows likewise on y.
    /// </summary>
    public Vector2 offset; //Расстояние между плитками;
    /// <summary>
    /// Written by tileController clicks and drags and cleared at the start of swap; prevousTile is
    /// the tile selected before currentTile.
    /// </summary>
    public GameObject currentTile;
    public GameObject prevousTile;
    /// <summary>
    /// Filled by generateDesk and indexed [column, row] by the original layout; later moves change
    /// the tiles' positions but not their slots here.
    /// </summary>
    private GameObject[,] tiles; //Объект, где будет хранится ссылка на тайл
    /// <summary>
    /// True for the whole of swap, cascades included; tileController ignores clicks and drags while
    /// it is set.
    /// </summary>
    public bool isMoving;

    /// <summary>
    /// Clips that scoreCalc plays on this object's AudioSource, one per type name and one for bomb
    /// clears.
    /// </summary>
    public AudioClip coin, hp, sp, def, fail, bomb;

    /// <summary>
    /// Running per-type totals, indexed like tileTypes; only non-bomb clears are added.
    /// </summary>
    public int[] score;

    knightController knight;

    /// <summary>
    /// World centre of the bottom-left tile, computed once in Start and used for all placement and
    /// raycast origins.
    /// </summary>
    float startPosX;
    float startPosY;

    private void Start()
    {
        knight = GameObject.Find("knight").GetComponent<knightController>();

        // Centres the grid on this object. Example: xSize 8, offset.x 0.1, position x 0 gives 4 +
        // 0.4 - 0.5 - 0.05 = 3.85, so column 0 is at -3.85 and column 7 at -3.85 + 7 * 1.1 = 3.85.
        // xSize / 2 is integer division.
        startPosX = transform.position.x - ((xSize / 2) + (offset.x * xSize / 2) - 0.5f - (offset.x / 2));
        startPosY = transform.position.y - ((ySize / 2) + (offset.y * ySize / 2) - 0.5f - (offset.y / 2));

        // Sized from tileTypes, so the order of tileTypes fixes which counter belongs to which
        // type.
        score = new int[tileTypes.Count];

        StartCoroutine(deskWithMoves());

        isMoving = false;
    }
    //--------------------------------------------
    IEnumerator deskWithMoves()
    {
        // Keeps replacing the whole board until canGo finds a possible move. The half-second wait
        // at the end of generateDesk comes before each canGo check, giving the new Animators time
        // to apply their triggers before their clip names are read.
        do
        {
            yield return generateDesk();
        }
        while (!canGo());
        
    }
    //-------------------------------------------
    IEnumerator generateDesk()
    {

    //Если есть тайлы - удалим их --------------------
        if (tiles != null)
        {
            // Old tiles are destroyed before the array is replaced; Unity removes them at the end
            // of the frame, well before canGo raycasts after the wait.
            for (int i = 0; i < xSize; i++)
            {
                for (int j = 0; j < ySize; j++)
                {
                    Destroy(tiles[i, j]);
                }
            }
        }
    //Создание поля
        tiles = new GameObject[xSize, ySize];
        // Columns are filled left to right, so prevLeftTileSprite[j] is the type of the tile
        // immediately left of row j, and prevDownTileSprite is the tile just below (carried over
        // from the top of the previous column at j = 0). Excluding both means no two equal
        // neighbours, hence no ready-made line of three. Example: left "hp", below "coin" leaves
        // only the other types. With both removed, at least three types are needed for a choice to
        // remain.
        string[] prevLeftTileSprite = new string[ySize]; //каждый будет хранить свой тайл, затем в цикле проверять, что его у него нет на две клетки слева
        string prevDownTileSprite = null; //для проверки на две клетки снизу

        for (int i = 0; i < xSize; i++)
        {
            for(int j=0;j<ySize; j++)
            {
        //Создание поля
                GameObject newTile = Instantiate(tile,
                    new Vector3(startPosX + (i + i * offset.x), startPosY + (j + j * offset.y), 0), 
                    tile.transform.rotation, 
                    transform);
        //---------------------------архитектурно тяжелый код:-------------
                List<string> nextTiletype = new List<string>();
                nextTiletype.AddRange(tileTypes);
                nextTiletype.Remove(prevLeftTileSprite[j]);
                nextTiletype.Remove(prevDownTileSprite);
                // Random.Range with int arguments excludes the upper bound, so any index of the
                // trimmed list can be chosen.
                int rndIndx = Random.Range(0, nextTiletype.Count);
                string nextStringTyle = nextTiletype[rndIndx];
        //------------------------------------------------------------------
                newTile.transform.GetComponent<Animator>().SetTrigger(nextStringTyle);

                prevDownTileSprite = nextStringTyle;
                prevLeftTileSprite[j] = nextStringTyle;



                tiles[i, j] = newTile;
            }
        }
        // Lets the Animators switch to the triggered clips before deskWithMoves calls canGo.
        yield return new WaitForSeconds(0.5f);
    }//end generateDesk()
    //----------------------------------------------------------------------
    bool canGo()
    {
        // Reads the board into type codes, then tries all six patterns at every cell and stops at
        // the first cell with a possible move. The loop counters are bytes, so sizes above 255
        // would not fit.
        byte[,] grid = getGrid();
    //Проверяет, можно ли сейчас сделать ход, если нет - false generateDesk()
        for (byte row = 0; row < ySize; row++)
        {
            for (byte column = 0; column < xSize; column++)
            {
                if (matchPattern(column, row, 1, grid))
                {
                    return true;
                }
                else if (matchPattern(column, row, 2, grid))
                {
                    return true;
                }
                else if (matchPattern(column, row, 3, grid))
                {
                    return true;
                }
                else if (matchPattern(column, row, 4, grid))
                {
                    return true;
                }
                else if (matchPattern(column, row, 5, grid))
                {
                    return true;
                }
                else if (matchPattern(column, row, 6, grid))
                {
                    return true;
                }
            }
        }
        // Returning false makes deskWithMoves, or clearMatches after cascades, build a new board.
        Debug.Log("no more moves");
        return false;
    }
    //-------------------------------------------
    byte[,] getGrid() //generateDesk()
    {
        // Each column is read bottom to top: the first ray starts one unit below the bottom row
        // and points up, and every later ray starts at the centre of the tile just hit, so row j
        // gets the j-th tile found. A cell whose ray found nothing, or whose clip name is not in
        // tileTypes, keeps the default code 0.
        byte[,] grid = new byte[xSize, ySize];
        for (int i = 0; i < xSize; i++)
        {
            RaycastHit2D hit = Physics2D.Raycast(new Vector2(startPosX + (i + i * offset.x), startPosY - 1), Vector2.up,Mathf.Infinity,layerMask);
            for (int j = 0; j < ySize; j++)
            {
                if (hit)
                { 
                    for(byte cnt = 0; cnt < tileTypes.Count; cnt++)
                    {
                        AnimatorClipInfo[] clipInfo = hit.collider.gameObject.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0);
                        if (clipInfo[0].clip.name == tileTypes[cnt])
                        {
                            grid[i, j] = cnt;
                        }   
                    }
                    hit = Physics2D.Raycast(new Vector2(hit.collider.transform.position.x, hit.collider.transform.position.y), Vector2.up, Mathf.Infinity, layerMask);
            
                }
            }
        }
        return grid;

    }
    //---------------------------------------
    bool matchPattern(byte i, byte j, byte patternType, byte [,] grid)
    {
        // Last valid column and row indices. Each case first looks for two equal tiles, either
        // adjacent or one cell apart, and then checks the cells from which one swap could bring a
        // third tile of that type into line.
        int xSelect = xSize - 1;
        int ySelect = ySize - 1;
        switch (patternType)
        {
            // A pair at columns i and i+1 can be completed at column i+2 by a tile from below,
            // from the right or from above it. Example: codes at (2,4), (3,4) and (5,4) equal:
            // swapping columns 4 and 5 gives three in a row. The outer guard keeps i+2 inside the
            // board.
            case 1:
                if (i + 1 < xSelect && grid[i, j] == grid[i + 1, j])   //" XX. " направо 
                {
                    if (j-1 >= 0 && grid[i, j] == grid[i + 2, j-1])
                    {
                        return true;
                    }
                    else if (i + 3 <= xSelect && grid[i, j] == grid[i + 3, j])
                    {
                        return true;
                    }
                    else if (j + 1 <= ySelect && grid[i, j] == grid[i + 2, j + 1])
                    {
                        return true;
                    }
                }
                break;
            case 2:
                // Mirror of case 1: a pair at i-1 and i is completed at column i-2 from below,
                // from the left or from above.
                if (i - 1 > 0 && grid[i, j] == grid[i - 1, j])    //" .XX " налево 
                {
                    if (j - 1 >= 0 && grid[i, j] == grid[i - 2, j - 1])
                    {
                        return true;
                    }
                    else if (i - 3 >= 0 && grid[i, j] == grid[i - 3, j])
                    {
                        return true;
                    }
                    else if (j + 1 <= ySelect && grid[i, j] == grid[i - 2, j + 1])
                    {
                        return true;
                    }

                }
                break;
            case 3:
                // A vertical pair at rows j and j+1 is completed at row j+2 by a tile from the
                // left, from above or from the right.
                if (j + 1 < ySelect && grid[i, j] == grid[i, j + 1])  //" .X. " вверх
                {
                    if (i - 1 >= 0 && grid[i, j] == grid[i - 1, j + 2])
                    {
                        return true;
                    }
                    else if (j + 3 <= ySelect && grid[i, j] == grid[i, j + 3])
                    {
                        return true;
                    }
                    else if (i + 1 <= xSelect && grid[i, j] == grid[i + 1, j + 2])
                    {
                        return true;
                    }
                }
                break;
            case 4:
                // Downward mirror of case 3: a vertical pair at j-1 and j is completed at row j-2.
                if (j - 1 > 0 && grid[i, j] == grid[i, j - 1])    //" X. " вниз
                {
                    if (i - 1 >= 0 && grid[i, j] == grid[i - 1, j - 2])
                    {
                        return true;
                    }
                    else if (j - 3 >= 0 && grid[i, j] == grid[i, j - 3])
                    {
                        return true;
                    }
                    else if (i + 1 <= xSelect && grid[i, j] == grid[i + 1, j - 2])
                    {
                        return true;
                    }
                }
                break;
            case 5:
                // Same type two rows apart with a gap between: the gap at j+1 can be filled from
                // its left or right; the second check handles the gap at j-1.
                if (j + 1 < ySelect && grid[i, j] == grid[i, j + 2])  //*".x."
                {                                                     // x*x
                    if (i - 1 >= 0 && grid[i, j] == grid[i - 1, j + 1])
                    {
                        return true;
                    }                                               
                    else if (i + 1 <= xSelect && grid[i, j] == grid[i + 1, j + 1])
                    {
                        return true;
                    }
                }
                if (j - 1 > 0 && grid[i, j] == grid[i, j - 2])   // x*x
                {                                                // ".x."*
                    if (i - 1 >= 0 && grid[i, j] == grid[i - 1, j - 1])
                    {
                        return true;
                    }
                    else if (i + 1 <= xSelect && grid[i, j] == grid[i + 1, j - 1])
                    {
                        return true;
                    }
                }
                break;
            case 6:
                // Horizontal version of case 5: same type at i and i+2, gap at i+1 filled from
                // below or above; the second check looks at the gap at i-1.
                if (i + 1 < xSelect && grid[i, j] == grid[i + 2, j])
                {                                               // .x
                                                                // *
                    if (j - 1 >= 0 && grid[i, j] == grid[i + 1, j - 1])//*.      
                    {                                           // .x
                        return true;  
                    }
                    else if (j + 1 <= ySelect && grid[i, j] == grid[i + 1, j + 1]) 
                    {                                              // *.
                        return true;
                    }
                }
                if (i - 1 > 0 && grid[i, j] == grid[i - 2, j])
                {
                    if (j - 1 >= 0 && grid[i, j] == grid[i - 1, j - 1])
                    {
                        return true;
                    }
                    else if (j + 1 <= ySelect && grid[i, j] == grid[i - 1, j + 1])
                    {
                        return true;
                    }
                }
                break;           
        }
        return false;
    }
    //-----------------------------------
    public IEnumerator swap(GameObject tile1, GameObject tile2, bool bmb = false)
    {
        // Set before anything moves and cleared only after all cascades, so no second swap can
        // start mid-animation.
        isMoving = true;

        // Clears the shared selection so the next click starts a new pair.
        currentTile = null;
        prevousTile = null;

        // Only positions are exchanged; the tiles array is untouched because all later lookups go
        // by raycast position.
        yield return doSwap(tile1, tile2, 0.1f);

        if (!bmb)
        {
            // Scans the whole board, not just the two swapped tiles; if no line exists anywhere,
            // the swap is animated back.
            List<GameObject> allMatches = getAllMatches();
            if (allMatches == null)
            {
                yield return doSwap(tile2, tile1, 0.1f);
            }
            else
            {
                // tile2 is passed as the moved tile, which decides where a bomb appears when five
                // or more of its type are cleared.
                yield return clearMatches(allMatches,false,tile2);
            }
        }
        else if (bmb)
        {
            // Bomb path: tile2 has already moved, so its whole row and column at the new spot are
            // cleared and the swap is never reverted.
            List<GameObject> boomTiles = getBoomTiles(tile2);
            yield return clearMatches(boomTiles, bmb);
        }
        isMoving = false;
    }
    //-----------------------------------
    IEnumerator doSwap(GameObject t1, GameObject t2, float time = 0.1f)
    {
        // Both targets are read before either move starts, since the moves change the very
        // positions being read.
        Vector2 tile1endPos = t2.transform.position;
        Vector2 tile2endPos = t1.transform.position;

        StartCoroutine(moveTileOverTime(t1, tile1endPos, time));
        StartCoroutine(moveTileOverTime(t2, tile2endPos, time));
        // Waits slightly longer than the move so both lerps have reached their final snap before
        // the caller continues.
        yield return new WaitForSeconds(time + 0.01f);
    }
    //-------------------------------
    IEnumerator moveTileOverTime(GameObject movingTile, Vector2 pos, float time)
    //двигает тайлы при нажатии на уровне поля
    {
        float elapsedTime = 0;
        Vector2 startPos = movingTile.transform.position;
        // Interpolates by the elapsed fraction; the last frame's fraction stays below 1, so the
        // assignment after the loop snaps the tile exactly onto pos. With time 0 the loop is
        // skipped and the tile jumps at once.
        while (elapsedTime < time)
        {
            movingTile.transform.position = Vector2.Lerp(startPos, pos, (elapsedTime / time));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        movingTile.transform.position = pos;
    }
    //-------------------------------
    List<GameObject> getBoomTiles(GameObject fromTile)
    {
        // Returns the origin plus every tile reached by chaining raycasts in each of the four
        // directions, which is its full row and column. Each tile is found once, so the list has
        // no duplicates.
        List<GameObject> toDest = new List<GameObject>();
        toDest.Add(fromTile);
        GameObject nearestTile = null;

        foreach (Vector2 dir in new Vector2[] { Vector2.up, Vector2.down, Vector2.left, Vector2.right })
        {
            RaycastHit2D hit = Physics2D.Raycast(new Vector2(fromTile.transform.position.x, fromTile.transform.position.y), dir, Mathf.Infinity, layerMask);
            if (hit.collider != null)
            {
                nearestTile = hit.collider.gameObject;
            }
            else
            {
                nearestTile = null;
            }
            while (nearestTile != null)
            {
                toDest.Add(nearestTile);

                // Each next ray starts at the tile just found, so the chain steps outward one tile
                // at a time until nothing is hit.
                hit = Physics2D.Raycast(new Vector2(nearestTile.transform.position.x, nearestTile.transform.position.y), dir, Mathf.Infinity, layerMask);
                if (hit.collider != null)
                {
                    nearestTile = hit.collider.gameObject;
                }
                else
                {
                    nearestTile = null;
                }

            }
        }
        return toDest;
    }
    //------------------------------
    List<GameObject> getMatchesFrom(GameObject fromTile, Vector2 direction)
    {
        // Walks in one direction while each next tile has the same clip name, counting the
        // starting tile. Example: types A A A B, going right from the first A collects three and
        // returns them; from the second A it collects two and returns null.
        AnimatorClipInfo[] clipInfo = fromTile.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0);
        string thisType = clipInfo[0].clip.name;

        List<GameObject> matchingTiles = new List<GameObject>();
        matchingTiles.Add(fromTile);

        RaycastHit2D hit = Physics2D.Raycast(new Vector2(fromTile.transform.position.x, fromTile.transform.position.y), direction, Mathf.Infinity, layerMask);
        while (hit.collider != null && hit.collider.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.name == thisType)
        {
            matchingTiles.Add(hit.collider.gameObject);

            GameObject colObject = hit.collider.gameObject;
            hit = Physics2D.Raycast(new Vector2(colObject.transform.position.x, colObject.transform.position.y), direction, Mathf.Infinity, layerMask);
        }
        if (matchingTiles.Count > 2)
        {
            return matchingTiles;
        }
        return null;
    }
    //--------------------------------------------------
    List<GameObject> getAllMatches()
    {
    //Находит все соответствия в ряд на поле
        List<GameObject> matchTiles = new List<GameObject>();

        // Every tile is tested in all four directions, so a line of three is found from several of
        // its tiles; Contains keeps each tile once in the result.
        Vector2[] dirs = new Vector2[] { Vector2.up, Vector2.down, Vector2.left, Vector2.right };
        List<GameObject> tmpMatch = new List<GameObject>();
        for (int i = 0;i < xSize;i++)
        {
            for (int j = 0; j < ySize; j++)
            {
                foreach (Vector2 dir in dirs)
                {
                    tmpMatch = getMatchesFrom(tiles[i, j], dir);
                    if(tmpMatch != null)
                    {
                        for (int k = 0;k < tmpMatch.Count;k++)
                        {
                            if (!matchTiles.Contains(tmpMatch[k]))
                            {
                                matchTiles.Add(tmpMatch[k]);
                            }
                        }
                    }
                }
            }
        }
    //Если в ряд стоит 2 тайла - такого НЕ БЫВАЕТ. Нужно минимум 3!
        if(matchTiles.Count < 3)
        {
            return null;
        }
        return matchTiles;
    }
    //-------------------------------------
    IEnumerator clearMatches(List<GameObject> matches, bool bmb = false, GameObject movedTile = null)
    {
        // Clears, drops and rescans until the board has no lines, so falls that create new lines
        // cascade. The bomb flag and the moved tile apply only to the first pass. If no move is
        // left afterwards, a new board is started without being awaited.
        do
        {
            yield return renewTiles(matches, bmb, 0.2f, movedTile);
            yield return shiftTilesDown(0.2f);
            matches = getAllMatches();
            bmb = false;
            movedTile = null;
        } while (matches != null);
           

        if (!canGo())
        {
            StartCoroutine(deskWithMoves());
        }
        

    }
    //--------------------------------------
    IEnumerator renewTiles(List<GameObject> tileList, bool bmb = false, float time = 0.2f, GameObject movedTile = null)
    {
        // scr holds this batch's per-type counts; indx chooses one matched tile to keep as a new
        // bomb instead of recycling it.
        int[] scr = scoreCalc(tileList, bmb);
        int indx = -1;

        if (!bmb)
        {

            for (int i = 0; i < scr.Length; i++)
            {
                // Any type with five or more tiles in this batch puts the bomb in the middle of
                // the list. Example: a list of 5 gives index 2.
                if (scr[i] > 4)
                {
                    indx = tileList.Count / 2;
                }
            }

            if (movedTile != null)
            {
                int arrIndx = -1;
                AnimatorClipInfo[] clipInfo = movedTile.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0);
                string sSelected = clipInfo[0].clip.name;

                for (int i = 0; i < tileTypes.Count; i++)
                {
                    if (sSelected == tileTypes[i])
                    {
                        arrIndx = i;
                    }
                }

                // If the moved tile's own type reached five, the bomb goes where the moved tile is
                // instead; IndexOf gives -1 when it is not in the list, and then no bomb is made.
                if (arrIndx > -1 && scr[arrIndx] > 4)
                {
                    indx = tileList.IndexOf(movedTile);
                }

            }
        }
        
            if (indx > -1)
            {
                // The bomb tile stays on the board with the bomb animation and flag, and is taken
                // out of the list so it is not recycled below.
                tileList[indx].GetComponent<Animator>().SetTrigger("bomb");
                tileList[indx].GetComponent<tileController>().isBomb = true;
                tileList.RemoveAt(indx);
            }

            for (int i = 0; i < tileList.Count; i++)
            {
                // A shrinking copy plays at the old spot while the real tile is moved away, so the
                // object itself is reused.
                StartCoroutine(destroyAnimation(tileList[i], time));

                // ySize + ySize * offset.y is one board height, so the tile lands straight above
                // its own column.
                tileList[i].transform.position += new Vector3(0, ySize + ySize * offset.y, 0);
                // The recycled tile gets a random type; unlike generateDesk there is no check
                // against its future neighbours, which is why clearMatches rescans.
                tileList[i].GetComponent<Animator>().SetTrigger(tileTypes[Random.Range(0, tileTypes.Count)]);
                tileList[i].GetComponent<tileController>().isBomb = false;
            }

            // Waits as long as the destroy animation before stacking the recycled tiles.
            yield return new WaitForSeconds(time);
            yield return shiftDownUpdesk(tileList);

    }//end renewTiles()
    //---------------------------
    IEnumerator shiftDownUpdesk(List<GameObject> tileList) 
    {
        // Sorted by height so the lowest recycled tile in a column lands first and the ones above
        // can stack on it.
        tileList = tileList.OrderBy(t => t.transform.position.y).ToList();

        
        // Centre of the row just above the top row: row j sits at startPosY + j * (1 + offset.y),
        // so j = ySize gives this. Example: startPosY -3.85, ySize 8, offset.y 0.1 gives 4.95,
        // while the top row is at 3.85.
        float dnoPos = startPosY + ySize + offset.y * ySize;
        Vector2 newPos = new Vector2(0f, 0f);

        for (int i = 0; i < tileList.Count; i++)
        {
            RaycastHit2D hit = Physics2D.Raycast(tileList[i].transform.position, -Vector2.up, Mathf.Infinity, layerMask);
            if (hit)
            {
               
                // A tile hit below dnoPos - 1 is on the board, so this tile starts the waiting
                // stack at dnoPos; otherwise it sits one step above the waiting tile below it.
                if (hit.transform.position.y < dnoPos - 1)
                {
                    //dnoPos - dno (дно пропасти)
                    newPos = new Vector2(tileList[i].transform.position.x, dnoPos);
                }
                else
                {
                    newPos = new Vector2(tileList[i].transform.position.x, hit.transform.position.y + 1 + offset.y);
                } 
            }
            else
            {
                newPos = new Vector2(tileList[i].transform.position.x, dnoPos);
            }
            tileList[i].transform.position = newPos;
            // Gives physics a step to register the moved collider before the next tile casts its
            // downward ray.
            yield return new WaitForFixedUpdate();
        }
    }
    //------------------------------- при удалении одного ряда, тайлы, которые находились выше, сдвигаются
    IEnumerator shiftTilesDown(float time = 0.2f)
    {
        // Collects tiles with a gap below and keeps only the lowest such tile per column, then
        // drops it and every tile above it into place.
        List<GameObject> tilesUnderSpaces = getTilesUnderSpaces();
        if(tilesUnderSpaces.Count > 1)
        {
            tilesUnderSpaces = tilesUnderSpaces.OrderBy(t => t.transform.position.y).ToList();
            List<GameObject> elemntsToRem = new List<GameObject>();
            for (int i = 0;i < tilesUnderSpaces.Count-1; i++)
            {
                for (int i2 = i+1; i2 < tilesUnderSpaces.Count; i2++)
                {
                    // Compares x rounded to one decimal, so float drift from the lerps still
                    // counts as the same column.
                    if (Mathf.Round(tilesUnderSpaces[i].transform.position.x * 10) == Mathf.Round(tilesUnderSpaces[i2].transform.position.x * 10))
                    {
                        elemntsToRem.Add(tilesUnderSpaces[i2]);
                    }
                }
            }
            if (elemntsToRem.Any())
            {
                elemntsToRem.Distinct();
                for(int i=0; i< elemntsToRem.Count; i++)
                {
                    tilesUnderSpaces.Remove(elemntsToRem[i]);
                }
            }
           
        }
        if(tilesUnderSpaces.Any())
        {
            for (int i = 0; i < tilesUnderSpaces.Count; i++)
            {
                List<GameObject> columnOfTiles = getUpperTiles(tilesUnderSpaces[i]);
                // The ray from the lowest tile of the column finds the tile the stack will rest
                // on.
                RaycastHit2D hitcol = Physics2D.Raycast(new Vector2(columnOfTiles[0].transform.position.x, columnOfTiles[0].transform.position.y), -Vector2.up, Mathf.Infinity, layerMask);
                for (int c = 0; c < columnOfTiles.Count; c++)
                {
                    Vector2 newPos;
                    if (hitcol)
                    {
                        // Stacks the column contiguously above the resting tile. Example: resting
                        // tile at y 0, offset.y 0.1: c = 0 goes to 1.1 and c = 1 to 2.2.
                        newPos = new Vector2(columnOfTiles[c].transform.position.x, hitcol.transform.position.y + c + 1 + offset.y + c * offset.y);
                    }
                    else
                    {
                        // With nothing below, the column starts at the bottom row, startPosY.
                        newPos = new Vector2(columnOfTiles[c].transform.position.x, startPosY + c + c * offset.y);
                    }
                    // All columns fall at the same time; the method waits once for all of them
                    // afterwards.
                    StartCoroutine(moveTileOverTime(columnOfTiles[c], newPos, time));
                   
                }
            }
         
        }
        yield return new WaitForSeconds(time);
        yield return new WaitForFixedUpdate();
             
    } //end shiftTilesDown
    //--------------------------------
    List<GameObject> getTilesUnderSpaces()
    {
        List<GameObject> tmpTile = new List<GameObject>();
        for (int i = 0; i < xSize; i++)
        {
            for (int j = 0; j < ySize; j++)
            {
                // A tile is listed if the nearest tile below is more than one unit away, or if
                // nothing is below and it is not already at the bottom row's height.
                RaycastHit2D raycast = Physics2D.Raycast(new Vector2(tiles[i, j].transform.position.x, tiles[i, j].transform.position.y), -Vector2.up, Mathf.Infinity, layerMask);
                if (raycast)
                {
                    if (raycast.distance > 1)
                    {
                        tmpTile.Add(tiles[i, j]);
                    }
                }
                else if (tiles[i, j].transform.position.y != startPosY)
                {
                    tmpTile.Add(tiles[i, j]);
                }
            }
        }
        tmpTile.Distinct();
        return tmpTile;
    }
    //------------------------------
    List<GameObject> getUpperTiles(GameObject tmpTile)
    {
        // Chains upward raycasts, so the list runs bottom to top and also holds the recycled tiles
        // waiting above the board, which therefore fall in with the column.
        List<GameObject> allTiles = new List<GameObject>();
        allTiles.Add(tmpTile);

        RaycastHit2D hittedTile = Physics2D.Raycast(new Vector2(tmpTile.transform.position.x, tmpTile.transform.position.y), Vector2.up, Mathf.Infinity, layerMask);
        while (hittedTile)
        {
            Vector2 hitPos = new Vector2(hittedTile.transform.position.x, hittedTile.transform.position.y);
            allTiles.Add(hittedTile.collider.gameObject);

            hittedTile = Physics2D.Raycast(hitPos, Vector2.up, Mathf.Infinity, layerMask);
        }

        return allTiles;
    }
    //---------------------------------
    IEnumerator destroyAnimation(GameObject dieingTile, float duration)
    {
        // The clone's collider is disabled so raycasts ignore it; it shrinks to a tenth of its
        // size over duration and is then destroyed.
        GameObject dieClone = Instantiate(dieingTile, dieingTile.transform.position, Quaternion.identity);
        dieClone.GetComponent<BoxCollider2D>().enabled = false;
        Vector3 startScale = dieClone.transform.localScale;
        Vector3 endScale = dieClone.transform.localScale / 10;

        for (float die = 0; die < 1; die += Time.deltaTime / duration)
        {
            dieClone.transform.localScale = Vector3.Lerp(startScale, endScale, die);
            yield return null;
        }
        Destroy(dieClone);
    }
    //---------------------------------------
    int[] scoreCalc(List<GameObject> tileList, bool bmb = false)
    {
        // Counts the tiles per type by clip name; a tile whose clip is not in tileTypes adds to no
        // counter.
        int[] scr = new int[tileTypes.Count];
        for (int i = 0; i < tileList.Count; i++)
        {
            string thType = null;
            for (byte j = 0; j < tileTypes.Count; j++)
            {
                if (tileList[i].GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.name == tileTypes[j])
                {
                    thType = tileTypes[j];
                }
            }
            for (int k = 0; k < tileTypes.Count; k++)
            {
                if (thType == tileTypes[k])
                {
                    scr[k]++;
                }
            }
        }

        AudioSource sc = GetComponent<AudioSource>();

        // Normal clears: each type with a count swaps in its clip and reports the count to the
        // knight method chosen by the type name; names outside these five cases get no reward but
        // still add to score.
        if (!bmb)
        {
            for (int i = 0; i < tileTypes.Count; i++)
            {
                if (scr[i] > 0)
                {
                    sc.Stop();
                    switch (tileTypes[i])
                    {
                        case "coin":
                            sc.clip = coin;
                            knight.coin(scr[i]);
                            break;
                        case "hp":
                            sc.clip = hp;
                            knight.hpBottle(scr[i]);
                            break;
                        case "sp":
                            sc.clip = sp;
                            knight.spBottle(scr[i]);
                            break;
                        case "def":
                            sc.clip = def;
                            knight.defShield(scr[i]);
                            break;
                        case "fail":
                            sc.clip = fail;
                            knight.iceCube(scr[i]);
                            break;
                    }
                    sc.Play();
                }
            }

            for (int i = 0; i < tileTypes.Count; i++)
            {
                score[i] += scr[i];
            }
        }
        else
        {
            // Bomb clears send the whole count array to bonusBomb, and score is not updated.
            sc.Stop();
            sc.clip = bomb;
            knight.bonusBomb(scr);
            sc.Play();
        }
                
        // The counts are returned so renewTiles can spot a type reaching five.
        return scr;
    }

}
