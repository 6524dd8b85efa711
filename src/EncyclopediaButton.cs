using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Icon and label are filled only for discovered entries. Undiscovered ones keep the prefab's look.
/// </summary>
public class EncyclopediaButton : ScrollViewToggleButton
{
    [SerializeField]
    private Image icon;
    [SerializeField]
    private TextMeshProUGUI label;

    public Image Icon { get { return icon; } set { icon = value; } }
    public TextMeshProUGUI Label { get { return label; } set { label = value; } }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
