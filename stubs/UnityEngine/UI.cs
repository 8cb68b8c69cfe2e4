// Stand-in for the game engine's UI, events, event system, scenes and text (UnityEngine.UI,
// UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.SceneManagement, TMPro). No drawing: a
// RectTransform is a rectangle on the screen, so that pointers can hit it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList()) call();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToList()) call(arg0);
        }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// A rectangle of sizeDelta on the screen, centred at its parent's centre plus localPosition (a
    /// root at the screen's centre), or where its parent's layout group puts it: side by side, or
    /// from the top down.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        internal Vector2 ScreenCenter()
        {
            if (!(parent is RectTransform p)) return new Vector2(Screen.width / 2f, Screen.height / 2f) + (Vector2)localPosition;
            HorizontalOrVerticalLayoutGroup layout = p.GetComponent<HorizontalOrVerticalLayoutGroup>();
            if (layout == null) return p.ScreenCenter() + (Vector2)localPosition;
            bool horizontal = layout is HorizontalLayoutGroup;
            float Size(RectTransform c) => horizontal ? c.sizeDelta.x : c.sizeDelta.y;
            List<RectTransform> row = p.children.OfType<RectTransform>().Where(c => c.gameObject.activeSelf).ToList();
            float offset = -(row.Sum(Size) + layout.spacing * (row.Count - 1)) / 2f;
            foreach (RectTransform c in row.TakeWhile(c => c != this)) offset += Size(c) + layout.spacing;
            offset += Size(this) / 2f;
            return p.ScreenCenter() + (horizontal ? new Vector2(offset, 0f) : new Vector2(0f, -offset));
        }

        internal bool Contains(Vector2 point)
        {
            Vector2 c = ScreenCenter();
            return Mathf.Abs(point.x - c.x) <= sizeDelta.x / 2f && Mathf.Abs(point.y - c.y) <= sizeDelta.y / 2f;
        }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The camera is ignored, the point is measured from the rectangle's centre, and true
        /// always comes back here; Unity maps the point through the camera and returns false when
        /// it cannot reach the rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - rect.ScreenCenter();
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
        public float fillAmount = 1f;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        [NonSerialized] public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : Events.UnityEvent<float> { }
        [NonSerialized] public SliderEvent onValueChanged = new SliderEvent();
        public float minValue;
        public float maxValue = 1f;
        float _value;

        /// <summary>Kept within minValue..maxValue; onValueChanged fires when it changes.</summary>
        public float value
        {
            get => _value;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        float _value;
        public float value { get => _value; set => _value = Mathf.Clamp01(value); }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : Behaviour
    {
        public float spacing;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public static class LayoutRebuilder
    {
        /// <summary>Layout is worked out whenever a rectangle is read, so there is nothing to do.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public class GraphicRaycaster : Behaviour
    {
        /// <summary>The raycast-target graphics of this canvas under the pointer, topmost first.</summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            // Hits are ordered by reversing the engine's find order, whereas Unity sorts them by
            // each graphic's drawing depth.
            foreach (Graphic g in Engine.FindAll<Graphic>().Where(g => g.GetComponentInParent<Canvas>() == GetComponent<Canvas>()).Reverse())
                if (g.enabled && g.raycastTarget && g.transform is RectTransform rect && rect.Contains(eventData.position))
                    resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    /// <summary>A left click on the topmost graphic of the highest canvas clicks the Button that holds it.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current => Engine.FindAll<EventSystem>().FirstOrDefault();

        void Update()
        {
            // Fires onClick on the frame the left button goes down; Unity's Button clicks only
            // when the press is released over the same object.
            if (!Input.GetMouseButtonDown(0)) return;
            var eventData = new PointerEventData(this) { position = Input.mousePosition };
            foreach (GraphicRaycaster raycaster in Engine.FindAll<GraphicRaycaster>().Where(r => r.enabled)
                .OrderByDescending(r => r.GetComponent<Canvas>()?.sortingOrder ?? 0))
            {
                var hits = new List<RaycastResult>();
                raycaster.Raycast(eventData, hits);
                if (hits.Count == 0) continue;
                Button button = hits[0].gameObject.GetComponentInParent<Button>();
                if (button != null && button.enabled && button.interactable) button.onClick.Invoke();
                return;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; }
        public Scene(string name) { this.name = name; }
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadSceneAsync(sceneName);
        public static Scene GetActiveScene() => new Scene(Engine.activeScene);

        /// <summary>
        /// The mode passed is always Single, whereas Unity passes the mode the scene was loaded
        /// with.
        /// </summary>
        internal static void RaiseLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        internal static void ClearHandlers() => sceneLoaded = null;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }
}
