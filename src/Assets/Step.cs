/*
 * One node of the solver's search: a block layout plus the move that led to it. The constructor
 * packs the positions of blocks 1 to 9 into a BigInteger key and sums their fx into the
 * evaluation. Move tries one block in one direction and recursively pushes any blocks it overlaps.
 */
using System.Numerics;

public class Step {
    public readonly int index;
    public readonly int moveDir;
    public readonly BlockData[] blockDatas;
    public readonly Step parentStep;
    public readonly BigInteger hashCode;
    public readonly int fx;
    public static Step Create(BlockData[] blocks) {
        return new Step(0, 0, blocks, null);
    }

    public Step(int index, int moveDir, BlockData[] blocks, Step parentStep) {
        this.index = index;
        this.moveDir = moveDir;
        this.blockDatas = blocks;
        this.parentStep = parentStep;
        // 对坐标哈希存储，用于评估及重复步骤判断；直接整个结构体存储会报错
        for (int i = 1; i < Common.BLOCK_NUM; i++) {
            // Each of blocks 1 to 9 gets its own 15-bit slot; a block whose fx is 0 leaves its
            // slot empty and adds nothing to the evaluation.
            hashCode <<= 15;
            if (blocks[i].fx != 0) {
                hashCode += blocks[i].position;
                fx += blocks[i].fx;
            }
        }
    }

    public Step Move(int index, int moveDir) {
        // Works on a cloned array, so a failed move leaves this step's array unchanged.
        BlockData[] copyBlocks = (BlockData[])blockDatas.Clone();
        // 移动合法测试
        if (MoveBlock(index, moveDir, copyBlocks, new bool[Common.BLOCK_NUM]))
            return new Step(index, moveDir, copyBlocks, this);
        else
            return null;
    }

    private bool MoveBlock(int index, int moveDir, BlockData[] blocks, bool[] moveState) {
        if (blocks[index].isFixed || blocks[index].isHidden) return false;
        moveState[index] = true;
        blocks[index] = blocks[index].Move(moveDir);
        for (int i = 0; i < Common.BLOCK_NUM; i++) {
            // Any visible block not yet moved that overlaps the moved one is pushed the same way.
            // A single fixed or hidden block in the chain fails the whole move, and moveState
            // stops any block from moving twice.
            if (!blocks[i].isHidden && !moveState[i] && blocks[index].SpaceOverlap(blocks[i]) && !MoveBlock(i, moveDir, blocks, moveState))
                return false;
        }
        return true;
    }

    // 判断是不是结束步骤，评估值为0时结束
    public bool IsEndStep() {
        return fx == 0;
    }
}
