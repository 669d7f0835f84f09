/*
 * Immutable, integer-packed counterpart of Block: positions and cells are single ints, Move
 * returns a new BlockData shifted by a packed offset, and SpaceOverlap tests for shared cells. The
 * constructor derives the distance to the nearer boundary on the block's axle and marks the block
 * hidden at distance zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BlockData
{
    public readonly bool isFixed;
    public readonly bool isHidden;
    public readonly int position;
    /// <summary>
    /// Stored as given without copying, so the caller must not change the set afterwards.
    /// </summary>
    public readonly HashSet<int> spaces;
    public readonly Common.Axle axleDir;
    public readonly int fx;
    
    // 创建BlockData对象
    public static BlockData Create(bool isFixed, int position, HashSet<int> spaces, Common.Axle axleDir)
    {
        return new BlockData(isFixed, position, spaces, axleDir);
    }

    /**
     * 根据轴生成对应的数据
     * @param isFixed: 是否固定 true表示固定，不允许移动
     * @param position: X * 1024 + Y * 32 + Z
     * @param spaces: 方块占据的位置
     * @param axleDir: 轴
     */
    private BlockData(bool isFixed, int position, HashSet<int> spaces, Common.Axle axleDir)
    {
        this.isFixed = isFixed;
        this.position = position;
        this.spaces = spaces;
        this.axleDir = axleDir;
        // Position is masked with the axle's Common constant and compared with the boundaries in
        // packed form; the shift then turns that distance back into cells, since X starts at bit
        // 10, Y at bit 5 and Z at bit 0, so Z needs no shift.
        switch (axleDir)
        {
            case Common.Axle.X:
                int px = position & Common.AXLE_BIT_X;
                // 碰撞的边界判断
                fx = Math.Min(px - Common.MIN_BOUNDARY_X, Common.MAX_BOUNDARY_X - px) >> 10;
                break;
            case Common.Axle.Y:
                int py = position & Common.AXLE_BIT_Y;
                // 碰撞的边界判断
                fx = Math.Min(py - Common.MIN_BOUNDARY_Y, Common.MAX_BOUNDARY_Y - py) >> 5;
                break;
            case Common.Axle.Z:
                int pz = position & Common.AXLE_BIT_Z;
                // 碰撞的边界判断
                fx = Math.Min(pz - Common.MIN_BOUNDARY_Z, Common.MAX_BOUNDARY_Z - pz);
                break;
            // Any other axle gives fx = -1, so such a block is never hidden.
            default:
                fx = -1;
                break;
        }
        isHidden = fx == 0;
    }

    // moveDir是一个数字，返回移动后的BlockData
    public BlockData Move(int moveDir)
    {
        // With this packing, one cell along Y is moveDir 32, so position and every cell grow by
        // 32.
        HashSet<int> moveSpace = new HashSet<int>();
        foreach (int p in spaces)
        {
            moveSpace.Add(p + moveDir);
        }
        return new BlockData(
            isFixed,
            position + moveDir,
            moveSpace,
            axleDir);
    }

    // 检查是否target的spaces中是否包含当前spaces，通过检查运动方向的spaces来判断是否发生碰撞
    public bool SpaceOverlap(BlockData target)
    {
        foreach (int p in spaces)
        {
            if (target.spaces.Contains(p))
            {
                return true;
            }
        }
        return false;
    }
}
