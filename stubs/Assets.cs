// Stand-ins for the UI packages and store assets the scripts use: UnityEngine.UI.Image, TextMesh Pro's
// TextMeshProUGUI, DOTween's DOLocalMoveY, Outline, HUD Navigation System and Rope Toolkit; and one
// placeholder type for each namespace the scripts only import. Plain: nothing is drawn. Written for this project.
using System.Collections;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text;
    }
}

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // Moves localPosition.y to endValue over duration seconds, a step each frame.
        public static void DOLocalMoveY(this Transform target, float endValue, float duration) => Engine.Run(target, MoveY(target, endValue, duration));

        static IEnumerator MoveY(Transform target, float endValue, float duration)
        {
            float start = target.localPosition.y;
            for (float time = 0f; time < duration;)
            {
                yield return null;
                time += Time.deltaTime;
                var p = target.localPosition;
                p.y = Mathf.Lerp(start, endValue, time / duration);
                target.localPosition = p;
            }
        }
    }
}

public class Outline : MonoBehaviour { }

namespace SickscoreGames.HUDNavigationSystem
{
    public class HUDNavigationSystem : MonoBehaviour
    {
        public Camera PlayerCamera;
        public Transform PlayerController;
    }

    public class HUDNavigationElement : MonoBehaviour { }
    public class HNSSceneAsset : Object { }
    public class HNSSceneConfiguration : Object { }
}

namespace RopeToolkit
{
    public class Rope : MonoBehaviour { }

    public class RopeConnection : MonoBehaviour
    {
        public TransformSettings transformSettings;

        public struct TransformSettings
        {
            public Transform transform;
        }
    }
}

namespace Unity.Burst { internal class Placeholder { } }
namespace Unity.Collections { internal class Placeholder { } }
namespace Unity.Jobs { internal class Placeholder { } }
namespace Unity.Mathematics { internal class Placeholder { } }
namespace CMF { internal class Placeholder { } }
namespace Michsky.MUIP { internal class Placeholder { } }
namespace UnityEngine.SceneManagement { internal class Placeholder { } }
namespace UnityEngine.InputSystem { internal class Placeholder { } }
