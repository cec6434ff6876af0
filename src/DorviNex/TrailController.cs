/*
 * TrailController tracks the player's path as a short list of corner points, updating it each
 * physics step from position and movement direction and drawing it with the LineRenderer each
 * frame. When the first and last edges close a rectangle, the bounding box of the trail is passed
 * to every Zombie's sealed-area check, and the trail restarts at the player. A reversal of
 * direction also restarts the trail.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DorviNex
{
    [RequireComponent(typeof(LineRenderer))]
    [RequireComponent(typeof(PlayerController))]
    public class TrailController : MonoBehaviour
    {
        Transform _transform;
        PlayerController _player;
        LineRenderer _render;
        /// <summary>
        /// Direction from the previous step; it is used to detect turns and reversals.
        /// </summary>
        Vector3 _lastDirection;
        List<Vector3> _keyPoints; // 关键点的列表

        /// <summary>
        /// At most maxEdgeCount + 1 = 5 key points are kept.
        /// </summary>
        readonly int maxEdgeCount = 4;

        void Start()
        {
            _transform = GetComponent<Transform>();
            _player = GetComponent<PlayerController>();
            _render = GetComponent<LineRenderer>();
            _render.useWorldSpace = true;

            // Begin reads `_transform` and `_player`, so it must run after they are assigned.
            Begin();
        }

        // 每物理帧更新一次
        void FixedUpdate()
        {
            UpdateKeyPoints(_transform.position, _player.curVectorDirection);
        }

        void Update()
        {
            if (_keyPoints == null)
                return;

            _render.SetVertexCount(_keyPoints.Count);

            for (int i = 0; i < _keyPoints.Count; i++)
            {
                _render.SetPosition(i, _keyPoints[i]);
            }
        }

        /// <summary>
        /// Unlike Begin, End leaves the list empty without adding the current position.
        /// </summary>
        public void End()
        {
            if (_keyPoints != null)
            {
                _keyPoints.Clear();
            }
            else
            {
                _keyPoints = new List<Vector3>();
            }
        }

        public void Begin()
        {
            if (_keyPoints != null)
            {
                _keyPoints.Clear();
            }
            else
            {
                _keyPoints = new List<Vector3>();
            }

            UpdateKeyPoints(_transform.position, _player.curVectorDirection);
        }

        /// <summary>
        /// The first two calls add points. After that the last point follows the player, and a
        /// direction change appends a duplicate point that becomes the new moving head, leaving the
        /// turn corner behind. When the new direction exactly cancels the last one, the trail
        /// restarts at the current position.
        /// </summary>
        void UpdateKeyPoints(Vector3 newPosition, Vector3 newDirection)
        {
            // 保存选定的角落的头两个点
            if (_keyPoints.Count < 2)
            {
                _keyPoints.Add(newPosition);
            }
            else if (_lastDirection + newDirection == Vector3.zero) // 对方向做一个加运算，两个参数是相反的，结果就是0了。说明要发生方向性的变化，直接重头计算
            {
                // 结束重新计算
                End();
                Begin();
            }
            else
            {
                // 保留一个点不变，更新该点的值
                _keyPoints.RemoveAt(_keyPoints.Count - 1);
                _keyPoints.Add(newPosition);

                if (_lastDirection != newDirection)
                {
                    _keyPoints.Add(newPosition);
                }
            }

            _lastDirection = newDirection;

            // 确定我们有一个较少的关键点
            while (_keyPoints.Count > maxEdgeCount + 1)
            {
                _keyPoints.RemoveAt(0);
            }

            // 每次有新的角落创建，检查捕获的领域
            if (_keyPoints.Count > maxEdgeCount)
            {
                // If the first edge points exactly along the current direction, no enclosure is
                // tested.
                if (Vector3.Dot((_keyPoints[1] - _keyPoints[0]).normalized, _lastDirection) == 1.0f)
                {
                    return;
                }

                Vector3[] corner = { _keyPoints[0], _keyPoints[1], _keyPoints[_keyPoints.Count - 2], _keyPoints[_keyPoints.Count - 1] };
                // 找到方块的最小坐标和最大坐标
                Vector3 min = corner[0];
                Vector3 max = corner[0];

                for (int i = 1; i < corner.Length; i++)
                {
                    min = Vector3.Min(min, corner[i]);
                    max = Vector3.Max(max, corner[i]);
                }

                // 计算领域的对角线以及轨迹的第一个边的长度和最后一个边的长度之和
                float areaDiagonal = Vector3.SqrMagnitude(max - min);
                float tailEdgeLength = Vector3.SqrMagnitude(corner[1] - corner[0]);
                float headEdgeLength = Vector3.SqrMagnitude(corner[3] - corner[2]);

                // 判断如果对角线小于等于起始方向的边长和结束结束方向的边长之和，也就是是一个矩形的时候
                if (areaDiagonal <= tailEdgeLength + headEdgeLength)
                {
                    Vector3 start = _keyPoints[0];
                    Vector3 end = _keyPoints[_keyPoints.Count - 1];

                    // 修正起始和结束的顶点的坐标
                    if (_keyPoints[0].x == _keyPoints[1].x)
                    {
                        end.x = start.x;
                        start.z = end.z;
                    }
                    else
                    {
                        start.x = end.x;
                        end.z = start.z;
                    }

                    // 调整矩形的对角线上的两个定点的位置值
                    _keyPoints[_keyPoints.Count - 1] = end;
                    // The box is rebuilt over all key points, starting from the snapped start
                    // instead of the stored first point.
                    min = start;
                    max = start;

                    for (int i = 1; i < _keyPoints.Count; i++)
                    {
                        min = Vector3.Min(min, _keyPoints[i]);
                        max = Vector3.Max(max, _keyPoints[i]);
                    }

                    // 封闭敌人
                    AreaSealed(min, max);

                    // 重新开始绘制轨迹
                    End();
                    Begin();
                }
            }
        }

        /// <summary>
        /// Counts the zombies whose CheckSealedArea returns true for the box and logs the count; it
        /// returns early when none exist.
        /// </summary>
        void AreaSealed(Vector3 min, Vector3 max)
        {
            Zombie[] zombies = FindObjectsOfType<Zombie>();

            if (zombies.Length == 0)
                return;

            int count = 0;

            for (int i = 0; i < zombies.Length; i++)
            {
                if (zombies[i].CheckSealedArea(min, max))
                {
                    count++;
                }
            }

            Debug.Log("击中僵尸[" + count + "]个");
        }
    }
}
