// 每个功能一个短测试，按示例场景把游戏的类连起来运行
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using UnityEngine;
using Xunit;

public class JobTests {
    [Fact]
    public void StartClearsTheMaskAndExplainsWhenNothingIsSaved() {
        Game.Load();
        // With no save file, the start mask is gone after the first frame and the explanation text
        // shows.
        Assert.False(GameScene.startMask.activeInHierarchy);
        Assert.True(GameScene.explainText.activeInHierarchy);
    }

    [Fact]
    public void GenerateBuildsASolvablePuzzleThatAutoPlaysToTheEnd() {
        Game.Load();
        BlockGenerator blockGenerator = GameScene.blockGenerator;
        blockGenerator.Generate();
        for (int i = 0; i < 5; i++) {
            // Each round restarts generation partway through; the assert below needs Generate to
            // have ended the old thread by the time it returns.
            Thread previous = blockGenerator.thread;
            Thread.Sleep(100);
            blockGenerator.Generate(); // 再按：中止前一个线程，重新开始
            Assert.False(previous.IsAlive); // 前一个线程已结束，不再改方块
        }
        // randomText stays visible while a puzzle is being generated; sleeping gives the worker
        // thread time, and the frames keep the scene running meanwhile.
        while (GameScene.randomText.activeInHierarchy) {
            Thread.Sleep(20);
            Game.Frame();
        }
        Assert.False(GameScene.explainText.activeInHierarchy);
        // Every block, frame included, gets a built mesh, but colliders are checked on the pieces
        // only, skipping block 0.
        Assert.All(GameScene.blocks, b => Assert.NotEmpty(b.GetComponent<MeshFilter>().mesh.combined));
        Assert.All(GameScene.blocks.Skip(1), b => Assert.NotNull(b.GetComponent<BoxCollider>()));

        GameController gameController = GameScene.gameController;
        gameController.SwitchAuto();
        // Thirty frames at 1/30 s is one second of auto-play; Settle after pausing lets the
        // current move end, and answerStep must not grow while it does.
        for (int i = 0; i < 30; i++) Game.Frame();
        gameController.SwitchAuto(); // 暂停
        int paused = blockGenerator.answerStep;
        Game.Settle();
        Assert.Equal(paused, blockGenerator.answerStep);
        Assert.True(paused > 0);

        gameController.SwitchAuto();
        // The 100000-frame cap makes a stalled auto-play fail the assert below instead of hanging
        // the run.
        for (int i = 0; i < 100000 && !GameScene.endText.activeInHierarchy; i++) Game.Frame();
        Assert.True(GameScene.endText.activeInHierarchy);
        Game.Settle();
        Assert.Equal(blockGenerator.answerIndexs.Length, blockGenerator.answerStep);
        Assert.All(GameScene.blocks.Skip(1), b => Assert.False(b.gameObject.activeInHierarchy));

        gameController.SwitchAuto(); // 跑完后再按：从头开始
        Assert.Equal(0, blockGenerator.answerStep);
        Assert.All(GameScene.blocks, b => Assert.Equal(b.initPosition, b.position));
        Assert.All(GameScene.blocks, b => Assert.True(b.gameObject.activeInHierarchy));
    }

    [Fact]
    public void TouchMovesAPieceOneCellPushingWhatIsInItsWay() {
        Game.Load(Game.Puzzle());
        Block[] blocks = GameScene.blocks;
        Vector3 view = GameScene.camera.transform.position;
        Game.Drag(Game.topOfPiece1, Vector3.right); // 右边是框架
        // Piece 1 stays at (7, 7, 7) because the frame cell (11, 10, 10) sits right of its cell
        // (10, 10, 10).
        Assert.Equal(new Vector3Int(7, 7, 7), blocks[1].position);

        Game.Drag(Game.topOfPiece1, Vector3.forward);
        // Moving forward pushes piece 2 along, so its cell (10, 10, 11) becomes (10, 10, 12); the
        // transform is compared with Vector3 ==, which allows a small float error where
        // Assert.Equal would compare exactly.
        Assert.Equal(new Vector3Int(7, 7, 8), blocks[1].position);
        Assert.Equal(new Vector3Int(7, 7, 8), blocks[2].position);
        Assert.True(new Vector3(7, 7, 8) == blocks[2].transform.position);
        Assert.Contains(new Vector3Int(10, 10, 12), blocks[2].spaces);
        Assert.Equal(view, GameScene.camera.transform.position); // 从方块上开始拖不转视角
    }

    [Fact]
    public void ResetPutsPiecesMovedByTouchBack() {
        Game.Load(Game.Puzzle());
        Game.Drag(Game.topOfPiece1, Vector3.forward);
        GameScene.gameController.Reset();
        Block[] blocks = GameScene.blocks;
        Assert.Equal(new Vector3Int(7, 7, 7), blocks[2].position);
        // Here Assert.Equal compares the transform exactly, so Reset must put it back at exactly
        // (7, 7, 7).
        Assert.Equal(new Vector3(7, 7, 7), blocks[2].transform.position);
        Assert.Equal(new[] { Game.cells[2] }, blocks[2].spaces);
    }

    [Fact]
    public void EscapeSavesAndRestartResumesFromTheSave() {
        Game.Load(Game.Puzzle());
        GameScene.gameController.SwitchAuto();
        // Auto-play runs the single answer step, moving piece 9 out and hiding it, and the frame
        // is switched to its fade material so the save holds that state as well.
        Game.Settle();
        GameScene.swiMaterial.Switch();
        Block[] before = GameScene.blocks;
        Assert.True(before[9].isHidden);

        // Escape ends play, leaving Application.isPlaying false; the reset button then starts the
        // scene again, which restores from the save.
        Input.keys.Add(KeyCode.Escape);
        Game.Frame();
        Assert.False(Application.isPlaying);
        GameScene.resetButton.Click();
        Game.Frame();

        // A new blocks array shows that the scene was rebuilt rather than kept.
        Assert.NotSame(before, GameScene.blocks);
        for (int i = 0; i < before.Length; i++) {
            Assert.Equal(before[i].position, GameScene.blocks[i].position);
            Assert.Equal(before[i].isHidden, GameScene.blocks[i].isHidden);
        }
        Assert.False(GameScene.blocks[9].gameObject.activeInHierarchy);
        Assert.Equal(1, GameScene.blockGenerator.answerStep);
        Assert.Same(GameScene.swiMaterial.FadeMaterial, GameScene.blocks[0].GetComponent<Renderer>().material);

        // 存档被换成别的类型：不还原它
        using (FileStream file = File.Create(Archive.filePath))
            new BinaryFormatter().Serialize(file, new Foreign());
        Assert.Throws<SerializationException>(() => Archive.Load());
        Assert.False(Foreign.restored);
    }

    [System.Serializable]
    class Foreign : IDeserializationCallback {
        public static bool restored;
        public void OnDeserialization(object sender) { restored = true; }
    }

    [Fact]
    public void DragOffThePiecesTurnsTheViewAndPinchZoomsWithinLimits() {
        Game.Load();
        Transform view = GameScene.camera.transform;
        CameraController cameraController = GameScene.cameraController;
        Vector2 middle = new Vector2(540, 960);
        // A touch in the middle of the screen starts off the pieces, so horizontal movement turns
        // the view: yaw moves from 225 by 100 × rotateSpeedHor, while the distance to the focus
        // stays 30.
        Game.Frame(new Touch { position = middle, phase = TouchPhase.Began });
        Game.Frame(new Touch { position = middle, deltaPosition = new Vector2(100, 0), phase = TouchPhase.Moved });
        Assert.Equal(225 + 100 * cameraController.rotateSpeedHor, view.localEulerAngles.y, 2);
        Assert.Equal(30, (cameraController.focus - view.position).magnitude, 2);
        // A −5000 px vertical drag overshoots, so pitch is clamped at maxRotateAngleVer.
        Game.Frame(new Touch { position = middle, deltaPosition = new Vector2(0, -5000), phase = TouchPhase.Moved });
        Assert.Equal(cameraController.maxRotateAngleVer, view.localEulerAngles.x, 2);

        // 两指间距从 from 变到 to
        Touch[] Pinch(float from, float to) => new[] {
            new Touch { position = new Vector2(540 - to / 2, 960), deltaPosition = new Vector2((from - to) / 2, 0), phase = TouchPhase.Moved },
            new Touch { position = new Vector2(540 + to / 2, 960), deltaPosition = new Vector2((to - from) / 2, 0), phase = TouchPhase.Moved },
        };
        // Pinch(100, 200) puts the fingers at 440 and 640 with deltas −50 and +50, so a frame
        // earlier they were at 490 and 590; spreading them by 100 px brings the camera in by 100 ×
        // scaleSpeed.
        Game.Frame(Pinch(100, 200));
        Assert.Equal(30 - 100 * cameraController.scaleSpeed, (cameraController.focus - view.position).magnitude, 2);
        // Spreading by 900 px would pass the limit, so the distance stops at minCameraDistance;
        // pinching from 2000 down to 10 stops at maxCameraDistance.
        Game.Frame(Pinch(100, 1000));
        Assert.Equal(cameraController.minCameraDistance, (cameraController.focus - view.position).magnitude, 2);
        Game.Frame(Pinch(2000, 10));
        Assert.Equal(cameraController.maxCameraDistance, (cameraController.focus - view.position).magnitude, 2);
    }

    [Fact]
    public void SwitchFadesTheFrameAndBack() {
        Game.Load();
        Renderer frame = GameScene.blocks[0].GetComponent<Renderer>();
        // Each Switch swaps the frame between its fade and default materials.
        GameScene.swiMaterial.Switch();
        Assert.Same(GameScene.swiMaterial.FadeMaterial, frame.material);
        GameScene.swiMaterial.Switch();
        Assert.Same(GameScene.swiMaterial.DefaultMaterial, frame.material);
    }

    [Fact]
    public void VideoAdIsShownThenDisposedAndLetGo() {
        Game.Load();
        // The stub loads and caches the ad before returning, so by now it has been shown and
        // disposed; reflection checks that the private fullScreenVideoAd field was cleared.
        GameScene.ad.LoadFullScreenVideoAd();
        FenvaDex.Union.FullScreenVideoAd served = FenvaDex.Union.AdNative.served.Last();
        Assert.True(served.isShown);
        Assert.True(served.isDisposed);
        Assert.Null(typeof(Ad).GetField("fullScreenVideoAd", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameScene.ad));
    }
}
