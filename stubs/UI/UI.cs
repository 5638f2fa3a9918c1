// Stand-ins for Unity UI (UnityEngine.UI), TextMeshPro (TMPro), Cinemachine and the Joystick Pack's FloatingJoystick:
// the fields the game reads and writes, nothing drawn.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public float value, maxValue = 1;
    }

    public class Image : MonoBehaviour
    {
        public float fillAmount = 1;
        public Color color = new Color(1, 1, 1, 1);
    }
}

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text;
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}

namespace Cinemachine
{
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow;
        public LensSettings m_Lens;
    }
}

// The finger on the joystick: the example sets Direction.
public class FloatingJoystick : MonoBehaviour
{
    public Vector2 Direction;
}
