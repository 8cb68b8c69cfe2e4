/*
 * Keeps the camera at a fixed pitch and distance behind the object named Player, updating after
 * other objects have moved each frame.
 */
using UnityEngine;

public class InGame_CameraController : MonoBehaviour
{
    public Transform m_Target;
    public float m_Distance = 10.0f;
    public float m_Y = 60;

    private void Start()
    {
        m_Target = GameObject.Find("Player").transform;
    }

    private void LateUpdate()
    {
        if (!m_Target)
        {
            return;
        }

        Quaternion rotation = Quaternion.Euler(m_Y, 0, 0);
        // With m_Y 60 and m_Distance 10 the offset is about (0, 8.66, -5), placing the camera
        // above and behind the target.
        Vector3 offset = rotation * new Vector3(0, 0, -m_Distance);
        Vector3 position = m_Target.position + offset;

        this.transform.rotation = rotation;
        this.transform.position = position;
    }
}
