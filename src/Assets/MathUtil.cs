/*
 * Static vector helpers for the drag and grid logic. The main path is ScreenDrag2AxisDirection,
 * which projects a touch drag onto the screen images of the three world axes and uses MaxIndex to
 * pick the strongest one. The rest are standalone geometry routines, grid range checks, and a
 * 5-bit-per-axis packing in the same layout as Common's axis masks.
 */
using UnityEngine;

public class MathUtil {
    /// <summary>
    /// 点到直线的距离
    /// </summary>
    /// <param name="p">点像素坐标</param>
    /// <param name="p1">直线点1</param>
    /// <param name="p2">直线点2</param>
    /// <returns></returns>
    public static float DistanceFromPoint2Line(Vector3 p, Vector3 p1, Vector3 p2) {
        // A cross product with a unit direction has a length equal to the perpendicular distance;
        // for example, p at (0,3,0) measured to the x axis gives 3.
        return Vector3.Cross(p - p1, (p2 - p1).normalized).magnitude;
    }

    /// <summary>
    /// 点投影到平面上，相当于将三维坐标转到二维坐标
    /// </summary>
    /// <param name="point">世界坐标点</param>
    /// <param name="plane">平面的变换组件，用来检测点是否变形了并修正</param>
    /// <param name="normal">平面法向量</param>
    /// <returns></returns>
    public static Vector3 PointProjectPlane(Vector3 point, Transform plane, Vector3 normal) {
        // In the plane's local space the plane passes through the origin, so removing the normal
        // component projects the point onto it.
        Vector3 newP = plane.InverseTransformPoint(point);
        normal = plane.InverseTransformDirection(normal).normalized;
        newP -= Vector3.Dot(newP, normal) * normal;
        return plane.TransformPoint(newP);
    }

    /// <summary>
    /// 求直线与平面的交点世界坐标
    /// </summary>
    /// <param name="point">直线上一点</param>
    /// <param name="direct">直线方向</param>
    /// <param name="planeNormal">平面法线</param>
    /// <param name="planePoint">平面上一点</param>
    /// <param name="ret">交点坐标</param>
    /// <returns>相交返回true，平行返回false</returns>
    public static bool GetIntersectWithLineAndPlane(Vector3 point, Vector3 direct, Vector3 planeNormal, Vector3 planePoint, out Vector3 ret) {
        planeNormal = planeNormal.normalized;
        // Only an exactly zero dot product counts as parallel.
        if (Vector3.Dot(direct.normalized, planeNormal) == 0) {
            ret = Vector3.zero;
            return false;
        } else {
            // d is the signed distance along the unit direction. For example, with point (0,5,0),
            // a downward direction and the plane y=0 with an upward normal, d = -5 / -1 = 5, which
            // gives (0,0,0).
            float d = Vector3.Dot(planePoint - point, planeNormal) / Vector3.Dot(direct.normalized, planeNormal);
            ret = point + d * direct.normalized;
            return true;
        }
    }

    /// <summary>
    /// 三维向量投影到二维平面，得到二维向量。
    /// </summary>
    /// <param name="direction">三维向量</param>
    /// <param name="planeNormal">平面法线</param>
    /// <returns></returns>
    public static Vector3 DirectionProjectPlane(Vector3 direction, Vector3 planeNormal) {
        planeNormal = planeNormal.normalized;
        return direction - Vector3.Dot(direction, planeNormal.normalized) * planeNormal;
    }

    /// <summary>
    /// 将向量的模长限制在指定范围内，不改变方向。
    /// </summary>
    /// <param name="direction">原向量</param>
    /// <param name="min">最小模长</param>
    /// <param name="max">最大模长</param>
    /// <returns></returns>
    public static Vector3 ClampDirectionMagnitude(Vector3 direction, float min, float max) {
        if (min < 0) min = 0;
        if (max < 0) max = 0;
        // 把大小放到正常
        if (min > max) {
            max += min;
            min = max - min;
            max -= min;
        }

        // 如果小于制定长度则按比例返回长度，如果大于原向量则返回原向量
        float mod = direction.magnitude;
        // Rescales the vector while keeping its direction.
        if (mod < min) return min / mod * direction;
        if (max < mod) return max / mod * direction;
        return direction;
    }

    /// <summary>
    /// 向量关于某轴对称的向量。
    /// </summary>
    /// <param name="direction">对称的原向量</param>
    /// <param name="axis">对称轴</param>
    /// <returns></returns>
    public static Vector3 DirectionSymmetry(Vector3 direction, Vector3 axis) {
        // Reflection about the axis equals 2 * projection - direction; for example, (1,1,0) about
        // the x axis gives (1,-1,0).
        return PointSymmetry(direction, Vector3.Project(direction, axis));
    }

    /// <summary>
    /// 点关于另一个点对称的点。
    /// </summary>
    /// <param name="point">对称的原点</param>
    /// <param name="CenterPoint">对称中心点</param>
    /// <returns></returns>
    public static Vector3 PointSymmetry(Vector3 point, Vector3 CenterPoint) {
        return CenterPoint - point + CenterPoint;
    }

    /// <summary>
    /// 求向量列表长度最大者。
    /// </summary>
    /// <param name="max">初始化参考向量</param>
    /// <param name="list">剩余的向量，可以任意个</param>
    /// <returns></returns>
    public static Vector3 Max(Vector3 max, params Vector3[] list) {
        foreach (var v in list) {
            // The comparison is strict, so ties keep the earlier vector.
            if (v.magnitude > max.magnitude) max = v;
        }
        return max;
    }

    /// <summary>
    /// 求向量列表长度最大者的序号。
    /// </summary>
    /// <param name="max">初始化参考向量</param>
    /// <param name="list">剩余的向量，可以任意个</param>
    /// <returns></returns>
    public static int MaxIndex(Vector3 max, params Vector3[] list) {
        // Index 0 means the first argument and list[i] reports i + 1; ties keep the earlier one.
        int index = 0;
        for (int i = 0; i < list.Length; i++) {
            if (list[i].magnitude > max.magnitude) {
                index = i+1;
                max = list[i];
            }
        }
        return index;
    }

    /// <summary>
    /// 将v1向量投影到v2向量上
    /// </summary>
    /// <param name="v1"></param>
    /// <param name="v2"></param>
    /// <returns></returns>
    public static Vector2 Vector2Project(Vector2 v1, Vector2 v2) {
        v2 = v2.normalized;
        return Vector2.Dot(v1, v2) * v2;
    }


    /// <summary>
    /// 检查坐标是否位于区间范围内
    /// </summary>
    /// <param name="v"></param>
    /// <param name="min"></param>
    /// <param name="max"></param>
    /// <returns></returns>
    public static bool CheckRange(Vector3Int v, Vector3Int min, Vector3Int max) {
        // Strict on every side, so coordinates equal to min or max fall outside.
        return v.x > min.x && v.y > min.y && v.z > min.z && v.x < max.x && v.y < max.y && v.z < max.z;
    }

    /// <summary>
    /// 检查坐标是否位于区间范围内，包括边界
    /// </summary>
    /// <param name="v"></param>
    /// <param name="min"></param>
    /// <param name="max"></param>
    /// <returns></returns>
    public static bool CheckRangeIncludeBoundary(Vector3Int v, Vector3Int min, Vector3Int max) {
        return v.x >= min.x && v.y >= min.y && v.z >= min.z && v.x <= max.x && v.y <= max.y && v.z <= max.z;
    }

    /// <summary>
    /// 将屏幕上的拖动转换为世界坐标轴方向的移动向量
    /// </summary>
    /// <param name="worldOrigin"></param>
    /// <param name="touch"></param>
    /// <returns></returns>
    public static Vector3 ScreenDrag2AxisDirection(Vector3 worldOrigin, Touch touch) {
        Camera camera = Camera.main;
        // Screen positions are used as Vector2, which drops the depth component.
        Vector2 originScreen = camera.WorldToScreenPoint(worldOrigin);
        Vector2 drag = touch.position - originScreen;
        // Screen-space images of one world unit along each axis, taken at worldOrigin.
        Vector2 vx = (Vector2)camera.WorldToScreenPoint(worldOrigin + Vector3.right) - originScreen;
        Vector2 vy = (Vector2)camera.WorldToScreenPoint(worldOrigin + Vector3.up) - originScreen;
        Vector2 vz = (Vector2)camera.WorldToScreenPoint(worldOrigin + Vector3.forward) - originScreen;
        // The Vector2 values widen to Vector3 with z set to 0 for the projection and narrow back
        // afterwards.
        Vector2 moveX = Vector3.Project(drag, vx);
        Vector2 moveY = Vector3.Project(drag, vy);
        Vector2 moveZ = Vector3.Project(drag, vz);
        // MaxIndex can only return 0, 1 or 2 here, so the default case is never reached.
        switch (MaxIndex(moveX, moveY, moveZ)) {
            case 0:
                // The sign of the dot product shows whether the drag runs along or against the
                // axis's screen image. The length of the result is the projected drag in pixels.
                if (Vector2.Dot(drag, vx) > 0)
                    return Vector3.right * moveX.magnitude;
                else
                    return -Vector3.right * moveX.magnitude;
            case 1:
                if (Vector2.Dot(drag, vy) > 0)
                    return Vector3.up * moveY.magnitude;
                else
                    return -Vector3.up * moveY.magnitude;
            case 2:
                if (Vector2.Dot(drag, vz) > 0)
                    return Vector3.forward * moveZ.magnitude;
                else
                    return -Vector3.forward * moveZ.magnitude;
            default:
                return Vector3.zero;
        }
    }

    // 将坐标信息存到二进制位中
    public static int Vector3IntToHashCode(Vector3Int v) {
        // Packs 5 bits per axis for coordinates 0 to 31; for example, (1,2,3) gives 1024 + 64 + 3
        // = 1091.
        return (v.x << 10) + (v.y << 5) + v.z;
    }
}
