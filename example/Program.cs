// 宿主的一部分：如 Unity 播放器那样加载场景、逐帧运行，并像玩家一样按按钮
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program {
    /// <summary>
    /// Fixed step of one thirtieth of a second, passed to every simulated frame.
    /// </summary>
    const float DeltaTime = 1 / 30f;

    static void Main() {
        Archive.dirPath = Path.Combine(Environment.CurrentDirectory, "save");
        Archive.filePath = Archive.dirPath + "/archive.arc";
        // Registering Build at index 0 makes LoadScene(0) run it.
        SceneManager.scenesInBuild.Add(GameScene.Build);
        SceneManager.LoadScene(0);
        // One frame runs before any state is read, so every script's Start has already run.
        PlayerLoop.Frame(DeltaTime);
        Console.WriteLine($"scene loaded: start mask shown {GameScene.startMask.activeInHierarchy}, explanation shown {GameScene.explainText.activeInHierarchy}");
        // A null archive after that first frame is treated as a fresh start and a puzzle is
        // generated; otherwise the loaded puzzle is only printed.
        if (GameScene.gameController.archive == null) {
            PlayNewPuzzle();
        } else {
            Console.WriteLine($"resumed from {Archive.filePath}:");
            PrintPuzzle();
        }
    }

    static void PlayNewPuzzle() {
        BlockGenerator blockGenerator = GameScene.blockGenerator;
        Stopwatch watch = Stopwatch.StartNew();
        blockGenerator.Generate();
        Console.WriteLine($"Generate pressed: generating text shown {GameScene.randomText.activeInHierarchy}");
        // Generating shows the generating text, and frames keep running with short sleeps until it
        // is hidden again.
        while (GameScene.randomText.activeInHierarchy) {
            Thread.Sleep(20);
            PlayerLoop.Frame(DeltaTime);
        }
        Console.WriteLine($"generated in {watch.Elapsed.TotalSeconds:F1} s:");
        PrintPuzzle();

        GameScene.gameController.SwitchAuto();
        Console.WriteLine("Auto pressed:");
        // Auto-play runs until the end text appears, capped at 100000 frames.
        for (int frame = 0; frame < 100000 && !GameScene.endText.activeInHierarchy; frame++) {
            // The step is sampled before the frame, so a change means a move was made in that
            // frame, and the old value indexes that move in the answer arrays.
            int step = blockGenerator.answerStep;
            PlayerLoop.Frame(DeltaTime);
            if (step != blockGenerator.answerStep)
                Console.WriteLine($"  move {blockGenerator.answerStep}: piece {blockGenerator.answerIndexs[step]} {(Common.MoveDir)blockGenerator.answerMoveDirs[step]}");
        }
        Console.WriteLine($"end text shown {GameScene.endText.activeInHierarchy}");

        // The key counts as pressed for exactly one frame, because Frame clears the keys at its
        // end.
        Input.keys.Add(KeyCode.Escape);
        PlayerLoop.Frame(DeltaTime);
        Console.WriteLine($"Escape pressed: quit {!Application.isPlaying}, saved {File.Exists(Archive.filePath)}");
    }

    static void PrintPuzzle() {
        BlockGenerator blockGenerator = GameScene.blockGenerator;
        Console.WriteLine($"  layout type {blockGenerator.type}, answer {blockGenerator.answerStep}/{blockGenerator.answerIndexs.Length} moves done, faded {GameScene.swiMaterial.isFade}");
        foreach (Block block in GameScene.blocks) {
            Console.WriteLine($"  piece {Array.IndexOf(GameScene.blocks, block)}: {block.spaces.Count} cells at {block.position}{(block.isHidden ? ", out" : "")}, " +
                $"{block.GetComponent<MeshFilter>().mesh.combined.Length} mesh parts");
        }
        Console.WriteLine($"  pieces out {GameScene.blocks.Count(b => b.isHidden)}, end text shown {GameScene.endText.activeInHierarchy}");
    }
}
