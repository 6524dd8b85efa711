// Stand-in for TextMesh Pro's texts and dropdown (see README): nothing is drawn; the text is kept.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : Selectable
    {
        [SerializeField] private int m_Value;

        public int value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }
    }
}
