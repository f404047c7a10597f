using UnityEngine;
using UnityStandardAssets.Utility;

/// <summary>
/// Tracks how far a car has come along its waypoint circuit and keeps a target a little ahead of
/// it on the route. mRankDistance falls as the car drives on, so the leader has the smallest.
/// </summary>
public class WaypointFollow : MonoBehaviour
{
    public WaypointCircuit circuit;
    public Transform target;
    public float progressDistance;
    public float mRankDistance;

    [SerializeField] private float mLookAhead = 12f;        // metres ahead of the progress point
    [SerializeField] private float mLookAheadSpeed = 0.25f; // extra metres per m/s of speed
    private const float RankStart = 100000f;
    private const float Step = 1f;
    private float mTotalDistance;
    private Rigidbody mRigidbody;

    void Start()
    {
        mRigidbody = GetComponent<Rigidbody>();
        if (target == null)
            target = new GameObject(name + " Target").transform;
        progressDistance = circuit.GetNearestDistance(transform.position);
        // A car on the grid just behind waypoint 0 starts slightly negative, so grid order ranks right.
        mTotalDistance = progressDistance > circuit.Length / 2 ? progressDistance - circuit.Length : progressDistance;
        UpdateTarget();
    }

    void Update()
    {
        // Move the progress point on, a metre at a time, while the car is level with or past it.
        for (int i = 0; i < 100; i++)
        {
            WaypointCircuit.RoutePoint p = circuit.GetRoutePoint(progressDistance);
            if (Vector3.Dot(p.direction, transform.position - p.position) <= 0f)
                break;
            progressDistance += Step;
            mTotalDistance += Step;
        }
        UpdateTarget();
    }

    private void UpdateTarget()
    {
        mRankDistance = RankStart - mTotalDistance;
        float speed = mRigidbody != null ? mRigidbody.velocity.magnitude : 0f;
        WaypointCircuit.RoutePoint p = circuit.GetRoutePoint(progressDistance + mLookAhead + speed * mLookAheadSpeed);
        target.position = p.position;
        target.rotation = Quaternion.LookRotation(p.direction);
    }

    public GameObject getCurrentPath()
    {
        return circuit.gameObject;
    }

    /// <summary>Switches to path's circuit, going on from its waypoint node; the rank total runs on.</summary>
    public void ChangePath(GameObject path, int node)
    {
        circuit = path.GetComponent<WaypointCircuit>();
        progressDistance = circuit.GetNodeDistance(node);
        UpdateTarget();
    }
}
