// 宿主的一部分：游戏场景，如 Unity 编辑器所保存的那样用代码搭出，带上脚本读取的检视面板数值
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class GameScene {
    /// <summary>
    /// References to the scene's objects and scripts, kept so the host can read and drive the scene
    /// after loading; each call to Build replaces them all.
    /// </summary>
    public static Camera camera;
    public static CameraController cameraController;
    public static Block[] blocks;
    public static SwitchMaterial swiMaterial;
    public static BlockGenerator blockGenerator;
    public static GameController gameController;
    public static Ad ad;
    public static ResetButton resetButton;
    public static GameObject endText, explainText, randomText, startMask;

    // 构建序号 0 的场景
    public static void Build() {
        // 主相机：斜上方看向框架中心
        GameObject cameraObject = new GameObject();
        camera = cameraObject.AddComponent<Camera>();
        cameraController = cameraObject.AddComponent<CameraController>();
        cameraController.focus = new Vector3(10, 10, 10);
        cameraController.rotateSpeedHor = 0.2f;
        cameraController.rotateSpeedVer = 0.2f;
        cameraController.minRotateAngleVer = -60;
        cameraController.maxRotateAngleVer = 80;
        cameraController.scaleSpeed = 0.02f;
        cameraController.minCameraDistance = 15;
        cameraController.maxCameraDistance = 50;
        cameraObject.transform.rotation = Quaternion.Euler(30, -135, 0);
        // Places the camera 30 units behind the focus along its own forward direction, so it looks
        // straight at the focus; 30 lies inside the 15 to 50 distance range set above.
        cameraObject.transform.position = cameraController.focus - 30 * cameraObject.transform.forward;

        // The end, explanation and generating texts start hidden, and only the start mask starts
        // visible.
        endText = UiObject(false);
        explainText = UiObject(false);
        randomText = UiObject(false);
        startMask = UiObject(true);

        // 十个方块：0 是框架，1-4 沿 Z 轴，5-8 沿 X 轴，9 沿 Y 轴，都立在 (7, 7, 7)
        blocks = new Block[Common.BLOCK_NUM];
        for (int i = 0; i < Common.BLOCK_NUM; i++) {
            GameObject blockObject = new GameObject();
            // Every piece, the frame included, starts at the same point, (7, 7, 7).
            blockObject.transform.position = new Vector3(7, 7, 7);
            blockObject.AddComponent<MeshFilter>();
            Block block = blocks[i] = blockObject.AddComponent<Block>();
            block.isFixed = i == 0;
            block.axleDir = i == 0 ? Common.Axle.None : i <= 4 ? Common.Axle.Z : i <= 8 ? Common.Axle.X : Common.Axle.Y;
            // Only pieces 1 to 8, the Z and X axis pieces, get the four empty helper objects t1 to
            // t4; the frame and piece 9 leave them unset.
            if (1 <= i && i <= 8) {
                block.t1 = new GameObject();
                block.t2 = new GameObject();
                block.t3 = new GameObject();
                block.t4 = new GameObject();
            }
        }
        // Only the frame gets a Renderer and a SwitchMaterial.
        Renderer frameRenderer = blocks[0].gameObject.AddComponent<Renderer>();
        swiMaterial = blocks[0].gameObject.AddComponent<SwitchMaterial>();
        // The chained assignment makes the renderer's material and the default material one and
        // the same Material object.
        swiMaterial.DefaultMaterial = frameRenderer.material = new Material();
        swiMaterial.FadeMaterial = new Material();

        // 生成器排在 GameController 前面：它的 Start 先设好 Block.blocks
        GameObject controllerObject = new GameObject();
        // Both scripts share one object, and the order of adding them matters because the stub
        // player loop visits components in the order they were added.
        blockGenerator = controllerObject.AddComponent<BlockGenerator>();
        blockGenerator.grades = new int[] { 3, 2, 2, 2, 2, 1 };
        blockGenerator.meshs = BlankMeshes(254);
        blockGenerator.dMeshs = BlankMeshes(12);
        // The generator holds the same array that is stored in GameScene.blocks.
        blockGenerator.blocks = blocks;
        blockGenerator.randomText = randomText;
        gameController = controllerObject.AddComponent<GameController>();
        gameController.moveThreshold = 30;
        gameController.endText = endText;
        gameController.blockGenerator = blockGenerator;
        gameController.swiMaterial = swiMaterial;
        gameController.explainText = explainText;
        // Set only after the controller exists, which completes the two-way link between generator
        // and controller.
        blockGenerator.gameController = gameController;

        GameObject canvas = new GameObject();
        ad = canvas.AddComponent<Ad>();
        ad.startMask = startMask;
        // Ad keeps its Text in a private field, so reflection fills it with the start mask's Text;
        // if that field name changed, GetField would return null and SetValue would throw.
        typeof(Ad).GetField("information", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ad, startMask.GetComponent<Text>());
        resetButton = canvas.AddComponent<ResetButton>();
    }

    /// <summary>
    /// Makes an object that carries a Text component, shown or hidden as the caller asks.
    /// </summary>
    static GameObject UiObject(bool active) {
        GameObject uiObject = new GameObject();
        uiObject.AddComponent<Text>();
        uiObject.SetActive(active);
        return uiObject;
    }

    // 空白的占位网格（原作的美术资源不在这里）
    static MeshFilter[] BlankMeshes(int count) {
        MeshFilter[] meshFilters = new MeshFilter[count];
        for (int i = 0; i < count; i++) {
            GameObject asset = new GameObject();
            // These asset holders still join the scene's object list, but being inactive they are
            // skipped by raycasts and by the active-only passes of the player loop.
            asset.SetActive(false);
            meshFilters[i] = asset.AddComponent<MeshFilter>();
            // Each filter gets its own new empty Mesh.
            meshFilters[i].sharedMesh = new Mesh();
        }
        return meshFilters;
    }
}
