/*
 * Moves a point along a polyline by cumulative distance and reports its position and a heading
 * that blends into each new segment over its first 0.25 units. The constructors store the nodes
 * with their running distances and the starting heading. Each Move call advances the distance,
 * steps the segment index, and recomputes Position and Direction.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class PathTracker {
    /// <summary>
    /// Turns within this many degrees of a full reversal skip the heading blend.
    /// </summary>
    const float angleEpsilon = 5.0f;
    /// <summary>
    /// Index of the node ending the current segment; 0 only before the first Move.
    /// </summary>
    private int _current;
    private List<Vector3> _nodes;
    private float _proceed;
    /// <summary>
    /// Running path length at each node: nodes 2 and then 3 units apart give [0, 2, 5].
    /// </summary>
    private float[] _distances;

    public PathTracker(IEnumerable<Vector3> nodes) {
        SetPath(nodes);
        targetDir = nodes.Count() >= 2 ? (nodes.ElementAt(1) - nodes.ElementAt(0)).normalized : Vector3.forward;
        prevDir = targetDir;
    }
    
    public PathTracker(IEnumerable<Vector3> nodes, Vector3 initialDirection) : this(nodes) {
        initialDirection.Normalize();
        // The first turn starts from the given facing unless that facing points nearly straight
        // back, in which case the heading starts on the path direction.
        if (!ApproximatelyOpposite(initialDirection, targetDir)) prevDir = initialDirection;
    }


    Vector3 prevDir;
    Vector3 targetDir;
    /// <summary>
    ///  現在の位置
    /// </summary>
    public Vector3 Position { get; private set; }
    /// <summary>
    /// 現在の進行方向
    /// </summary>
    public Vector3 Direction { get; private set; }
    public Vector3 TargetDirection { get { return targetDir; } }
    /// <summary>
    ///  開始位置
    /// </summary>
    public Vector3 StartPosition { get { return _nodes[0]; } }
    public Vector3 EndPosition   { get { return _nodes[_nodes.Count - 1]; } }
    public float AllDistance { get { return _distances[_distances.Length - 1]; } }
    /// <summary>
    /// The exact comparison works because Move clamps _proceed to AllDistance.
    /// </summary>
    public bool IsEnd { get { return _proceed == AllDistance; } }

    /// <summary>
    /// cos 5°, about 0.996; unit vectors whose dot product is above this are less than 5° apart.
    /// </summary>
    static readonly float approximatelyCos0 = Mathf.Cos(angleEpsilon * Mathf.Deg2Rad);
    static bool Approximately(Vector3 v0, Vector3 v1) {
        return Vector3.Dot(v0, v1) > approximatelyCos0;
    }
    static bool ApproximatelyOpposite(Vector3 v0, Vector3 v1) {
        return Approximately(-v0, v1);
    }

    public void Move(float delta) {
        _proceed += delta; // 移動した距離
        bool accurated = false;
        if (delta >= 0) {
            // Moves _current past every node already reached. Example with distances [0, 2, 5]:
            // _proceed 2.5 leaves _current at 2.
            while (_current < _nodes.Count - 1) {
                if (_proceed < _distances[_current]) break;
                accurated = true;
                _current++;
            }
        } else {
            DebugUtil.LogError("delta < 0");
            while (_current > 1) {
                if (_proceed >= _distances[_current - 1]) break;
                accurated = true;
                _current--;
            }
        }
        if (accurated) {
            prevDir = targetDir;
            targetDir = (_nodes[_current] - _nodes[_current - 1]).normalized;
            // For a near U-turn, the blend is dropped so that Direction never passes through a
            // near-zero vector.
            if (ApproximatelyOpposite(prevDir, targetDir)) prevDir = targetDir;
        }
        _proceed = Mathf.Clamp(_proceed, 0, AllDistance);


        if (_current == 0) {
            Position = _nodes[0];
            Direction = prevDir;
        } else {
            // Interpolates inside the current segment; in the example, (2.5 - 2) / 3 puts the
            // point one sixth of the way along.
            Position = Vector3.Lerp(_nodes[_current - 1], _nodes[_current], (_proceed - _distances[_current - 1]) / (_distances[_current] - _distances[_current - 1]));
            float timeFromEachPoint = _proceed - _distances[_current - 1];
            // The heading reaches targetDir 0.25 units into the segment.
            float turningProgress = Mathf.Min(timeFromEachPoint / 0.25f, 1f);
            Direction = Vector3.Lerp(prevDir, targetDir, turningProgress).normalized;
        }
    }

    private void SetPath(IEnumerable<Vector3> nodes) {
        _current = 0;
        _nodes = nodes.ToList();
        _proceed = 0;
        _distances = new float[_nodes.Count];

        _distances[0] = 0.0f;
        for (int i = 1; i < _nodes.Count; ++i) {
            _distances[i] = _distances[i - 1] + Vector3.Distance(_nodes[i - 1], _nodes[i]);
        }
    }

    public void DrawGizmos() {
        for(int i = 1; i < _nodes.Count; ++i) {
            Gizmos.DrawLine(_nodes[i - 1], _nodes[i]);
        }
    }
}
