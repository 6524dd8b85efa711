/*
 * Enemy battler whose parameter comes from the static EnemyData and whose passives add its
 * parameter's list to those from states. Each turn AutoCommandSelect decides: an IncapableAction
 * passive makes it wait, a usable skill drawn by weight becomes an Action, otherwise it steps by
 * its MoveType, and anything else ends as Wait.
 */
using Game.Data;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Enemy : Battler
{
    static EnemyData enemyData;
    public static EnemyData EnemyData
    {
        get { return enemyData; }
        set { enemyData = value; }
    }

    public bool IsBoss()
    {
        string name = baseParameter.Name;
        // Boss checks compare the parameter's name against fixed literals.
        if (name == "ドラゴン" || name == "クラーケン" || name == "じゃしんちゃん")
        {
            return true;
        }
        return false;
    }
    public bool IsLastBoss()
    {
        if (baseParameter.Name == "じゃしんちゃん")
        {
            return true;
        }
        return false;
    }

    public bool HasDropItem()
    {
        // Casts the parameter, so it must be an EnemyParameter, as the enemy methods here assume.
        EnemyParameter param = (EnemyParameter)baseParameter;
        if (param.DropItems.Count < 1)
        {
            return false;
        }
        return true;
    }

    public override void SetCharacterParameter(int id)
    {
        // Leaves the current parameter unchanged when EnemyData has not been set.
        if (enemyData != null)
        {
            baseParameter = enemyData[id];
        }
    }

    /// <summary>
    /// アクターが持つ効果一覧
    /// </summary>
    public override List<PassiveEffect> AllPassives()
    {
        List<PassiveEffect> effect = base.AllPassives();
        effect.AddRange(((EnemyParameter)baseParameter).Passives);
        return effect;
    }


    public override void Init()
    {
        base.Init();
    }
    public override void Restart(ActorSaveData saveData)
    {
        base.Restart(saveData);


    }
    public override void UpdateModifyParameter()
    {
        base.UpdateModifyParameter();
    }
    public override void AutoCommandSelect()
    {
        EnemyParameter param = (EnemyParameter)baseParameter;

        // Checked before any skill or move, so such a passive skips AutoActionSelect entirely.
        if (Passives(PassiveEffectType.IncapableAction).Count >= 1)
        {
            Command = BattleCommand.Wait;
            CommandState = CommandStates.EsecutionEnd;
            return;
        }

        // 行動を設定しないと移動はしない
        if (AutoActionSelect())
        {
            return;
        }

        switch (param.MoveType)
        {
            case EnemyParameter.AutoMoveType.Forward:
                if (ForwardMove())
                {
                    Command = BattleCommand.Move;
                }
                break;
            case EnemyParameter.AutoMoveType.Random:
                if (RandomMove())
                {
                    Command = BattleCommand.Move;
                }
                break;
            case EnemyParameter.AutoMoveType.Tracking:
                // Search range 1, so Target is the player only when directly adjacent, else null;
                // without a target TrakingMove fails and ForwardMove is used.
                Target = (Battler)SerachActorStraight(player.Unit);
                IsTarget();
                if (TrakingMove())
                {
                    Command = BattleCommand.Move;
                }
                else if (ForwardMove())
                { Command = BattleCommand.Move; }
                break;
        }
        // Anything but Move here ends the turn as Wait with execution finished.
        if (Command != BattleCommand.Move)
        {
            Command = BattleCommand.Wait;
            CommandState = CommandStates.EsecutionEnd;
        }
    }
    public override bool AutoActionSelect()
    {
        EnemyParameter param = (EnemyParameter)baseParameter;
        // 可能な行動の重みを加算レートの計算
        int sumRaito = 0;
        Action.Clear();
        List<ActionPattern> pettanes = new List<ActionPattern>();
        // Only patterns whose skill currently finds targets enter the draw, each adding its Raito
        // to the total.
        foreach (var pat in param.ActionPattern)
        {
            Action.SetAction(ActionType.Skill, pat.SkillID);
            if (Action.MakeTargets())
            {
                pettanes.Add(pat);
                sumRaito += pat.Raito;
            }

        }
        // 確率から行動を抽選
        int dice = Random.Range(1, sumRaito + 1);
        // Weights 3 and 1 give dice 1 to 4, where 1 to 3 pick the first pattern and 4 the second.
        int base_ = 1;
        foreach (var pat in pettanes)
        {
            if (dice >= base_ && dice < base_ + pat.Raito)
            {
                Action.SetAction(ActionType.Skill, pat.SkillID);
                break;
            }
            base_ += pat.Raito;
        }
        // 攻撃可能ならアクション付きで返す
        if (Action.MakeTargets())
        {
            // Reached only when MakeTargets succeeded for the action as it now stands: the drawn
            // skill or, if none was drawn, the last pattern set in the loop.
            Command = BattleCommand.Action;
            CommandState = CommandStates.Esecution;
            return true;
        }
        return false;
    }

    public override void Death()
    {

    }
}
