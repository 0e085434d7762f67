/*
 * Stores world-space spawn points and a LookPoint. In the editor it draws each point as a
 * translucent cyan sphere of radius 2 inside a radius-20 wire sphere, and a context-menu command
 * drops the points onto colliders below.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyRespPoint : MonoBehaviour
{
    public List<Vector3> Points;
    public Transform LookPoint;

    private void OnDrawGizmos()
    {
        if (Points == null)
        {
            return;
        }
        
        for (int i = 0; i < Points.Count; i++)
        {
            Gizmos.color = new Color(0,1,1,0.3f );
            Gizmos.DrawSphere(Points[i], 2f);
            Gizmos.DrawWireSphere(Points[i], 20f);
        }
    }

    [ContextMenu("Put WayPoints To Ground")]
    public void GroundWayPoints()
    {
        for (int i = 0; i < Points.Count; i++)
        {
            var point = Points[i];
            // Casting from 500 above, with a ray 2000 long on layer mask 1, finds ground above or
            // below the point; points with no hit stay as they are.
            point.y += 500;  
            RaycastHit hit;
            if (Physics.Raycast(point, Vector3.down, out hit,2000, 1))
            {
                Points[i] = hit.point;
            }
        }
    }

    [ContextMenu("Save WayPoints")]
    public void SaveWayPoints()
    {
    }
}
