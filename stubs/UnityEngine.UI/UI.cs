// Stand-in for Unity's UGUI controls Image, Button and Toggle: no drawing; a run plays the user's
// part by invoking Button.onClick or setting Toggle.isOn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }

        /// <summary>
        /// The size Unity keeps on the Image's RectTransform.
        /// </summary>
        public Vector2 sizeDelta { get; set; }

        /// <summary>
        /// Takes the sprite's own size.
        /// </summary>
        public void SetNativeSize()
        {
            if (sprite != null)
            {
                sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
            }
        }
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Toggle : Behaviour
    {
        bool mIsOn;

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        /// <summary>
        /// A change calls onValueChanged with the new value.
        /// </summary>
        public bool isOn
        {
            get { return mIsOn; }
            set
            {
                if (mIsOn != value)
                {
                    mIsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}
