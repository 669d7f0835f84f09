/*
 * Builds a random sliding-block puzzle layout on a worker thread, checks it with a solver, and
 * then turns the final cell sets into meshes and trigger colliders on the main thread. Generate
 * starts AsyncGenerate, which calls GenerateInit to lay out a frame plus one random walk per
 * block. It then alternates Calculate and RandomAdd, growing blocks one cell at a time while the
 * solver still succeeds and undoing the last cell when it fails. The worker and Unity's Update
 * share the isGenerating and isGenerated flags: once both are false, Update calls Show, which
 * reads the block cells and the mesh ranges that GenerateInit filled.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Threading;

/// <summary>
/// Block indices follow the coordinates in GenerateInit. Block 0 is a frame on the layers y = 7 and
/// y = 13 with four corner pillars. Blocks 1 to 4 have halves on the faces z = 7 and z = 13, and
/// blocks 5 to 8 have halves on the faces x = 7 and x = 13. Block 9 fills the 3 by 3 hole of the
/// frame at y = 7 and y = 13.
/// </summary>
public class BlockGenerator : MonoBehaviour
{
    /// <summary>
    /// Weights handed to RandomUtil.RandomGrade in RandomDir. The picked index selects one of six
    /// step directions: index 0 is the positive step along the block's axle, and any index past 4
    /// is the negative one.
    /// </summary>
    public int[] grades;
    /// <summary>
    /// Indexed in Show by the 8-bit corner mask minus one, so masks 1 to 254 read entries 0 to 253;
    /// a mask of 0 or 255 never reads it.
    /// </summary>
    public MeshFilter[] meshs;
    /// <summary>
    /// Extra meshes for blocks 1 to 8 in Show. Blocks 1 to 4 read entry n - 1; blocks 5 to 8 read n
    /// - 1 when type is true and n + 3 when it is false, so block 5 reads entry 4 or 8.
    /// </summary>
    public MeshFilter[] dMeshs;
    /// <summary>
    /// The scene's blocks, also shared through the static Block.blocks in Start. GenerateInit
    /// rewrites each one's spaces, and every other method reaches the blocks by index.
    /// </summary>
    public Block[] blocks;

    /// <summary>
    /// Per block, the cells a random walk may start from; GenerateInit picks one at random for
    /// blocks 1 and up. Entry 0 stays null because the walk loop stops before index 0.
    /// </summary>
    [HideInInspector]
    public Vector3Int[][] startSpaces;

    /// <summary>
    /// Walk box for RandomBlock, per block. For example, block 1 spans x 8 to 10, y 12 and z 8 to
    /// 12, which lies between its halves at z = 7 and z = 13.
    /// </summary>
    [HideInInspector]
    public Vector3Int[] randomRangeMin;
    [HideInInspector]
    public Vector3Int[] randomRangeMax;
    /// <summary>
    /// Growth box used by RandomAdd once a solvable layout exists; it is usually the walk box
    /// widened in y. For example, block 2 may grow from y 12 down to y 10.
    /// </summary>
    [HideInInspector]
    public Vector3Int[] randomRangeMin2;
    [HideInInspector]
    public Vector3Int[] randomRangeMax2;

    /// <summary>
    /// Per block range of lattice points that Show scans. Each point stands for the 2 by 2 by 2
    /// cube of cells from it to one more on each axis, so block 0 scanning 6 to 13 samples cells 6
    /// through 14.
    /// </summary>
    [HideInInspector]
    public Vector3Int[] meshRangeMin;
    [HideInInspector]
    public Vector3Int[] meshRangeMax;

    /// <summary>
    /// Last solver that succeeded. AsyncGenerate replaces it with solverNew only on success, so its
    /// resultStack matches the layout that remains after a failed cell is removed.
    /// </summary>
    public static Solver solver;
    /// <summary>
    /// Solver built by the latest Calculate call, whether it succeeded or not.
    /// </summary>
    public static Solver solverNew;

    /// <summary>
    /// Worker running AsyncGenerate. Generate aborts and joins it before starting another, and
    /// OnApplicationQuit aborts it.
    /// </summary>
    public Thread thread;

    public GameController gameController;

    /// <summary>
    /// Block and cell of the most recent RandomAdd, kept so AsyncGenerate can remove that cell when
    /// the solver then fails.
    /// </summary>
    [HideInInspector]
    public Block blockAdd;
    [HideInInspector]
    public Vector3Int spaceAdd;

    public GameObject randomText;

    /// <summary>
    /// Chooses which of two shape sets GenerateInit gives blocks 5 to 8. Show reads it to toggle
    /// their t1 to t4 objects and to pick their dMeshs entry.
    /// </summary>
    [HideInInspector]
    public bool type;

    /// <summary>
    /// 解法手順数
    /// </summary>
    [HideInInspector]
    public int answerStep;

    /// <summary>
    /// 回答用(ブロックのインデックス)
    /// </summary>
    [HideInInspector]
    public int[] answerIndexs;

    /// <summary>
    /// 回答用(ブロックの動く方向)
    /// </summary>
    [HideInInspector]
    public int[] answerMoveDirs;

    /// <summary>
    /// Handshake with Update. Generate sets isGenerated false and isGenerating true, and the worker
    /// clears isGenerating when done. Update calls Show once both are false, then sets isGenerated
    /// true.
    /// </summary>
    [HideInInspector]
    public bool isGenerating;
    [HideInInspector]
    public bool isGenerated;

    private void Start()
    {
        Block.blocks = blocks;
        // Starts as generated, so Update does not call Show before the first Generate.
        isGenerated = true;
    }

    public void Generate()
    {
        // Only a live worker is stopped; a null or finished thread goes straight to the reset
        // below.
        if (thread != null && thread.IsAlive)
        {
            thread.Abort();
            thread.Join(); // 等前一个线程结束，再重置和开始新的
        }
        randomText.SetActive(true);
        gameController.explainText.SetActive(false);
        // Reset runs on the calling thread before the new worker starts.
        gameController.Reset();
        // Both flags are set before the thread starts, so Update cannot see the finished state
        // (both false) until the new worker clears isGenerating.
        isGenerated = false;
        isGenerating = true;
        thread = new Thread(AsyncGenerate);
        thread.Start();
    }

    /// <summary>
    /// Retries whole layouts until the first solver check succeeds. After that it keeps growing
    /// random blocks a cell at a time until the failure budget runs out, then exports the answer.
    /// </summary>
    public void AsyncGenerate()
    {
        // Stays true until some fresh layout is solvable. While it is true, an unsolvable result
        // discards the layout and the outer loop rebuilds it from GenerateInit.
        bool onlyOne = true;
        // Counts failed additions over the whole run and is never reset after a success.
        int failCount = 0;
        do
        {
            GenerateInit();
            while (true)
            {
                // Rebuilds solverNew from the current cells; each pass of this loop checks exactly
                // one layout.
                Calculate();
                if (onlyOne)
                {
                    if (!solverNew.isSuccess)
                    {
                        break;
                    }
                    else
                    {
                        onlyOne = false;
                        // The first solvable layout's solver is kept before any cell is added to
                        // it.
                        solver = solverNew;
                        // RandomAdd changes the layout, so the next Calculate checks the grown
                        // version.
                        RandomAdd();
                    }
                }
                else
                {
                    if (solverNew.isSuccess)
                    {
                        solver = solverNew;
                        RandomAdd();
                    }
                    else
                    {
                        // Removing the failed cell restores the layout that solver was built from.
                        blockAdd.spaces.Remove(spaceAdd);
                        // This is a post-increment test, so failCount values 0 to 9 keep going.
                        // After the 10th failure failCount is 10, and the 11th failure breaks out
                        // of the loop.
                        if (failCount++ >= 10)
                        {
                            break;
                        }
                        // Another random cell is tried without rerunning the solver on the
                        // restored layout, because solver already covers it.
                        RandomAdd();
                    }
                }
            }
        } while (onlyOne);

        foreach (Block block in blocks)
        {
            // The final grown cells become each block's starting state. A new HashSet is a
            // separate copy, so later edits to spaces do not change initSpaces.
            block.initSpaces = new HashSet<Vector3Int>(block.spaces);
        }

        // Both arrays are sized before popping, because popping empties the stack.
        answerIndexs = new int[solver.resultStack.Count];
        answerMoveDirs = new int[solver.resultStack.Count];
        int counter = 0;
        // Pop order puts the step on top of resultStack at index 0 of both arrays.
        while (solver.resultStack.Count > 0)
        {
            Step step = solver.resultStack.Pop();
            answerIndexs[counter] = step.index;
            answerMoveDirs[counter] = step.moveDir;
            counter++;
        }

        // Cleared last, so Update cannot call Show until initSpaces and the answer arrays are
        // written.
        isGenerating = false;
    }

    public void Calculate()
    {
        // Each block is handed to the solver as plain data. Its cells and position become integer
        // keys through MathUtil.Vector3IntToHashCode, alongside isFixed and axleDir.
        BlockData[] datas = new BlockData[Common.BLOCK_NUM];
        for (int i = 0; i < Common.BLOCK_NUM; i++)
        {
            HashSet<int> spaceHashs = new HashSet<int>();
            foreach (Vector3Int space in blocks[i].spaces)
            {
                spaceHashs.Add(MathUtil.Vector3IntToHashCode(space));
            }
            datas[i] = BlockData.Create(
                blocks[i].isFixed, MathUtil.Vector3IntToHashCode(blocks[i].position), spaceHashs, blocks[i].axleDir);
        }

        // A fresh solver is built on each call, so a failed attempt never touches solver, which
        // AsyncGenerate keeps separately.
        solverNew = new Solver();

        solverNew.Init(datas);

        // AsyncGenerate reads solverNew.isSuccess right after this returns, so the result is used
        // as ready once Start returns.
        solverNew.Start();
    }

    public void GenerateInit()
    {
        // Every range array is rebuilt on each attempt, and every block's spaces is reassigned
        // below, so a rejected layout leaves nothing behind.
        startSpaces = new Vector3Int[Common.BLOCK_NUM][];

        randomRangeMin = new Vector3Int[Common.BLOCK_NUM];
        randomRangeMax = new Vector3Int[Common.BLOCK_NUM];

        randomRangeMin2 = new Vector3Int[Common.BLOCK_NUM];
        randomRangeMax2 = new Vector3Int[Common.BLOCK_NUM];

        meshRangeMin = new Vector3Int[Common.BLOCK_NUM];
        meshRangeMax = new Vector3Int[Common.BLOCK_NUM];

        // Block 0 is two 7 by 7 rings, two cells wide, on y = 7 and y = 13. Each ring has a 3 by 3
        // hole at x and z 9 to 11, and pillars at the four corners join the rings.
        Block block = blocks[0];
        HashSet<Vector3Int> spaces = new HashSet<Vector3Int>();
        spaces.Add(new Vector3Int(13, 7, 8));
        spaces.Add(new Vector3Int(12, 7, 8));
        spaces.Add(new Vector3Int(11, 7, 8));
        spaces.Add(new Vector3Int(10, 7, 8));
        spaces.Add(new Vector3Int(9, 7, 8));
        spaces.Add(new Vector3Int(8, 7, 8));
        spaces.Add(new Vector3Int(7, 7, 8));

        spaces.Add(new Vector3Int(13, 7, 7));
        spaces.Add(new Vector3Int(12, 7, 7));
        spaces.Add(new Vector3Int(11, 7, 7));
        spaces.Add(new Vector3Int(10, 7, 7));
        spaces.Add(new Vector3Int(9, 7, 7));
        spaces.Add(new Vector3Int(8, 7, 7));
        spaces.Add(new Vector3Int(7, 7, 7));

        spaces.Add(new Vector3Int(13, 7, 9));
        spaces.Add(new Vector3Int(13, 7, 10));
        spaces.Add(new Vector3Int(13, 7, 11));
        spaces.Add(new Vector3Int(13, 7, 12));
        spaces.Add(new Vector3Int(13, 7, 13));

        spaces.Add(new Vector3Int(12, 7, 9));
        spaces.Add(new Vector3Int(12, 7, 10));
        spaces.Add(new Vector3Int(12, 7, 11));
        spaces.Add(new Vector3Int(12, 7, 12));
        spaces.Add(new Vector3Int(12, 7, 13));

        spaces.Add(new Vector3Int(11, 7, 13));
        spaces.Add(new Vector3Int(10, 7, 13));
        spaces.Add(new Vector3Int(9, 7, 13));
        spaces.Add(new Vector3Int(8, 7, 13));
        spaces.Add(new Vector3Int(7, 7, 13));

        spaces.Add(new Vector3Int(11, 7, 12));
        spaces.Add(new Vector3Int(10, 7, 12));
        spaces.Add(new Vector3Int(9, 7, 12));
        spaces.Add(new Vector3Int(8, 7, 12));
        spaces.Add(new Vector3Int(7, 7, 12));

        spaces.Add(new Vector3Int(8, 7, 9));
        spaces.Add(new Vector3Int(8, 7, 10));
        spaces.Add(new Vector3Int(8, 7, 11));

        spaces.Add(new Vector3Int(7, 7, 9));
        spaces.Add(new Vector3Int(7, 7, 10));
        spaces.Add(new Vector3Int(7, 7, 11));

        spaces.Add(new Vector3Int(7, 13, 7));
        spaces.Add(new Vector3Int(7, 12, 7));
        spaces.Add(new Vector3Int(7, 11, 7));
        spaces.Add(new Vector3Int(7, 10, 7));
        spaces.Add(new Vector3Int(7, 9, 7));
        spaces.Add(new Vector3Int(7, 8, 7));

        spaces.Add(new Vector3Int(13, 13, 7));
        spaces.Add(new Vector3Int(13, 12, 7));
        spaces.Add(new Vector3Int(13, 11, 7));
        spaces.Add(new Vector3Int(13, 10, 7));
        spaces.Add(new Vector3Int(13, 9, 7));
        spaces.Add(new Vector3Int(13, 8, 7));

        spaces.Add(new Vector3Int(13, 13, 13));
        spaces.Add(new Vector3Int(13, 12, 13));
        spaces.Add(new Vector3Int(13, 11, 13));
        spaces.Add(new Vector3Int(13, 10, 13));
        spaces.Add(new Vector3Int(13, 9, 13));
        spaces.Add(new Vector3Int(13, 8, 13));

        spaces.Add(new Vector3Int(7, 13, 13));
        spaces.Add(new Vector3Int(7, 12, 13));
        spaces.Add(new Vector3Int(7, 11, 13));
        spaces.Add(new Vector3Int(7, 10, 13));
        spaces.Add(new Vector3Int(7, 9, 13));
        spaces.Add(new Vector3Int(7, 8, 13));

        spaces.Add(new Vector3Int(13, 13, 8));
        spaces.Add(new Vector3Int(12, 13, 8));
        spaces.Add(new Vector3Int(11, 13, 8));
        spaces.Add(new Vector3Int(10, 13, 8));
        spaces.Add(new Vector3Int(9, 13, 8));
        spaces.Add(new Vector3Int(8, 13, 8));
        spaces.Add(new Vector3Int(7, 13, 8));

        spaces.Add(new Vector3Int(12, 13, 7));
        spaces.Add(new Vector3Int(11, 13, 7));
        spaces.Add(new Vector3Int(10, 13, 7));
        spaces.Add(new Vector3Int(9, 13, 7));
        spaces.Add(new Vector3Int(8, 13, 7));

        spaces.Add(new Vector3Int(13, 13, 9));
        spaces.Add(new Vector3Int(13, 13, 10));
        spaces.Add(new Vector3Int(13, 13, 11));
        spaces.Add(new Vector3Int(13, 13, 12));

        spaces.Add(new Vector3Int(12, 13, 9));
        spaces.Add(new Vector3Int(12, 13, 10));
        spaces.Add(new Vector3Int(12, 13, 11));
        spaces.Add(new Vector3Int(12, 13, 12));
        spaces.Add(new Vector3Int(12, 13, 13));

        spaces.Add(new Vector3Int(11, 13, 13));
        spaces.Add(new Vector3Int(10, 13, 13));
        spaces.Add(new Vector3Int(9, 13, 13));
        spaces.Add(new Vector3Int(8, 13, 13));

        spaces.Add(new Vector3Int(11, 13, 12));
        spaces.Add(new Vector3Int(10, 13, 12));
        spaces.Add(new Vector3Int(9, 13, 12));
        spaces.Add(new Vector3Int(8, 13, 12));
        spaces.Add(new Vector3Int(7, 13, 12));

        spaces.Add(new Vector3Int(8, 13, 9));
        spaces.Add(new Vector3Int(8, 13, 10));
        spaces.Add(new Vector3Int(8, 13, 11));

        spaces.Add(new Vector3Int(7, 13, 9));
        spaces.Add(new Vector3Int(7, 13, 10));
        spaces.Add(new Vector3Int(7, 13, 11));
        block.spaces = spaces;

        meshRangeMin[0] = new Vector3Int(6, 6, 6);
        meshRangeMax[0] = new Vector3Int(13, 13, 13);

        // Blocks 1 to 4 each get two matching 6-cell pieces with the same x and y, one on z = 7
        // and one on z = 13. The walk in RandomBlock later adds cells between them.
        Block block1 = blocks[1];
        HashSet<Vector3Int> spaces1 = new HashSet<Vector3Int>();
        spaces1.Add(new Vector3Int(8, 12, 7));
        spaces1.Add(new Vector3Int(9, 12, 7));
        spaces1.Add(new Vector3Int(10, 12, 7));
        spaces1.Add(new Vector3Int(8, 11, 7));
        spaces1.Add(new Vector3Int(9, 11, 7));
        spaces1.Add(new Vector3Int(10, 11, 7));
        spaces1.Add(new Vector3Int(8, 12, 13));
        spaces1.Add(new Vector3Int(9, 12, 13));
        spaces1.Add(new Vector3Int(10, 12, 13));
        spaces1.Add(new Vector3Int(8, 11, 13));
        spaces1.Add(new Vector3Int(9, 11, 13));
        spaces1.Add(new Vector3Int(10, 11, 13));
        block1.spaces = spaces1;

        Block block2 = blocks[2];
        HashSet<Vector3Int> spaces2 = new HashSet<Vector3Int>();
        spaces2.Add(new Vector3Int(11, 12, 7));
        spaces2.Add(new Vector3Int(12, 12, 7));
        spaces2.Add(new Vector3Int(11, 11, 7));
        spaces2.Add(new Vector3Int(12, 11, 7));
        spaces2.Add(new Vector3Int(11, 10, 7));
        spaces2.Add(new Vector3Int(12, 10, 7));
        spaces2.Add(new Vector3Int(11, 12, 13));
        spaces2.Add(new Vector3Int(12, 12, 13));
        spaces2.Add(new Vector3Int(11, 11, 13));
        spaces2.Add(new Vector3Int(12, 11, 13));
        spaces2.Add(new Vector3Int(11, 10, 13));
        spaces2.Add(new Vector3Int(12, 10, 13));
        block2.spaces = spaces2;

        Block block3 = blocks[3];
        HashSet<Vector3Int> spaces3 = new HashSet<Vector3Int>();
        spaces3.Add(new Vector3Int(10, 9, 7));
        spaces3.Add(new Vector3Int(11, 9, 7));
        spaces3.Add(new Vector3Int(12, 9, 7));
        spaces3.Add(new Vector3Int(10, 8, 7));
        spaces3.Add(new Vector3Int(11, 8, 7));
        spaces3.Add(new Vector3Int(12, 8, 7));
        spaces3.Add(new Vector3Int(10, 9, 13));
        spaces3.Add(new Vector3Int(11, 9, 13));
        spaces3.Add(new Vector3Int(12, 9, 13));
        spaces3.Add(new Vector3Int(10, 8, 13));
        spaces3.Add(new Vector3Int(11, 8, 13));
        spaces3.Add(new Vector3Int(12, 8, 13));
        block3.spaces = spaces3;

        Block block4 = blocks[4];
        HashSet<Vector3Int> spaces4 = new HashSet<Vector3Int>();
        spaces4.Add(new Vector3Int(8, 10, 7));
        spaces4.Add(new Vector3Int(9, 10, 7));
        spaces4.Add(new Vector3Int(8, 9, 7));
        spaces4.Add(new Vector3Int(9, 9, 7));
        spaces4.Add(new Vector3Int(8, 8, 7));
        spaces4.Add(new Vector3Int(9, 8, 7));
        spaces4.Add(new Vector3Int(8, 10, 13));
        spaces4.Add(new Vector3Int(9, 10, 13));
        spaces4.Add(new Vector3Int(8, 9, 13));
        spaces4.Add(new Vector3Int(9, 9, 13));
        spaces4.Add(new Vector3Int(8, 8, 13));
        spaces4.Add(new Vector3Int(9, 8, 13));
        block4.spaces = spaces4;

        // Every start cell lies on the z = 7 piece, so each walk begins at the front face.
        startSpaces[1] = new Vector3Int[]
        {
            new Vector3Int(8, 12, 7),
            new Vector3Int(9, 12, 7),
            new Vector3Int(10, 12, 7),
        };
        startSpaces[2] = new Vector3Int[]
        {
            new Vector3Int(11, 12, 7),
            new Vector3Int(12, 12, 7),
        };
        startSpaces[3] = new Vector3Int[]
        {
            new Vector3Int(10, 8, 7),
            new Vector3Int(11, 8, 7),
            new Vector3Int(12, 8, 7),
        };
        startSpaces[4] = new Vector3Int[]
        {
            new Vector3Int(8, 8, 7),
            new Vector3Int(9, 8, 7),
        };

        // The walk boxes exclude z = 7 and z = 13, so walks only fill the layers between the two
        // faces.
        randomRangeMin[1] = new Vector3Int(8, 12, 8);
        randomRangeMin[2] = new Vector3Int(11, 12, 8);
        randomRangeMin[3] = new Vector3Int(10, 8, 8);
        randomRangeMin[4] = new Vector3Int(8, 8, 8);

        randomRangeMax[1] = new Vector3Int(10, 12, 12);
        randomRangeMax[2] = new Vector3Int(12, 12, 12);
        randomRangeMax[3] = new Vector3Int(12, 8, 12);
        randomRangeMax[4] = new Vector3Int(9, 8, 12);

        // The growth boxes widen the walk boxes by one or two rows in y. For example, block 4
        // walks only at y 8 but may grow up to y 10.
        randomRangeMin2[1] = new Vector3Int(8, 11, 8);
        randomRangeMin2[2] = new Vector3Int(11, 10, 8);
        randomRangeMin2[3] = new Vector3Int(10, 8, 8);
        randomRangeMin2[4] = new Vector3Int(8, 8, 8);

        randomRangeMax2[1] = new Vector3Int(10, 12, 12);
        randomRangeMax2[2] = new Vector3Int(12, 12, 12);
        randomRangeMax2[3] = new Vector3Int(12, 9, 12);
        randomRangeMax2[4] = new Vector3Int(9, 10, 12);

        // Mesh scans start one below the pieces in x and y; for example, block 1 starts at (7, 10)
        // for cells that start at (8, 11).
        meshRangeMin[1] = new Vector3Int(7, 10, 7);
        meshRangeMin[2] = new Vector3Int(10, 9, 7);
        meshRangeMin[3] = new Vector3Int(9, 7, 7);
        meshRangeMin[4] = new Vector3Int(7, 7, 7);

        meshRangeMax[1] = new Vector3Int(10, 12, 12);
        meshRangeMax[2] = new Vector3Int(12, 12, 12);
        meshRangeMax[3] = new Vector3Int(12, 9, 12);
        meshRangeMax[4] = new Vector3Int(9, 10, 12);

        // The assignment stores the coin flip in type as well as testing it, so Show later knows
        // which shape set blocks 5 to 8 got.
        if (type = RandomUtil.RandomBool())
        {
            // Blocks 5 to 8 apply the same pattern on the faces x = 7 and x = 13, and the two
            // branches split the face differently. Here block 5 covers y 11 to 12 and z 8 to 10;
            // in the other branch it covers y 10 to 12 and z 8 to 9.
            Block block5 = blocks[5];
            HashSet<Vector3Int> spaces5 = new HashSet<Vector3Int>();
            spaces5.Add(new Vector3Int(7, 12, 8));
            spaces5.Add(new Vector3Int(7, 12, 9));
            spaces5.Add(new Vector3Int(7, 12, 10));
            spaces5.Add(new Vector3Int(7, 11, 8));
            spaces5.Add(new Vector3Int(7, 11, 9));
            spaces5.Add(new Vector3Int(7, 11, 10));
            spaces5.Add(new Vector3Int(13, 12, 8));
            spaces5.Add(new Vector3Int(13, 12, 9));
            spaces5.Add(new Vector3Int(13, 12, 10));
            spaces5.Add(new Vector3Int(13, 11, 8));
            spaces5.Add(new Vector3Int(13, 11, 9));
            spaces5.Add(new Vector3Int(13, 11, 10));
            block5.spaces = spaces5;

            Block block6 = blocks[6];
            HashSet<Vector3Int> spaces6 = new HashSet<Vector3Int>();
            spaces6.Add(new Vector3Int(7, 12, 11));
            spaces6.Add(new Vector3Int(7, 12, 12));
            spaces6.Add(new Vector3Int(7, 11, 11));
            spaces6.Add(new Vector3Int(7, 11, 12));
            spaces6.Add(new Vector3Int(7, 10, 11));
            spaces6.Add(new Vector3Int(7, 10, 12));
            spaces6.Add(new Vector3Int(13, 12, 11));
            spaces6.Add(new Vector3Int(13, 12, 12));
            spaces6.Add(new Vector3Int(13, 11, 11));
            spaces6.Add(new Vector3Int(13, 11, 12));
            spaces6.Add(new Vector3Int(13, 10, 11));
            spaces6.Add(new Vector3Int(13, 10, 12));
            block6.spaces = spaces6;

            Block block7 = blocks[7];
            HashSet<Vector3Int> spaces7 = new HashSet<Vector3Int>();
            spaces7.Add(new Vector3Int(7, 9, 10));
            spaces7.Add(new Vector3Int(7, 9, 11));
            spaces7.Add(new Vector3Int(7, 9, 12));
            spaces7.Add(new Vector3Int(7, 8, 10));
            spaces7.Add(new Vector3Int(7, 8, 11));
            spaces7.Add(new Vector3Int(7, 8, 12));
            spaces7.Add(new Vector3Int(13, 9, 10));
            spaces7.Add(new Vector3Int(13, 9, 11));
            spaces7.Add(new Vector3Int(13, 9, 12));
            spaces7.Add(new Vector3Int(13, 8, 10));
            spaces7.Add(new Vector3Int(13, 8, 11));
            spaces7.Add(new Vector3Int(13, 8, 12));
            block7.spaces = spaces7;

            Block block8 = blocks[8];
            HashSet<Vector3Int> spaces8 = new HashSet<Vector3Int>();
            spaces8.Add(new Vector3Int(7, 10, 8));
            spaces8.Add(new Vector3Int(7, 10, 9));
            spaces8.Add(new Vector3Int(7, 9, 8));
            spaces8.Add(new Vector3Int(7, 9, 9));
            spaces8.Add(new Vector3Int(7, 8, 8));
            spaces8.Add(new Vector3Int(7, 8, 9));
            spaces8.Add(new Vector3Int(13, 10, 8));
            spaces8.Add(new Vector3Int(13, 10, 9));
            spaces8.Add(new Vector3Int(13, 9, 8));
            spaces8.Add(new Vector3Int(13, 9, 9));
            spaces8.Add(new Vector3Int(13, 8, 8));
            spaces8.Add(new Vector3Int(13, 8, 9));
            block8.spaces = spaces8;

            // Start cells lie on the x = 7 piece, at y 11 for blocks 5 and 6 and at y 9 for blocks
            // 7 and 8.
            startSpaces[5] = new Vector3Int[]
            {
                new Vector3Int(7, 11, 8),
                new Vector3Int(7, 11, 9),
                new Vector3Int(7, 11, 10),
            };
            startSpaces[6] = new Vector3Int[]
            {
                new Vector3Int(7, 11, 11),
                new Vector3Int(7, 11, 12),
            };
            startSpaces[7] = new Vector3Int[]
            {
                new Vector3Int(7, 9, 10),
                new Vector3Int(7, 9, 11),
                new Vector3Int(7, 9, 12),
            };
            startSpaces[8] = new Vector3Int[]
            {
                new Vector3Int(7, 9, 8),
                new Vector3Int(7, 9, 9),
            };


            // Walk boxes span only x 8 to 12, which leaves x = 7 and x = 13 to the face pieces.
            randomRangeMin[5] = new Vector3Int(8, 11, 8);
            randomRangeMin[6] = new Vector3Int(8, 11, 11);
            randomRangeMin[7] = new Vector3Int(8, 9, 10);
            randomRangeMin[8] = new Vector3Int(8, 9, 8);

            randomRangeMax[5] = new Vector3Int(12, 11, 10);
            randomRangeMax[6] = new Vector3Int(12, 11, 12);
            randomRangeMax[7] = new Vector3Int(12, 9, 12);
            randomRangeMax[8] = new Vector3Int(12, 9, 9);

            randomRangeMin2[5] = new Vector3Int(8, 11, 8);
            randomRangeMin2[6] = new Vector3Int(8, 10, 11);
            randomRangeMin2[7] = new Vector3Int(8, 8, 10);
            randomRangeMin2[8] = new Vector3Int(8, 8, 8);

            randomRangeMax2[5] = new Vector3Int(12, 12, 10);
            randomRangeMax2[6] = new Vector3Int(12, 12, 12);
            randomRangeMax2[7] = new Vector3Int(12, 9, 12);
            randomRangeMax2[8] = new Vector3Int(12, 10, 9);

            meshRangeMin[5] = new Vector3Int(7, 10, 7);
            meshRangeMin[6] = new Vector3Int(7, 9, 10);
            meshRangeMin[7] = new Vector3Int(7, 7, 9);
            meshRangeMin[8] = new Vector3Int(7, 7, 7);

            meshRangeMax[5] = new Vector3Int(12, 12, 10);
            meshRangeMax[6] = new Vector3Int(12, 12, 12);
            meshRangeMax[7] = new Vector3Int(12, 9, 12);
            meshRangeMax[8] = new Vector3Int(12, 10, 9);
        }
        else
        {
            // Same layout rules as the branch above with the face split changed; the start cells
            // and all three range sets below change to match.
            Block block5 = blocks[5];
            HashSet<Vector3Int> spaces5 = new HashSet<Vector3Int>();
            spaces5.Add(new Vector3Int(7, 12, 8));
            spaces5.Add(new Vector3Int(7, 12, 9));
            spaces5.Add(new Vector3Int(7, 11, 8));
            spaces5.Add(new Vector3Int(7, 11, 9));
            spaces5.Add(new Vector3Int(7, 10, 8));
            spaces5.Add(new Vector3Int(7, 10, 9));
            spaces5.Add(new Vector3Int(13, 12, 8));
            spaces5.Add(new Vector3Int(13, 12, 9));
            spaces5.Add(new Vector3Int(13, 11, 8));
            spaces5.Add(new Vector3Int(13, 11, 9));
            spaces5.Add(new Vector3Int(13, 10, 8));
            spaces5.Add(new Vector3Int(13, 10, 9));
            block5.spaces = spaces5;

            Block block6 = blocks[6];
            HashSet<Vector3Int> spaces6 = new HashSet<Vector3Int>();
            spaces6.Add(new Vector3Int(7, 12, 10));
            spaces6.Add(new Vector3Int(7, 12, 11));
            spaces6.Add(new Vector3Int(7, 12, 12));
            spaces6.Add(new Vector3Int(7, 11, 10));
            spaces6.Add(new Vector3Int(7, 11, 11));
            spaces6.Add(new Vector3Int(7, 11, 12));
            spaces6.Add(new Vector3Int(13, 12, 10));
            spaces6.Add(new Vector3Int(13, 12, 11));
            spaces6.Add(new Vector3Int(13, 12, 12));
            spaces6.Add(new Vector3Int(13, 11, 10));
            spaces6.Add(new Vector3Int(13, 11, 11));
            spaces6.Add(new Vector3Int(13, 11, 12));
            block6.spaces = spaces6;

            Block block7 = blocks[7];
            HashSet<Vector3Int> spaces7 = new HashSet<Vector3Int>();
            spaces7.Add(new Vector3Int(7, 10, 11));
            spaces7.Add(new Vector3Int(7, 10, 12));
            spaces7.Add(new Vector3Int(7, 9, 11));
            spaces7.Add(new Vector3Int(7, 9, 12));
            spaces7.Add(new Vector3Int(7, 8, 11));
            spaces7.Add(new Vector3Int(7, 8, 12));
            spaces7.Add(new Vector3Int(13, 10, 11));
            spaces7.Add(new Vector3Int(13, 10, 12));
            spaces7.Add(new Vector3Int(13, 9, 11));
            spaces7.Add(new Vector3Int(13, 9, 12));
            spaces7.Add(new Vector3Int(13, 8, 11));
            spaces7.Add(new Vector3Int(13, 8, 12));
            block7.spaces = spaces7;

            Block block8 = blocks[8];
            HashSet<Vector3Int> spaces8 = new HashSet<Vector3Int>();
            spaces8.Add(new Vector3Int(7, 9, 8));
            spaces8.Add(new Vector3Int(7, 9, 9));
            spaces8.Add(new Vector3Int(7, 9, 10));
            spaces8.Add(new Vector3Int(7, 8, 8));
            spaces8.Add(new Vector3Int(7, 8, 9));
            spaces8.Add(new Vector3Int(7, 8, 10));
            spaces8.Add(new Vector3Int(13, 9, 8));
            spaces8.Add(new Vector3Int(13, 9, 9));
            spaces8.Add(new Vector3Int(13, 9, 10));
            spaces8.Add(new Vector3Int(13, 8, 8));
            spaces8.Add(new Vector3Int(13, 8, 9));
            spaces8.Add(new Vector3Int(13, 8, 10));
            block8.spaces = spaces8;

            startSpaces[5] = new Vector3Int[]
            {
                new Vector3Int(7, 11, 8),
                new Vector3Int(7, 11, 9),
            };
            startSpaces[6] = new Vector3Int[]
            {
                new Vector3Int(7, 11, 10),
                new Vector3Int(7, 11, 11),
                new Vector3Int(7, 11, 12),
            };
            startSpaces[7] = new Vector3Int[]
            {
                new Vector3Int(7, 9, 11),
                new Vector3Int(7, 9, 12),
            };
            startSpaces[8] = new Vector3Int[]
            {
                new Vector3Int(7, 9, 8),
                new Vector3Int(7, 9, 9),
                new Vector3Int(7, 9, 10),
            };


            randomRangeMin[5] = new Vector3Int(8, 11, 8);
            randomRangeMin[6] = new Vector3Int(8, 11, 10);
            randomRangeMin[7] = new Vector3Int(8, 9, 11);
            randomRangeMin[8] = new Vector3Int(8, 9, 8);

            randomRangeMax[5] = new Vector3Int(12, 11, 9);
            randomRangeMax[6] = new Vector3Int(12, 11, 12);
            randomRangeMax[7] = new Vector3Int(12, 9, 12);
            randomRangeMax[8] = new Vector3Int(12, 9, 10);

            randomRangeMin2[5] = new Vector3Int(8, 10, 8);
            randomRangeMin2[6] = new Vector3Int(8, 11, 10);
            randomRangeMin2[7] = new Vector3Int(8, 8, 11);
            randomRangeMin2[8] = new Vector3Int(8, 8, 8);

            randomRangeMax2[5] = new Vector3Int(12, 12, 9);
            randomRangeMax2[6] = new Vector3Int(12, 12, 12);
            randomRangeMax2[7] = new Vector3Int(12, 10, 12);
            randomRangeMax2[8] = new Vector3Int(12, 9, 10);

            meshRangeMin[5] = new Vector3Int(7, 9, 7);
            meshRangeMin[6] = new Vector3Int(7, 10, 9);
            meshRangeMin[7] = new Vector3Int(7, 7, 10);
            meshRangeMin[8] = new Vector3Int(7, 7, 7);

            meshRangeMax[5] = new Vector3Int(12, 12, 9);
            meshRangeMax[6] = new Vector3Int(12, 12, 12);
            meshRangeMax[7] = new Vector3Int(12, 10, 12);
            meshRangeMax[8] = new Vector3Int(12, 9, 10);
        }

        // Block 9 fills the frame's 3 by 3 holes at y = 7 and y = 13, and its walk may start
        // anywhere in the lower square.
        Block block9 = blocks[9];
        HashSet<Vector3Int> spaces9 = new HashSet<Vector3Int>();
        spaces9.Add(new Vector3Int(9, 7, 9));
        spaces9.Add(new Vector3Int(10, 7, 9));
        spaces9.Add(new Vector3Int(11, 7, 9));
        spaces9.Add(new Vector3Int(9, 7, 10));
        spaces9.Add(new Vector3Int(10, 7, 10));
        spaces9.Add(new Vector3Int(11, 7, 10));
        spaces9.Add(new Vector3Int(9, 7, 11));
        spaces9.Add(new Vector3Int(10, 7, 11));
        spaces9.Add(new Vector3Int(11, 7, 11));

        spaces9.Add(new Vector3Int(9, 13, 9));
        spaces9.Add(new Vector3Int(10, 13, 9));
        spaces9.Add(new Vector3Int(11, 13, 9));
        spaces9.Add(new Vector3Int(9, 13, 10));
        spaces9.Add(new Vector3Int(10, 13, 10));
        spaces9.Add(new Vector3Int(11, 13, 10));
        spaces9.Add(new Vector3Int(9, 13, 11));
        spaces9.Add(new Vector3Int(10, 13, 11));
        spaces9.Add(new Vector3Int(11, 13, 11));
        block9.spaces = spaces9;

        startSpaces[9] = new Vector3Int[]
        {
            new Vector3Int(9, 7, 9),
            new Vector3Int(10, 7, 9),
            new Vector3Int(11, 7, 9),
            new Vector3Int(9, 7, 10),
            new Vector3Int(10, 7, 10),
            new Vector3Int(11, 7, 10),
            new Vector3Int(9, 7, 11),
            new Vector3Int(10, 7, 11),
            new Vector3Int(11, 7, 11),
        };

        // Its walk and growth boxes cover y 8 to 12 inside the hole, so it can only grow through
        // the middle column.
        randomRangeMin[9] = new Vector3Int(9, 8, 9);
        randomRangeMax[9] = new Vector3Int(11, 12, 11);

        randomRangeMin2[9] = new Vector3Int(9, 8, 9);
        randomRangeMax2[9] = new Vector3Int(11, 12, 11);

        // Its mesh scan runs y 6 to 13, so the cubes reach both of its layers.
        meshRangeMin[9] = new Vector3Int(8, 6, 8);
        meshRangeMax[9] = new Vector3Int(11, 13, 11);

        // Blocks are walked from the highest index down, so each walk sees the cells claimed by
        // earlier walks as occupied. Block 0 is skipped because its cells are set explicitly
        // above.
        for (int i = Common.BLOCK_NUM - 1; i > 0; i--)
        {
            Vector3Int startSpace = startSpaces[i][RandomUtil.RandomInt(startSpaces[i].Length)];
            RandomBlock(blocks[i], startSpace, randomRangeMin[i], randomRangeMax[i]);
        }
    }

    /// <summary>
    /// Random walk from currentSpace. Each in-box step that lands on an empty cell or on the
    /// block's own cell is added and taken; a blocked step is retried without moving.
    /// </summary>
    public void RandomBlock(Block block, Vector3Int currentSpace, Vector3Int min, Vector3Int max)
    {
        while (true)
        {
            Vector3Int dir = RandomDir(block);
            Vector3Int s = currentSpace + dir;
            // A step outside the box ends the walk only when it would reach coordinate 13 on the
            // block's axle. For example, if block 1 has axle Z, a step from z 12 to z 13 returns,
            // while a step back to z 7 is just retried.
            if (MathUtil.CheckRangeIncludeBoundary(s, min, max))
            {
                if (SpaceIsEmpty(s) || block.spaces.Contains(s))
                {
                    block.spaces.Add(s);
                    // Stepping onto its own cell is allowed, so the walk can pass back along its
                    // path.
                    currentSpace += dir;
                }
            }
            else
            {
                if (block.axleDir == Common.Axle.X && s.x == 13)
                {
                    return;
                }
                if (block.axleDir == Common.Axle.Y && s.y == 13)
                {
                    return;
                }
                if (block.axleDir == Common.Axle.Z && s.z == 13)
                {
                    return;
                }
            }
        }
    }

    void RandomAdd()
    {
        Vector3Int dir;
        switch (RandomUtil.RandomInt(6))
        {
            case 0:
                dir = Vector3Int.forward;
                break;
            case 1:
                dir = Vector3Int.back;
                break;
            case 2:
                dir = Vector3Int.left;
                break;
            case 3:
                dir = Vector3Int.right;
                break;
            case 4:
                dir = Vector3Int.up;
                break;
            default:
                dir = Vector3Int.down;
                break;
        }

        // The +1 keeps block 0, the frame, from ever growing.
        int blockIndex = RandomUtil.RandomInt(Common.BLOCK_NUM - 1) + 1;
        Block block = blocks[blockIndex];
        Vector3Int currentP = Vector3Int.zero;

        // A HashSet has no index, so the set is enumerated until the random count reaches zero,
        // which picks one existing cell.
        int spaceIndex = RandomUtil.RandomInt(block.spaces.Count);
        foreach (Vector3Int space in block.spaces)
        {
            if (spaceIndex-- == 0)
            {
                currentP = space;
                break;
            }
        }

        // The new cell is one RandomDir step from an existing cell, so every addition touches the
        // block.
        Vector3Int newSpace = currentP + RandomDir(block);
        // Block and cell are drawn again until the candidate lies inside that block's growth box
        // and is held by no block.
        while (!MathUtil.CheckRangeIncludeBoundary(newSpace, randomRangeMin2[blockIndex], randomRangeMax2[blockIndex]) ||
            !SpaceIsEmpty(newSpace))
        {
            switch (RandomUtil.RandomInt(6))
            {
                case 0:
                    dir = Vector3Int.forward;
                    break;
                case 1:
                    dir = Vector3Int.back;
                    break;
                case 2:
                    dir = Vector3Int.left;
                    break;
                case 3:
                    dir = Vector3Int.right;
                    break;
                case 4:
                    dir = Vector3Int.up;
                    break;
                default:
                    dir = Vector3Int.down;
                    break;
            }
            blockIndex = RandomUtil.RandomInt(Common.BLOCK_NUM - 1) + 1;
            block = blocks[blockIndex];
            currentP = Vector3Int.zero;

            spaceIndex = RandomUtil.RandomInt(block.spaces.Count);
            foreach (Vector3Int space in block.spaces)
            {
                if (spaceIndex-- == 0)
                {
                    currentP = space;
                    break;
                }
            }
            newSpace = currentP + RandomDir(block);
        }
        // The cell is added before the solver runs. blockAdd and spaceAdd let AsyncGenerate remove
        // it if the next Calculate fails.
        block.spaces.Add(newSpace);
        blockAdd = block;
        spaceAdd = newSpace;

    }

    /// <summary>
    /// 引数の座標に何もブロックが置かれていないかを返す：True：置かれていない
    /// </summary>
    private bool SpaceIsEmpty(Vector3Int space)
    {
        // Checks every block, including block 0 and the block being grown, so any held cell counts
        // as occupied.
        foreach (Block block in blocks)
        {
            if (block.spaces.Contains(space))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Every axle uses the same six directions, reordered so grade 0 is the positive axle step
    /// (right, up or forward). Grades 1 to 4 are the perpendicular steps, and anything higher is
    /// the negative axle step.
    /// </summary>
    private Vector3Int RandomDir(Block block)
    {
        switch (block.axleDir)
        {
            case Common.Axle.X:
                switch (RandomUtil.RandomGrade(grades))
                {
                    case 0:
                        return Vector3Int.right;
                    case 1:
                        return Vector3Int.up;
                    case 2:
                        return Vector3Int.back;
                    case 3:
                        return Vector3Int.down;
                    case 4:
                        return Vector3Int.forward;
                    default:
                        return Vector3Int.left;
                }
            case Common.Axle.Y:
                switch (RandomUtil.RandomGrade(grades))
                {
                    case 0:
                        return Vector3Int.up;
                    case 1:
                        return Vector3Int.back;
                    case 2:
                        return Vector3Int.right;
                    case 3:
                        return Vector3Int.forward;
                    case 4:
                        return Vector3Int.left;
                    default:
                        return Vector3Int.down;
                }
            // Any axle other than X or Y is handled here with forward as the positive step.
            default:
                switch (RandomUtil.RandomGrade(grades))
                {
                    case 0:
                        return Vector3Int.forward;
                    case 1:
                        return Vector3Int.up;
                    case 2:
                        return Vector3Int.right;
                    case 3:
                        return Vector3Int.down;
                    case 4:
                        return Vector3Int.left;
                    default:
                        return Vector3Int.back;
                }
        }
    }

    private void Update()
    {
        // Runs on the main thread, where Show may touch meshes and components; the worker only
        // signals through the flags.
        if (isGenerated == false && isGenerating == false)
        {
            Show();
            // Set right away, so Show runs once per generation.
            isGenerated = true;
            randomText.SetActive(false);
        }
    }

    public void Show()
    {
        for (int n = 0; n < Common.BLOCK_NUM; n++)
        {
            Block block = blocks[n];
            // Blocks 1 to 4 always show t1 and t2. Blocks 5 to 8 show either the t1/t2 pair or the
            // t3/t4 pair depending on type, matching their shape branch in GenerateInit.
            if (1 <= n && n <= 4)
            {
                block.t1.SetActive(true);
                block.t2.SetActive(true);
            }
            else if (5 <= n && n <= 8)
            {
                if (type)
                {
                    block.t1.SetActive(true);
                    block.t2.SetActive(true);
                    block.t3.SetActive(false);
                    block.t4.SetActive(false);
                }
                else
                {
                    block.t1.SetActive(false);
                    block.t2.SetActive(false);
                    block.t3.SetActive(true);
                    block.t4.SetActive(true);
                }
            }
            List<CombineInstance> combines = new List<CombineInstance>();

            // Blocks 1 to 8 get one extra mesh placed at block.position; blocks 0 and 9 get only
            // the cell surface.
            if (0 < n && n < 9)
            {
                CombineInstance mesh;
                // For example, block 6 reads dMeshs entry 5 when type is true and entry 9 when it
                // is false.
                if (n > 4 && !type)
                {
                    mesh = new CombineInstance
                    {
                        mesh = dMeshs[n + 3].sharedMesh
                    };
                }
                else
                {
                    mesh = new CombineInstance
                    {
                        mesh = dMeshs[n - 1].sharedMesh
                    };
                }
                // worldToLocalMatrix turns the world placement into the block's own space, because
                // CombineMeshes applies these matrices and the result is shown under
                // block.transform.
                mesh.transform = block.transform.worldToLocalMatrix * Matrix4x4.TRS(block.position, Quaternion.Euler(-90, 180, 0), Vector3.one);
                combines.Add(mesh);
            }

            // Each lattice point samples the 2 by 2 by 2 cells from (x, y, z) to (x + 1, y + 1, z
            // + 1) and packs which of them are held into an 8-bit mask.
            for (int x = meshRangeMin[n].x; x <= meshRangeMax[n].x; x++)
            {
                for (int y = meshRangeMin[n].y; y <= meshRangeMax[n].y; y++)
                {
                    for (int z = meshRangeMin[n].z; z <= meshRangeMax[n].z; z++)
                    {
                        // The bit weights are 1 for (x+1,y,z), 2 for (x+1,y+1,z), 4 for (x,y,z)
                        // and 8 for (x,y+1,z), with 16, 32, 64 and 128 for the same four cells at
                        // z + 1. For example, holding only (x,y,z) and (x+1,y,z) gives 5, which
                        // reads meshs[4].
                        int num = 0;
                        if (block.spaces.Contains(new Vector3Int(x, y, z)))
                        {
                            num += 4;
                        }
                        if (block.spaces.Contains(new Vector3Int(x, y, z + 1)))
                        {
                            num += 64;
                        }
                        if (block.spaces.Contains(new Vector3Int(x + 1, y, z)))
                        {
                            num += 1;
                        }
                        if (block.spaces.Contains(new Vector3Int(x + 1, y, z + 1)))
                        {
                            num += 16;
                        }
                        if (block.spaces.Contains(new Vector3Int(x, y + 1, z)))
                        {
                            num += 8;
                        }
                        if (block.spaces.Contains(new Vector3Int(x, y + 1, z + 1)))
                        {
                            num += 128;
                        }
                        if (block.spaces.Contains(new Vector3Int(x + 1, y + 1, z)))
                        {
                            num += 2;
                        }
                        if (block.spaces.Contains(new Vector3Int(x + 1, y + 1, z + 1)))
                        {
                            num += 32;
                        }

                        // A mask of 0 means all eight cells are empty and 255 means all eight are
                        // held; neither has a boundary to draw, so only mixed cubes add a piece.
                        if (0 < num && num < 255)
                        {
                            CombineInstance mesh = new CombineInstance
                            {
                                mesh = meshs[num - 1].sharedMesh
                            };
                            // The piece is centred among the eight cells, half a unit past the
                            // lattice point on each axis.
                            mesh.transform = block.transform.worldToLocalMatrix * Matrix4x4.TRS(new Vector3(x + 0.5f, y + 0.5f, z + 0.5f), Quaternion.identity, Vector3.one);
                            combines.Add(mesh);
                        }
                    }
                }
            }

            var meshFilter = block.gameObject.GetComponent<MeshFilter>();
            // A new mesh is built each time, so the combined result replaces the previous
            // generation's surface.
            meshFilter.mesh = new Mesh();
            meshFilter.mesh.CombineMeshes(combines.ToArray());

            // The frame gets no colliders here; every other block gets one unit-sized trigger box
            // per cell.
            if (n != 0)
            {
                foreach (BoxCollider old in block.gameObject.GetComponents<BoxCollider>())
                {
                    // Destroy takes effect at the end of the frame, so the old and new boxes
                    // coexist until then.
                    Destroy(old);
                }
                foreach (Vector3Int space in block.spaces)
                {
                    BoxCollider boxCollider = block.gameObject.AddComponent<BoxCollider>();
                    boxCollider.isTrigger = true;
                    // Cells are world positions, so each one is converted into the block's local
                    // space for the collider centre.
                    boxCollider.center = block.transform.InverseTransformPoint(space);
                    boxCollider.size = Vector3.one;
                }
            }
        }
    }

    private void OnApplicationQuit()
    {
        // Checks ThreadState rather than IsAlive, so only a worker in the Running state is
        // aborted.
        if (thread != null && thread.ThreadState == ThreadState.Running)
        {
            thread.Abort();
        }
    }
}
