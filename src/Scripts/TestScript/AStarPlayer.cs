/*
 * Test component that, on a left click, finds a path from its position to the clicked iso cell,
 * draws the path in green each physics step and walks along it point by point.
 */
using System.Collections.Generic;
using UnityEngine;

public class AStarPlayer : MonoBehaviour {
    /// 目的地
    private Vector3 targetPosition;
    
    /// 演示用的路径
    private List<Vector3> m_DrawPath;
    
    /// 路径
    private List<Vector3> m_Path;
    
    /// 走路进度
    private int m_Progress;
    
    /// 移速
    private float playerMoveSpeed = 1f;
    
    private bool stopMove = true;
    
    // Start is called before the first frame update
    void Start() {
        
    }

    // Update is called once per frame
    void Update() {
        //路径寻找 
        if (Input.GetMouseButtonDown(0)) {
            Vector2Int pos = Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(Input.mousePosition);
            m_Path = Singleton<MapManager>.Instance.FindPath(transform.position, pos, true, true);
            if (m_Path != null) {
                // The draw path keeps the same list and is never cleared, so the last path stays
                // drawn after arrival.
                m_DrawPath = m_Path;
                m_Progress = 0;
                stopMove = false;
            }
        }
    }

    private void FixedUpdate() {
        if (m_DrawPath != null) {
            int i = m_DrawPath.Count - 1;
            Vector3 start = new Vector3(m_DrawPath[i].x, m_DrawPath[i].y, transform.position.z);
            while (i >= 0) {
                Vector3 end = m_DrawPath[i];
                Debug.DrawLine(start, new Vector3(end.x, end.y, transform.position.z), Color.green);
                i--;
                start = new Vector3(end.x, end.y, transform.position.z);
            }
        }
        if (m_Path == null || stopMove) return;
        if (m_Progress >= m_Path.Count) {
            return;
        }

        //朝向目的地移动
        Vector3 pos = m_Path[m_Progress];
        // When the point is within one step, the player snaps there and advances; e.g. speed 1 and
        // a 0.02 fixed step move 0.02 units per step, since deltaTime in FixedUpdate gives the
        // fixed step.
        if (VectorUtils.Distance(transform.position, pos) < playerMoveSpeed * Time.deltaTime) {
            transform.position = IsometricUtils.FixActorPositionZ(pos);
            m_Progress++;
            if (m_Progress < m_Path.Count)
                return;
            // After the last point, movement stops and m_Path is dropped until the next click.
            stopMove = true;
            m_Progress = 0;
            m_Path = null;
            return;
        }
        transform.position = IsometricUtils.FixActorPositionZ(Vector3.MoveTowards(transform.position, pos, playerMoveSpeed * Time.deltaTime));
    }
}
