public class Common {
    public enum Axle{ // 坐标轴枚举
        X, Y, Z, None
    }

    /// <summary>
    /// Each axis has a 5-bit field: X at bit 10, Y at bit 5, Z at bit 0. This matches
    /// Vector3IntToHashCode, so adding a value moves a packed position by one cell.
    /// </summary>
    public enum MoveDir { // 移动方向枚举
        PosX = 1 << 10, // 东
        PosY = 1 << 5, // 上
        PosZ = 1 << 0, // 北
        NegX = -1 << 10, // 西
        NegY = -1 << 5, // 下
        NegZ = -1 << 0 // 南
    }

    public static int BLOCK_NUM = 10; // 方块个数
    /// <summary>
    /// Masks of each 5-bit field, covering 0..31.
    /// </summary>
    public static int AXLE_BIT_X = 31 << 10; // X轴长
    public static int AXLE_BIT_Y = 31 << 5; // Y轴长
    public static int AXLE_BIT_Z = 31 << 0; // Z轴长
    public static int MIN_BOUNDARY_X = 0; // X轴最小边界
    public static int MIN_BOUNDARY_Y = 0; // Y轴最小边界
    public static int MIN_BOUNDARY_Z = 0; // Z轴最小边界
    public static int MAX_BOUNDARY_X = 14 << 10; // X轴最大边界
    public static int MAX_BOUNDARY_Y = 14 << 5; // Y轴最大边界
    public static int MAX_BOUNDARY_Z = 14 << 0; // Z轴最大边界


    /// <summary>
    /// Order in which Solver tries directions for each block.
    /// </summary>
    public static int[] MOVE_DIRS = { (int)MoveDir.PosX, (int)MoveDir.NegX, (int)MoveDir.PosZ, (int)MoveDir.NegZ, (int)MoveDir.PosY, (int)MoveDir.NegY }; // 移动方向数组
}
