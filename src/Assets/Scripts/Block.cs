/*
 * Moves grid-aligned blocks by pushing. TryMove uses the static blocks array to find every block
 * whose cells the mover would enter and gathers the whole chain into a list. Move updates the
 * logical position and cells, and Update glides the transform there. A block reaching the edge
 * coordinate of its axle becomes hidden and is deactivated once the glide ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class Block : MonoBehaviour
{
    /// <summary>
    /// Shared by all blocks; TryMove scans it for collisions.
    /// </summary>
    public static Block[] blocks;
    public static float speed = 3;

    public bool isFixed;
    [HideInInspector] public bool isMoving;
    [HideInInspector] public bool isHidden;
    [HideInInspector] public Vector3Int initPosition;
    [HideInInspector] public Vector3Int position;
    [HideInInspector] public HashSet<Vector3Int> initSpaces;
    [HideInInspector] public HashSet<Vector3Int> spaces;

    public Common.Axle axleDir;

    public GameObject t1;
    public GameObject t2;
    public GameObject t3;
    public GameObject t4;

    private void Awake()
    {
        initPosition = Vector3Int.RoundToInt(transform.position);
        position = Vector3Int.RoundToInt(transform.position);
    }

    /// <summary>
    /// Blocks that are fixed, mid-move or hidden refuse and are not added. Otherwise the block adds
    /// itself, shifts its cells by moveDir and asks each overlapping block not yet in the list to
    /// move too; e.g. A at (3,5,5) pushed by (1,0,0) reaches B at (4,5,5), which then tries the
    /// same. Overlapping blocks are still visited after a failure, so moveBlocks holds the whole
    /// chain.
    /// </summary>
    public bool TryMove(Vector3Int moveDir, ref List<Block> moveBlocks)
    {
        if (isFixed || isMoving || isHidden)
        {
            return false;
        }
        moveBlocks.Add(this);
        HashSet<Vector3Int> moveSpace = MoveSpace(moveDir);
        bool result = true;
        foreach (Block block in blocks)
        {
            if (!moveBlocks.Contains(block) && !block.isHidden && block.OverlapSpace(moveSpace))
            {
                if (!block.TryMove(moveDir, ref moveBlocks))
                {
                    result = false;
                }
            }
        }
        return result;
    }

    public void Move(Vector3Int moveDir)
    {
        isMoving = true;
        position += moveDir;
        spaces = MoveSpace(moveDir);
        switch (axleDir)
        {
            case Common.Axle.X:
                // A coordinate of 0 or 14 on the block's axle hides it; blocks with any other axle
                // value are never hidden.
                isHidden = position.x == 0 || position.x == 14;
                break;
            case Common.Axle.Y:
                isHidden = position.y == 0 || position.y == 14;
                break;
            case Common.Axle.Z:
                isHidden = position.z == 0 || position.z == 14;
                break;
            default:
                isHidden = false;
                break;
        }
    }

    private HashSet<Vector3Int> MoveSpace(Vector3Int moveDir)
    {
        HashSet<Vector3Int> moveSpace = new HashSet<Vector3Int>();
        foreach (Vector3Int p in spaces)
        {
            moveSpace.Add(p + moveDir);
        }
        return moveSpace;
    }

    private bool OverlapSpace(HashSet<Vector3Int> checkSpaces)
    {
        foreach (Vector3Int p in spaces)
        {
            if (checkSpaces.Contains(p))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Once the transform reaches position, isMoving clears so TryMove accepts the block again.
    /// </summary>
    private void Update()
    {
        if (isMoving)
        {
            transform.position = Vector3.MoveTowards(transform.position, position, speed * Time.deltaTime);
            if (transform.position == (Vector3)position)
            {
                isMoving = false;
                if (isHidden)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
