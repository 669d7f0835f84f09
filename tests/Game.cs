// 测试的共用部分：经引擎替身的玩家循环运行示例的场景，存档放在临时目录
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Scenes, input and saves live in static engine state, which is why the assembly attribute above
/// runs the tests one at a time.
/// </summary>
static class Game {
    // 加载场景并跑第一帧；给了存档就先存下，场景从它恢复
    public static void Load(Archive archive = null) {
        Archive.dirPath = Path.Combine(Path.GetTempPath(), "excalibur-tests");
        Archive.filePath = Archive.dirPath + "/archive.arc";
        // Deleting the save left by an earlier test makes a null archive mean a start with nothing
        // saved; the paths must be set before Save writes to them.
        File.Delete(Archive.filePath);
        archive?.Save();
        SceneManager.scenesInBuild.Clear();
        // The scene list is rebuilt so that index 0 is the example scene.
        SceneManager.scenesInBuild.Add(GameScene.Build);
        SceneManager.LoadScene(0);
        Frame();
    }

    public static void Frame(params Touch[] touches) {
        // Touches last one frame only: every call replaces them, so Frame with no arguments clears
        // them, and each frame advances 1/30 s.
        Input.touches = touches;
        PlayerLoop.Frame(1 / 30f);
    }

    // 跑到没有方块在动
    public static void Settle() {
        // Runs at least one frame, so a move begun by the last touch gets a frame before isMoving
        // is checked.
        do Frame(); while (GameScene.blocks.Any(b => b.isMoving));
    }

    // 在 point 处按下，沿世界轴 axis 在屏幕上拖过阈值
    public static void Drag(Vector3 point, Vector3 axis) {
        Vector2 start = GameScene.camera.WorldToScreenPoint(point);
        Vector2 along = ((Vector2)GameScene.camera.WorldToScreenPoint(point + axis) - start).normalized;
        Frame(new Touch { position = start, phase = TouchPhase.Began });
        // Twice moveThreshold along the axis's screen direction clears the threshold with room to
        // spare.
        Frame(new Touch { position = start + 2 * GameScene.gameController.moveThreshold * along, phase = TouchPhase.Moved });
        Settle();
    }

    // 手摆的谜题：1 挡在框架左边、2 在 1 的前方；9 离出框只差一步，答案就是这一步
    public static readonly Vector3Int[] cells = {
        new Vector3Int(11, 10, 10), new Vector3Int(10, 10, 10), new Vector3Int(10, 10, 11), new Vector3Int(8, 8, 12), new Vector3Int(8, 9, 12),
        new Vector3Int(12, 8, 8), new Vector3Int(12, 9, 8), new Vector3Int(12, 10, 8), new Vector3Int(12, 11, 8), new Vector3Int(8, 12, 12),
    };
    public static readonly Vector3 topOfPiece1 = new Vector3(10, 10.45f, 10);

    public static Archive Puzzle() {
        Archive archive = new Archive { answerIndexs = new[] { 9 }, answerMoveDirs = new[] { (int)Common.MoveDir.PosY } };
        for (int i = 0; i < Common.BLOCK_NUM; i++) {
            // Piece 9 starts 13 − 7 = 6 cells above the rest; the single answer step up takes it
            // to seven, the distance at which RuleTests shows a piece hidden.
            archive.positions[i] = archive.initPositions[i] = new Vector3Int(7, i == 9 ? 13 : 7, 7);
            // The current and initial cell sets are built as two separate HashSet objects.
            archive.spacesArr[i] = new HashSet<Archive.Vector3IntSerializer> { cells[i] };
            archive.initSpacesArr[i] = new HashSet<Archive.Vector3IntSerializer> { cells[i] };
        }
        return archive;
    }
}
