// Stand-in for the Unity engine: the UI components the scripts set (text, images, buttons, sliders, toggles).
// Nothing is drawn; handlers are called by the host as Unity's event system would.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : UIBehaviour
    {
        Image m_Image;

        public bool interactable { get; set; } = true;

        public Image image
        {
            get { return m_Image ? m_Image : GetComponent<Image>(); }
            set { m_Image = value; }
        }

        public bool IsInteractable()
        {
            return interactable;
        }
    }

    public class Button : Selectable
    {
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }

    public class Slider : Selectable
    {
        float m_Value;

        public float minValue { get; set; } = 0f;
        public float maxValue { get; set; } = 1f;

        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp(value, minValue, maxValue); }
        }
    }
}
