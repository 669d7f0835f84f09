/*
 * Runs the puzzle scene. It restores a saved game into the shared Block.blocks array and the
 * BlockGenerator, then each frame either plays back the stored answer one move at a time or moves
 * a touched block along the world axis closest to the drag. Every move goes through a block's
 * TryMove, which fills a passenger list; those blocks are moved only when the attempt succeeds.
 * LateUpdate shows the end message once blocks 1 to 9 are all hidden, and the state is written
 * back to an Archive on quit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class GameController : MonoBehaviour {
    /// <summary>
    /// Set only at touch Began and reused with hitInfo for the rest of that touch.
    /// </summary>
    bool isHit = false; // 是否碰到物体
    RaycastHit hitInfo; // 射线碰撞物体信息
    /// <summary>
    /// Compared with the drag length in screen pixels returned by ScreenDrag2AxisDirection.
    /// </summary>
    public float moveThreshold; // 鼠标拖动移动方块阈值
    public GameObject endText; // 结束时提示框
    public BlockGenerator blockGenerator;
    [HideInInspector]
    public bool isAuto; // 自动移动模式
    /// <summary>
    /// autoNeedReset is true after loading a save or after any manual move, so the next SwitchAuto
    /// restarts the answer from the initial layout.
    /// </summary>
    [HideInInspector]
    public bool autoNeedReset; // 自动移动模式需要重置
    public Archive archive;

    public SwitchMaterial swiMaterial;
    public GameObject explainText;

    // Use this for initialization
    void Start() {
        archive = Archive.Load();
        // Without a save, the explanation text is shown and nothing is restored, so blockGenerator
        // is left as it was.
        if (null == archive) {
            explainText.SetActive(true);
            return;
        }

        autoNeedReset = true;

        // 从记录中加载方块
        for (int i = 0; i < Common.BLOCK_NUM; i++) {
            Block block = Block.blocks[i];
            block.position = archive.positions[i];
            block.initPosition = archive.initPositions[i];
            // Fresh sets are built from the serializer entries, which convert to Vector3Int on
            // Add.
            block.initSpaces = new HashSet<Vector3Int>();
            foreach (Archive.Vector3IntSerializer v in archive.initSpacesArr[i])
                block.initSpaces.Add(v);
            block.spaces = new HashSet<Vector3Int>();
            foreach (Archive.Vector3IntSerializer v in archive.spacesArr[i])
                block.spaces.Add(v);
            block.transform.position = archive.positions[i];
            block.isHidden = archive.hideStates[i];
            block.gameObject.SetActive(!block.isHidden);
        }
        blockGenerator.type = archive.type;
        blockGenerator.answerStep = archive.answerStep;
        blockGenerator.answerIndexs = archive.answerIndexs;
        blockGenerator.answerMoveDirs = archive.answerMoveDirs;

        blockGenerator.meshRangeMin = new Vector3Int[Common.BLOCK_NUM];
        blockGenerator.meshRangeMax = new Vector3Int[Common.BLOCK_NUM];

        blockGenerator.meshRangeMin[0] = new Vector3Int(6, 6, 6);
        blockGenerator.meshRangeMax[0] = new Vector3Int(13, 13, 13);

        // Each range is a base box shifted by the block's displacement from its initial position.
        // For example, block 1 with position minus initPosition of (1,0,0) gets a min of (8,10,7)
        // and a max of (11,12,12).
        blockGenerator.meshRangeMin[1] = new Vector3Int(7, 10, 7) + archive.positions[1] - archive.initPositions[1];
        blockGenerator.meshRangeMin[2] = new Vector3Int(10, 9, 7) + archive.positions[2] - archive.initPositions[2];
        blockGenerator.meshRangeMin[3] = new Vector3Int(9, 7, 7) + archive.positions[3] - archive.initPositions[3];
        blockGenerator.meshRangeMin[4] = new Vector3Int(7, 7, 7) + archive.positions[4] - archive.initPositions[4];
        blockGenerator.meshRangeMax[1] = new Vector3Int(10, 12, 12) + archive.positions[1] - archive.initPositions[1];
        blockGenerator.meshRangeMax[2] = new Vector3Int(12, 12, 12) + archive.positions[2] - archive.initPositions[2];
        blockGenerator.meshRangeMax[3] = new Vector3Int(12, 9, 12) + archive.positions[3] - archive.initPositions[3];
        blockGenerator.meshRangeMax[4] = new Vector3Int(9, 10, 12) + archive.positions[4] - archive.initPositions[4];
        // 上左后到下右前
        if (blockGenerator.type) {
            blockGenerator.meshRangeMin[5] = new Vector3Int(7, 10, 7) + archive.positions[5] - archive.initPositions[5];
            blockGenerator.meshRangeMin[6] = new Vector3Int(7, 9, 10) + archive.positions[6] - archive.initPositions[6];
            blockGenerator.meshRangeMin[7] = new Vector3Int(7, 7, 9) + archive.positions[7] - archive.initPositions[7];
            blockGenerator.meshRangeMin[8] = new Vector3Int(7, 7, 7) + archive.positions[8] - archive.initPositions[8];
            blockGenerator.meshRangeMax[5] = new Vector3Int(12, 12, 10) + archive.positions[5] - archive.initPositions[5];
            blockGenerator.meshRangeMax[6] = new Vector3Int(12, 12, 12) + archive.positions[6] - archive.initPositions[6];
            blockGenerator.meshRangeMax[7] = new Vector3Int(12, 9, 12) + archive.positions[7] - archive.initPositions[7];
            blockGenerator.meshRangeMax[8] = new Vector3Int(12, 10, 9) + archive.positions[8] - archive.initPositions[8];
        } else {
            blockGenerator.meshRangeMin[5] = new Vector3Int(7, 9, 7) + archive.positions[5] - archive.initPositions[5];
            blockGenerator.meshRangeMin[6] = new Vector3Int(7, 10, 9) + archive.positions[6] - archive.initPositions[6];
            blockGenerator.meshRangeMin[7] = new Vector3Int(7, 7, 10) + archive.positions[7] - archive.initPositions[7];
            blockGenerator.meshRangeMin[8] = new Vector3Int(7, 7, 7) + archive.positions[8] - archive.initPositions[8];
            blockGenerator.meshRangeMax[5] = new Vector3Int(12, 12, 9) + archive.positions[5] - archive.initPositions[5];
            blockGenerator.meshRangeMax[6] = new Vector3Int(12, 12, 12) + archive.positions[6] - archive.initPositions[6];
            blockGenerator.meshRangeMax[7] = new Vector3Int(12, 10, 12) + archive.positions[7] - archive.initPositions[7];
            blockGenerator.meshRangeMax[8] = new Vector3Int(12, 9, 10) + archive.positions[8] - archive.initPositions[8];
        }
        blockGenerator.meshRangeMin[9] = new Vector3Int(8, 6, 8) + archive.positions[9] - archive.initPositions[9];
        blockGenerator.meshRangeMax[9] = new Vector3Int(11, 13, 11) + archive.positions[9] - archive.initPositions[9];

        // Called only after every range has been filled.
        blockGenerator.Show();

    }

    /// <summary>
    /// Puts every block, including hidden ones, back at its initial position and reactivates it.
    /// spaces gets a copy of initSpaces, so later moves cannot alter the initial set.
    /// </summary>
    public void Reset() {
        if (blockGenerator.isGenerating || !blockGenerator.isGenerated) return; // 正在生成中或没生成时不执行操作
        isAuto = false;
        blockGenerator.answerStep = 0;
        // The layout now matches the answer's starting point, so automatic play can run from step
        // 0.
        autoNeedReset = false;
        foreach (Block block in Block.blocks) {
            block.isMoving = false;
            block.isHidden = false;
            block.position = block.initPosition;
            block.transform.position = block.initPosition;
            if (null != block.initSpaces)
                block.spaces = new HashSet<Vector3Int>(block.initSpaces);
            block.gameObject.SetActive(true);
        }
    }

    public void SwitchAuto() {
        if (blockGenerator.isGenerating || !blockGenerator.isGenerated) return; // 正在生成中或没生成时不执行操作
        // Restarts first when the layout has left the answer's path or the answer has been played
        // through. For example, pausing mid-answer leaves both conditions false, so switching on
        // again resumes at the same step.
        if (autoNeedReset || blockGenerator.answerStep == blockGenerator.answerIndexs.Length)
            Reset(); // 跑完一遍后重置解
        isAuto = !isAuto;
    }

    /// <summary>
    /// Moves wait until no block is animating, and stop once the puzzle is finished.
    /// </summary>
    bool IsAllowMove() {
        if (null == Block.blocks) return false;
        foreach (Block block in Block.blocks) {
            if (block.isMoving) return false;
        }

        return !IsAllHidden();
    }

    bool IsAllHidden() {
        if (null == Block.blocks) return false;
        // Starts at 1, so block 0 never has to be hidden.
        for (int i = 1; i < Common.BLOCK_NUM; i++) {
            if (!Block.blocks[i].isHidden)
                return false;
        }

        return true;
    }

    void Update() {
        // 有存档且使用了淡化的话
        if (null != archive && archive.isFade) {
            // 调用转换函数切换到淡化材质
            swiMaterial.Switch();
            // Cleared so the material is switched once per load rather than toggled every frame.
            archive.isFade = false;
        }

        // 自动模式
        if (isAuto && IsAllowMove() && blockGenerator.isGenerated && blockGenerator.answerStep != blockGenerator.answerIndexs.Length) {
            // This branch runs at most once per frame and only while no block is moving, so each
            // answer move finishes before the next one starts.
            Vector3Int moveAxle;
            switch (blockGenerator.answerMoveDirs[blockGenerator.answerStep]) {
                case (int)Common.MoveDir.PosX:
                    moveAxle = Vector3Int.right;
                    break;
                case (int)Common.MoveDir.NegX:
                    moveAxle = Vector3Int.left;
                    break;
                case (int)Common.MoveDir.PosY:
                    moveAxle = Vector3Int.up;
                    break;
                case (int)Common.MoveDir.NegY:
                    moveAxle = Vector3Int.down;
                    break;
                case (int)Common.MoveDir.PosZ:
                    moveAxle = Vector3Int.forward;
                    break;
                // Any other stored value falls through to back.
                case (int)Common.MoveDir.NegZ:
                default:
                    moveAxle = Vector3Int.back;
                    break;
            }
            List<Block> passengers = new List<Block>();
            if (Block.blocks[blockGenerator.answerIndexs[blockGenerator.answerStep]].TryMove(moveAxle, ref passengers))
                foreach (var v in passengers)
                    v.Move(moveAxle);
            // Advances even when TryMove fails, so a failed step is skipped rather than retried.
            blockGenerator.answerStep++;
        }

        // 手动模式
        if (Input.touchCount == 1 && !blockGenerator.isGenerating && !isAuto) {
            // Manual input is ignored while blocks are being generated and during automatic play.
            Touch touch = Input.GetTouch(0);
            Ray ray = Camera.main.ScreenPointToRay(touch.position);
            if (TouchPhase.Began == touch.phase)
                isHit = Physics.Raycast(ray, out hitInfo);
            if (isHit && hitInfo.transform.gameObject.activeInHierarchy) {
                // Measures from the hit point's screen position to the finger, so the vector grows
                // as the drag continues within one touch.
                Vector3 dragAxle = MathUtil.ScreenDrag2AxisDirection(hitInfo.point, touch);
                if (dragAxle.magnitude > moveThreshold) {
                    // The axis vector has only one nonzero component, so rounding its normalized
                    // form gives a unit step such as (0,0,-1).
                    Vector3Int moveAxle = Vector3Int.RoundToInt(dragAxle.normalized);
                    Block block = hitInfo.transform.GetComponent<Block>();
                    List<Block> passengers = new List<Block>();
                    if (block.TryMove(moveAxle, ref passengers)) {
                        foreach (var v in passengers)
                            v.Move(moveAxle);
                        // Any successful manual move breaks the stored answer sequence.
                        autoNeedReset = true;
                    }
                }
            }
        }
    }

    private void LateUpdate() {
        // 显示结束提示框
        if (IsAllHidden()) {
            endText.SetActive(true);
        } else {
            endText.SetActive(false);
        }

        // esc键退出游戏
        if (Input.GetKey(KeyCode.Escape)) {
            Application.Quit();
        }
    }

    public void SaveGame() {
        // Skipped while generation is running; otherwise a new Archive is filled from Block.blocks
        // and blockGenerator.
        if (blockGenerator.isGenerating) return;
        Archive archive = new Archive();
        archive.type = blockGenerator.type;
        archive.answerStep = blockGenerator.answerStep;
        archive.answerIndexs = blockGenerator.answerIndexs;
        archive.answerMoveDirs = blockGenerator.answerMoveDirs;
        // Stored so that Start calls Switch once when the save is loaded.
        archive.isFade = swiMaterial.isFade;
        for (int i = 0; i < Common.BLOCK_NUM; i++) {
            Block block = Block.blocks[i];
            archive.positions[i] = block.position;
            archive.initPositions[i] = block.initPosition;
            archive.initSpacesArr[i] = new HashSet<Archive.Vector3IntSerializer>();
            // Vector3Int values convert to Archive.Vector3IntSerializer implicitly on Add.
            foreach (Vector3Int v in block.initSpaces) {
                archive.initSpacesArr[i].Add(v);
            }
            archive.spacesArr[i] = new HashSet<Archive.Vector3IntSerializer>();
            foreach (Vector3Int v in block.spaces) {
                archive.spacesArr[i].Add(v);
            }
            archive.hideStates[i] = block.isHidden;
        }
        archive.Save();
    }

    private void OnApplicationQuit() {
        // Saves on every quit, including the Escape quit from LateUpdate.
        SaveGame();
    }
}
