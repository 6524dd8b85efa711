/*
 * On its button callback, writes both dropdowns' selected indices to a TextMeshPro label, or an
 * error message when the placeholder dropdown has no selection.
 */
using UnityEngine;
using TMPro;

public class DropdownSample : MonoBehaviour
{
    /// <summary>
    /// 結果表示テキスト
    /// </summary>
	[SerializeField]
    private TextMeshProUGUI text;

    /// <summary>
    /// 選択肢なし状態のドロップダウン
    /// </summary>
	[SerializeField]
    private TMP_Dropdown dropdownWithoutPlaceholder;

    /// <summary>
    /// プレースホルダ付きのドロップダウン
    /// </summary>
	[SerializeField]
    private TMP_Dropdown dropdownWithPlaceholder;

    /// <summary>
    /// ボタン押下時のコールバック
    /// </summary>
    public void OnButtonClick()
    {
        // Only the placeholder dropdown is checked: -1 or lower shows the error, otherwise e.g.
        // "Selected values:\n2 - 0".
        text.text = dropdownWithPlaceholder.value > -1 ? $"Selected values:\n{dropdownWithoutPlaceholder.value} - {dropdownWithPlaceholder.value}" : "Error: Please make a selection";
    }
}
