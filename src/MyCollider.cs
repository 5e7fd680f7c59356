/*
 * Editor authoring component for a static collider: a polygon of local XZ points, scaled by the
 * transform, turned by its yaw and moved to its position, extruded over the object's vertical
 * extent, with optional extra radius and an incline. WriteData normalizes the transform, computes
 * the incline, and serializes heights, radius, world points and incline values, which the test
 * components read back into ColliderInfo. UpdatePos does the reverse, and ReadAndShowCollider
 * creates one object of this type for each collider of the current map.
 */
using Logic;
using System.IO;
using UnityEngine;

public class MyCollider : MonoBehaviour
{
    public Vector2[] _points = new Vector2[] { new Vector2(0.5f, 0.5f), new Vector2(0.5f, -0.5f), new Vector2(-0.5f, -0.5f), new Vector2(-0.5f, 0.5f), };
    public float _radius;
    public bool _error;
    public bool _center;

    public float _inclineAngle;
    public float _inclineHeight;
    public Vector2 mInclineZero;
    public Vector2 mInclineVector;

    /// <summary>
    /// Scale, then yaw, then offset: point (0.5,0.5) with scale (2,1,4), no rotation and position
    /// (10,0,20) gives (11,22).
    /// </summary>
    Vector2 GetPoint(int i)
    {
        Vector3 scale = transform.lossyScale;
        Vector2 v = new Vector2(_points[i].x * scale.x, _points[i].y * scale.z);
        v = TurnV2(v);

        Vector3 pos = transform.position;
        return new Vector2(pos.x + v.x, pos.z + v.y);
    }
    /// <summary>
    /// Uses only the quaternion's y and w, so it is correct only for pure yaw, which UpdateData
    /// enforces. For a yaw of θ, yy is cos θ and yw is sin θ; at 90 degrees (1,0) becomes (0,-1),
    /// matching Unity turning +x toward -z.
    /// </summary>
    Vector2 TurnV2(Vector2 v)
    {
        Quaternion q = transform.rotation;
        float yy = 1 - q.y * q.y * 2;
        float yw = q.w * q.y * 2;
        return new Vector2(yy * v.x + yw * v.y, yy * v.y - yw * v.x);
    }

	/// <summary>
	/// Height 0 is the bottom, 1 the top, and 2 the top plus the incline offset; with _center set
	/// everything drops by half the height.
	/// </summary>
	Vector3 ToV3(Vector2 v2, int height = 0)
	{
		float offsetY = 0f;
		if(_center) { offsetY = -transform.lossyScale.y / 2f; }

		if( height >= 1 ) { offsetY += transform.lossyScale.y; }
		if( height >= 2 )
		{
			Vector2 n = v2 - mInclineZero;
			offsetY += n.x * mInclineVector.x + n.y * mInclineVector.y;
		}

		return new Vector3(v2.x, transform.position.y + offsetY, v2.y);
	}

	/// <summary>
	/// Clears x and z rotation and clamps negative scales and radius, then finds the incline start
	/// and gradient along the incline direction.
	/// </summary>
	void UpdateData()
	{
		Vector3 r = transform.eulerAngles;
		if( r.x != 0 || r.z != 0 ) { transform.eulerAngles = new Vector3(0, r.y, 0); }

		Vector3 s = transform.localScale;
		if( s.x < 0 || s.y < 0 || s.z < 0 ) { transform.localScale = new Vector3(Mathf.Max(0, s.x), Mathf.Max(0, s.y), Mathf.Max(0, s.z)); }

		if( _radius < 0 ) { _radius = 0; }

		if( _points.Length <= 0 ) { return; }
		Vector2 lowestPoint = Vector3.zero;
		float maxYFactor = float.MaxValue, minYFactor = float.MinValue;
		// Unit vector of the incline direction, where angle 0 is +z before the object's yaw is
		// applied.
		Vector2 factor = TurnV2(new Vector2(Mathf.Sin(_inclineAngle * Mathf.Deg2Rad), Mathf.Cos(_inclineAngle * Mathf.Deg2Rad)));

		for( int i = 0; i < _points.Length; i++ )
		{
			Vector2 v = GetPoint(i);
			// Projection onto the incline direction; maxYFactor ends up holding the smallest
			// projection and minYFactor the largest.
			float f = v.x * factor.x + v.y * factor.y;

			if( f < maxYFactor ) { maxYFactor = f; lowestPoint = v; }
			if( f > minYFactor ) { minYFactor = f; }
		}
		// Moved back by the radius so the slope starts at the outer edge of the widened outline.
		mInclineZero = lowestPoint - factor * _radius;
		// Slope length is the spread plus twice the radius; projections from 0 to 4 with radius
		// 0.5 give 5, and an incline height of 1 then rises 0.2 per unit.
		float l = minYFactor - maxYFactor + _radius * 2;
		if( l > 0 ) { mInclineVector = factor * (_inclineHeight / l); }
		else { mInclineVector = Vector3.zero; }
	}

    /// <summary>
    /// The write order (bottom y, top y, radius, point count, point pairs, incline height, zero x
    /// and y, vector x and y) is the layout that ColliderInfo.ReadData reads back. UpdateData runs
    /// first so the incline values match the current transform.
    /// </summary>
    public void WriteData(BinaryWriter writer)
    {
        UpdateData();

        float y = transform.position.y;
        float appendY = transform.lossyScale.y;
        if (_center)
        {
            writer.Write(y - appendY / 2);
            writer.Write(y + appendY / 2);
        }
        else
        {
            writer.Write(y);
            writer.Write(y + appendY);
        }
        writer.Write(_radius);

        writer.Write(_points.Length);
        for (int i = 0; i < _points.Length; i++)
        {
            Vector2 v = GetPoint(i);
            writer.Write(v.x);
            writer.Write(v.y);
        }

        writer.Write(_inclineHeight);
			writer.Write(mInclineZero.x);
			writer.Write(mInclineZero.y);
			writer.Write(mInclineVector.x);
			writer.Write(mInclineVector.y);
    }

	public static void ReadAndShowCollider()
	{
		ConfigMap map = Driver.singleton.mViewGame.CurMap;
		if (null == map) { return; }
 		// Every collider object goes under one new root; SetParent with true keeps their world
 		// positions.
 		Transform root = new GameObject("root").transform;
		ColliderInfo[] arr = map.Colliders;
		for (int i = 0; i < arr.Length; i++)
		{
			MyCollider item = new GameObject("Collider" + i).AddComponent<MyCollider>();
			item.UpdatePos(arr[i]);
			item.transform.SetParent(root, true);
		}
	}

    private static Color msColorOk = new Color(0, 1f, 0, 0.6f);
    private static Color msColorErr = new Color(1f, 0, 0);

    /// <summary>
    /// Moves the object by half its height so the vertical span stays the same; with scale y 2,
    /// turning center on raises y by 1 and the bottom, y - 1, stays put.
    /// </summary>
    public void OnUpdateCenter(bool center)
    {
        _center = center;
        Vector3 pos = transform.localPosition;
        pos.y += (center ? 0.5f : -0.5f) * transform.localScale.y;
        transform.localPosition = pos;
    }
    /// <summary>
    /// Rebuilds the component from a ColliderInfo: the first point becomes the position, the other
    /// points become offsets from it, rotation is reset, and scale y is the height span.
    /// </summary>
    public void UpdatePos(ColliderInfo ci)
    {
        if (ci == null)
            return;

        // Reallocates only when the point count differs; otherwise the existing array is
        // overwritten in place.
        if (_points == null || _points.Length != ci.points.Length)
            _points = new Vector2[ci.points.Length];

        _radius = (float)ci.addRadius;
        _center = false;

        if(ci.points.Length <= 0)
            return;

		Transform tran = transform;
        V2 first = ci.points[0];

        tran.rotation = Quaternion.identity;
		tran.position = new Vector3((float)first.x, (float)ci.min.y, (float)first.z);
		tran.localScale = new Vector3(1, (float)(ci.max.y - ci.min.y), 1);

		_inclineHeight = (float)ci.inclienHeight;
        if (ci.inclienHeight > 0)
        {
            // Turns the stored incline direction into a yaw angle, which UpdateData later turns
            // back into a direction vector.
            _inclineAngle = Quaternion.LookRotation(new V3(ci.inclineVector, 0).ToVector3()).eulerAngles.y;
        }
        else
        {
            _inclineAngle = 0;
        }
		for (int i = 0; i < _points.Length; i++) { _points[i] = (ci.points[i] - first).ToVector2(); }
    }
}
