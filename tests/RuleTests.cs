// 各功能所依赖的规则：求解、推动与出框、拖动方向
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests {
    /// <summary>
    /// BlockData works on int codes, so the position and every cell pass through
    /// MathUtil.Vector3IntToHashCode first.
    /// </summary>
    static BlockData Piece(bool isFixed, Common.Axle axle, Vector3Int position, params Vector3Int[] cells) =>
        BlockData.Create(isFixed, MathUtil.Vector3IntToHashCode(position), new HashSet<int>(cells.Select(MathUtil.Vector3IntToHashCode)), axle);

    // 框架、方块 1 和 2（沿 Z 轴，1 在 2 后面）；其余方块都已出框
    static Solver Solve(params Vector3Int[] frame) {
        BlockData[] blocks = new BlockData[Common.BLOCK_NUM];
        blocks[0] = Piece(true, Common.Axle.None, new Vector3Int(7, 7, 7), frame);
        blocks[1] = Piece(false, Common.Axle.Z, new Vector3Int(7, 7, 7), new Vector3Int(10, 10, 10));
        blocks[2] = Piece(false, Common.Axle.Z, new Vector3Int(7, 7, 7), new Vector3Int(10, 10, 11));
        for (int i = 3; i < Common.BLOCK_NUM; i++)
            blocks[i] = Piece(false, i <= 4 ? Common.Axle.Z : i <= 8 ? Common.Axle.X : Common.Axle.Y, new Vector3Int(0, 0, 0));
        Solver solver = new Solver();
        // The asserts read isComplete as soon as Start returns, so Start finishes solving before
        // it returns.
        solver.Init(blocks);
        solver.Start();
        return solver;
    }

    [Fact]
    public void SolverFindsTheMovesOutOrFailsWhenLocked() {
        // A single frame cell, right of piece 1, leaves both pieces free along Z.
        Solver free = Solve(new Vector3Int(11, 10, 10));
        Assert.True(free.isComplete && free.isSuccess);
        Assert.Equal(7, free.resultStack.Count); // 一推就带走两块，七步出框
        Assert.True(free.resultStack.Last().IsEndStep());

        // These ten frame cells touch both pieces on every face they do not share, from (9, 10,
        // 10) beside (10, 10, 10) to (10, 10, 12) in front of (10, 10, 11), so no move is
        // possible.
        Solver locked = Solve(new Vector3Int(9, 10, 10), new Vector3Int(11, 10, 10), new Vector3Int(10, 9, 10),
            new Vector3Int(10, 11, 10), new Vector3Int(10, 10, 9), new Vector3Int(10, 10, 12), new Vector3Int(9, 10, 11),
            new Vector3Int(11, 10, 11), new Vector3Int(10, 9, 11), new Vector3Int(10, 11, 11));
        Assert.True(locked.isComplete);
        Assert.False(locked.isSuccess);
    }

    [Fact]
    public void TryMoveStopsAtFixedAndMovingPiecesAndSevenCellsOutHides() {
        Game.Load(Game.Puzzle());
        Block[] blocks = GameScene.blocks;
        List<Block> passengers = null;
        bool TryMove(Block block, Vector3Int moveDir) {
            // A fresh list for each call, since TryMove adds to it the pieces that would move
            // together.
            passengers = new List<Block>();
            return block.TryMove(moveDir, ref passengers);
        }
        Assert.False(TryMove(blocks[1], Vector3Int.right)); // 框架挡住
        // A piece marked as moving blocks the push just as the frame does.
        blocks[2].isMoving = true;
        Assert.False(TryMove(blocks[1], Vector3Int.forward));
        blocks[2].isMoving = false;
        Assert.True(TryMove(blocks[1], Vector3Int.forward));
        // The list holds the mover first, then the piece it pushes.
        Assert.Equal(new[] { blocks[1], blocks[2] }, passengers);

        // Piece 3 is still visible after six steps back and hidden after the seventh; Settle lets
        // each move finish before the next TryMove.
        for (int i = 1; i <= 7; i++) {
            Assert.False(blocks[3].isHidden);
            Assert.True(TryMove(blocks[3], Vector3Int.back));
            blocks[3].Move(Vector3Int.back);
            Game.Settle();
        }
        Assert.True(blocks[3].isHidden);
        Assert.False(blocks[3].gameObject.activeInHierarchy);
    }

    [Fact]
    public void ShowAgainGivesCollidersOnlyToTheNewCells() {
        Game.Load(Game.Puzzle());
        Block[] blocks = GameScene.blocks;
        // Show must drop piece 1's old collider at (10, 10, 10) and add one for each new cell, so
        // every piece ends with as many BoxColliders as cells.
        blocks[1].spaces = new HashSet<Vector3Int> { new Vector3Int(10, 10, 12), new Vector3Int(10, 10, 13) }; // 新谜题给了别的格子
        GameScene.blockGenerator.Show();
        Assert.All(blocks.Skip(1), b => Assert.Equal(b.spaces.Count, b.gameObject.GetComponents<BoxCollider>().Length));
        // The point lies within the old cell, so a ray through it must hit nothing.
        Vector2 oldCell = GameScene.camera.WorldToScreenPoint(new Vector3(10.2f, 10.45f, 9.8f));
        Assert.False(Physics.Raycast(GameScene.camera.ScreenPointToRay(oldCell)));
    }

    [Fact]
    public void ScreenDragPicksTheNearestWorldAxisWithItsSign() {
        Game.Load();
        Vector3 origin = new Vector3(10, 10, 10);
        Vector2 start = GameScene.camera.WorldToScreenPoint(origin);
        // For each signed world axis, a 50 px drag along that axis's screen image must come back
        // as the same axis, sign included.
        foreach (Vector3 axis in new[] { Vector3.right, -Vector3.right, Vector3.up, -Vector3.up, Vector3.forward, -Vector3.forward }) {
            Vector2 along = ((Vector2)GameScene.camera.WorldToScreenPoint(origin + axis) - start).normalized;
            Vector3 drag = MathUtil.ScreenDrag2AxisDirection(origin, new Touch { position = start + 50 * along });
            Assert.Equal(axis, drag.normalized);
        }
    }

    [Fact]
    public void LineMeetsPlaneAtTheSamePointWhateverTheDirectionLength() {
        // A direction of 2 × forward still meets the plane through 4 × forward with normal forward
        // at that same point; a direction along right is parallel to the plane, so the call
        // returns false.
        Assert.True(MathUtil.GetIntersectWithLineAndPlane(Vector3.zero, 2 * Vector3.forward, Vector3.forward, 4 * Vector3.forward, out Vector3 point));
        Assert.Equal(4 * Vector3.forward, point);
        Assert.False(MathUtil.GetIntersectWithLineAndPlane(Vector3.zero, Vector3.right, Vector3.forward, 4 * Vector3.forward, out point));
    }
}
