/*
 * Keeps one scene instance that defines a four-cornered area in the XZ plane and offers static
 * helpers for navigation. Awake turns each edge into line coefficients that CheckBorder uses to
 * test whether a point lies inside the area. GetPoint picks a random navmesh point near a target,
 * offset along and across the direction from a base point.
 */
using UnityEngine;
using UnityEngine.AI;

public class RandomNavigation : MonoBehaviour
{
    private static RandomNavigation _instantiate;

    //nav mesh border
    public Transform LeftTop;
    public Transform RightTop;
    public Transform LeftBot;
    public Transform RightBot;
    public Transform Center;

    /// <summary>
    /// Each of these holds a, b and c of the line a*x + b*z + c = 0 that runs through two corners,
    /// stored in x, y and z.
    /// </summary>
    private Vector3 _leftKoef;
    private Vector3 _rightKoef;
    private Vector3 _topKoef;
    private Vector3 _botKoef;
    private Vector3 _upOffset = new Vector3(0, 50, 0);

    //geters
    public static Vector3 center
    {
        get { return _instantiate == null ? Vector3.zero : _instantiate.Center.position; }
    }//

    //awake
    private void Awake()
    {
        // The last instance to run Awake wins. OnDestroy clears the field only if it still points
        // to this instance.
        _instantiate = this;

        _leftKoef = GetKoef(LeftTop.position, LeftBot.position);
        _rightKoef = GetKoef(RightTop.position, RightBot.position);
        _topKoef = GetKoef(LeftTop.position, RightTop.position);
        _botKoef = GetKoef(LeftBot.position, RightBot.position);
    }//

    /// <summary>
    /// With LeftTop (0,0,10) and LeftBot (0,0,0), a = 10, b = 0 and c = 0, so the left test becomes
    /// x &gt; 0. The side edges need corners whose z values differ, or a is zero.
    /// </summary>
    private Vector3 GetKoef(Vector3 point, Vector3 point2)
    {
        Vector3 koef = Vector3.zero;

        koef.x = point.z - point2.z;
        koef.y = point2.x - point.x;
        koef.z = point.x * point2.z - point2.x * point.z;

        return koef;
    }//

    //on destroy
    private void OnDestroy()
    {
        if (_instantiate == this) _instantiate = null;
    }//

    //border
    public static bool CheckBorder(Vector3 point)
    {
        // If no instance exists, every point is reported as outside.
        if(_instantiate==null) return false;

        // The side edges are solved for x given z, the top and bottom edges for z given x.
        return (point.x>((-_instantiate._leftKoef.y*point.z-_instantiate._leftKoef.z)/_instantiate._leftKoef.x)&&
                point.x<((-_instantiate._rightKoef.y*point.z-_instantiate._rightKoef.z)/_instantiate._rightKoef.x)&&
                point.z<((-_instantiate._topKoef.x*point.x-_instantiate._topKoef.z)/_instantiate._topKoef.y)&&
                point.z>((-_instantiate._botKoef.x*point.x-_instantiate._botKoef.z)/_instantiate._botKoef.y));
    }//

    //car random point
    public static Vector3 GetPoint(Vector3 basePoint, Vector3 point, float deltaDistance, float deltaSide)
    {
        // It makes up to ten random tries. If none lands on the navmesh, it falls back to the
        // unmodified point.
        for (int i = 0; i < 10; i++)
        {
            float distance = Random.Range(-deltaDistance, deltaDistance);
            Vector3 dir = point-basePoint;
            Vector3 along = dir.normalized*distance;

            float side = Random.Range(-deltaSide, deltaSide);
            // (dir.z, 0, -dir.x) is perpendicular to dir in the XZ plane. If basePoint equals
            // point, both offsets normalize to zero.
            dir = new Vector3(dir.z, 0, -dir.x).normalized*side;

            NavMeshHit hit;

            // The search radius is deltaDistance and the area mask is 1.
            if (NavMesh.SamplePosition(point + along + dir, out hit, deltaDistance, 1))
                return hit.position;
        }

        return point;
    }//
}//
