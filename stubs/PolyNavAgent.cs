// Stand-in for the agent of the PolyNav navigation asset, which no registry serves. There is no
// navigation map here: each frame the agent moves its object in a straight line toward the
// destination at maxSpeed, until it is within stoppingDistance of it.
using UnityEngine;

public class PolyNavAgent : MonoBehaviour
{
    public float stoppingDistance = 0.1f;
    public float maxSpeed = 3.5f;
    private Vector2? destination;

    public void SetDestination(Vector2 goal)
    {
        destination = goal;
    }

    void Update()
    {
        if (destination == null) return;
        Vector2 at = transform.position;
        float dx = destination.Value.x - at.x, dy = destination.Value.y - at.y;
        float distance = (float)System.Math.Sqrt(dx * dx + dy * dy);
        if (distance <= stoppingDistance) return;
        float step = System.Math.Min(maxSpeed * Time.deltaTime, distance - stoppingDistance) / distance;
        transform.position = new Vector2(at.x + dx * step, at.y + dy * step);
    }
}
