/*
 * Shows the end-of-run score and a comment on the result screen. MakeScore must run first, because
 * UpdateResultMassage only prints the stored score, which is the player's EarnedCoins. The comment
 * comes from the first match of: character dead, player gave up, then floor 51, 50 or 20. Any
 * other case leaves the text empty.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResultPanel : MonoBehaviour
{
    private int _score;

    // スコアのプロパティ
    public int Score { get {  return _score; } }

    // 文字表示コンポーネント
    TextMeshProUGUI scoreText, resultText;
    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        // 文字表示コンポーネントを取得
        scoreText = transform.Find("ScoreText").gameObject.GetComponent<TextMeshProUGUI>();
        // Child names must match exactly. Find returns null for a missing child, and the
        // .gameObject access then throws.
        resultText = transform.Find("ResultText").gameObject.GetComponent<TextMeshProUGUI>();
    }
    /// <summary>
    ///　スコア生成処理
    /// </summary>
    /// <param name="player">プレイヤークラス</param>
    public void MakeScore(Player player)
    {
        var unit = player.Unit;
        //  スコア計算(獲得コイン数)
        _score = player.EarnedCoins;
    }
    /// <summary>
    /// リザルト表記の更新
    /// </summary>
    /// <param name="floorNum">現在のフロア</param>
    /// <param name="player">プレイヤーオブジェクト</param>
    public void UpdateResultMassage(int floorNum, Player player)
    {
        // 結果のスコア更新
        scoreText.text = _score.ToString();
        //　リザルトコメント更新
        string playerName = player.Unit.BaseParameter.Name;
        string weaponName = "なし";
        if(player.Unit.EquipWeapon() != null)
        {
            weaponName = player.Unit.EquipWeapon().BaseParameter.Name;
        }
        var unit = player.Unit;
        var deathResult = player.Unit.Result;
        string commentText = "";
        if (unit.IsDeathState())
        {
            commentText += $"{playerName}は{floorNum.ToString()}Fで\n";
            // Types are compared exactly with GetType(), so a subclass of Enemy, Trap or
            // PlayCharacter matches none of these branches. The comment then keeps only the floor
            // line and the weapon lines.
            if(deathResult.Source == null) // 不明な要因の場合
            {
                commentText += "\nたおれた...\n";
            }
            else if (deathResult.Source.GetType() == typeof(Enemy))
            {
                commentText += $"\n{((Enemy)deathResult.Source).BaseParameter.Name}にやられた...\n";
            }
            else if (deathResult.Source.GetType() == typeof(Trap))
            {
                commentText += $"\n{((Trap)deathResult.Source).BaseParameter.Name}にやられた...\n";
            }
            else if (deathResult.Source.GetType() == typeof(PlayCharacter))
            {
                commentText += $"\nたおれた...\n";
            }
            commentText += $"\nさいごにもっていたぶきは\n\n{weaponName}\n";
        }
        else if (player.IsGiveUp)
        {
            commentText += $"{playerName}は{floorNum.ToString()}Fで\n";
            commentText += $"\nあきらめた...\n";
            commentText += $"\nさいごにもっていたぶきは\n\n{weaponName}\n";
        }
        else if (floorNum == 51)
        {
            // Floor 51 is checked before 50, and this message has no weapon line.
            commentText += $"{playerName}は\n";
            commentText += $"\nじゃしんちゃんをたおし\n";
            commentText += $"\nてんしのわをとりもどした...?\n";
            commentText += $"\nおめでとう!";
        }
        else if (floorNum == 50)
        {
            commentText += $"{playerName}は\n";
            commentText += $"\nてんしのわをとりもどした...?\n";
            commentText += $"\nさいごにもっていたぶきは\n\n{weaponName}\n";
        }
        else if(floorNum == 20)
        {
            // Assigns instead of appending. The text comes out the same, because the comment is
            // still empty when this branch runs.
            commentText = "たいけんばんはここまで!\n";
            commentText += $"\n{playerName}のぼうけんは\n";
            commentText += $"\nまだまだつづく...\n";
        }
        resultText.text = commentText;
    }
    /// <summary>
    /// 開始
    /// </summary>
    void Start()
    {
        
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
        
    }
}
