// Stand-in for Cinemachine, not the real package: the virtual camera and 2D confiner as plain
// behaviours holding what the game binds. No camera brain moves the view.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow;
        public Transform LookAt;
    }

    public class CinemachineConfiner2D : MonoBehaviour
    {
        public Collider2D m_BoundingShape2D;
    }
}
