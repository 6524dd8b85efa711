/*
 * Defines the data written to and read from a save slot to resume a run. RestartData carries
 * run-level flags and counters plus one record per actor. Callers add actors through
 * AddActorSaveData, which routes each by exact runtime type into a single slot or an appending
 * list, and then call Save. Load returns null when no stored entry can be read. ActorSaveData
 * captures grid state, BattlerSaveData adds HP and states, and the player and enemy records add
 * their own fields.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Data {
    public class SaveData : SaveDataBase {
        public int bestScore;
    }

    public class SaveDataBase {
        public int test;
        public Vector2Int v2;

    }

    public class RestartData {
        public int seed;
        public int floorNum;
        public GamePhases gamePhases;
        public GameMain.GameEndSteps gameEndSteps;
        public bool isGameClear;
        public bool isGiveUp;
        public bool isBossDead;
        public bool hasLastFloorEvent;
        public int earnedCoins;
        public int continueCount;
        public int continueSupportID;
        public bool isCarryingJobBox;
        public int jobBoxDeliveryDistance;
        public int floorsSinceLastCurseLifted;

        public PlayCharacterSaveData playCharacter;
        public List<EnemySaveData> enemy;
        public StairsSaveData stairs;
        public SwitchSaveData stSwitch;
        public List<TreasureBoxSaveData> treasureBox;
        public List<TrapSaveData> trap;
        public List<StatueSaveData> statue;
        public List<DropItemSaveData> item;

        public RestartData() {
            Init();
        }

        /// <summary>
        /// Replaces the player record and all four lists with empty ones, so collecting actors
        /// again does not duplicate list entries. stairs and stSwitch are not touched.
        /// </summary>
        public void Init() {
            playCharacter = new PlayCharacterSaveData();
            enemy = new List<EnemySaveData>();
            treasureBox = new List<TreasureBoxSaveData>();
            trap = new List<TrapSaveData>();
            statue = new List<StatueSaveData>();
            item = new List<DropItemSaveData>();
        }

        //データがなければnull
        public static RestartData Load() {
            // Reads and writes use the same root and key, so Save and Load must keep them in step.
            QuickSave qs = new QuickSave();
            if(!qs.TryRead("savedata", "RestartData", out RestartData outData)) {
                return null;
            }
            return outData;
        }

        public void Save() {
            QuickSave qs = new QuickSave();
            qs.Write("savedata", "RestartData", this);
        }

        /// <summary>
        /// Compares GetType() for equality, so only these exact types match; a subclass of Enemy,
        /// for instance, is not recorded. Single slots are overwritten by the last actor, while
        /// list slots append one record per call.
        /// </summary>
        public void AddActorSaveData(Actor actor) {

            System.Type type = actor.GetType();

            if (type == typeof(PlayCharacter)) {
                playCharacter = new PlayCharacterSaveData((PlayCharacter)actor);
                return;
            }

            
            if (type == typeof(Enemy)) {
                enemy.Add(new EnemySaveData((Enemy)actor));
                return;
            }
            
            if (type == typeof(Stairs)) {
                stairs = new StairsSaveData((Stairs)actor);
                return;
            }
            if (type == typeof(Switch)) {
                stSwitch = new SwitchSaveData((Switch)actor);
                return;
            }
            if (type == typeof(TreasureBox)) {
                treasureBox.Add(new TreasureBoxSaveData((TreasureBox)actor));
                return;
            }
            if (type == typeof(Trap)) {
                trap.Add(new TrapSaveData((Trap)actor));
                return;
            }
            if (type == typeof(Statue)) {
                statue.Add(new StatueSaveData((Statue)actor));
                return;
            }
            if (type == typeof(DropItem)) {
                item.Add(new DropItemSaveData((DropItem)actor));
                return;
            }
        }
    }

    public class ActorSaveData {
        public Vector2Int gridPosition;
        public Direct direct;
        public bool isActive;

        public ActorSaveData() {
            
        }

        public ActorSaveData(Actor actor) {
            gridPosition = (Vector2Int)actor.GridPosition;
            direct = actor.SpriteDirect;
            isActive = actor.IsActive();
        }
    }

    public class BattlerSaveData : ActorSaveData {
        public int hp;
        public BattleState[] states;

        public BattlerSaveData() {
        }

        public BattlerSaveData(Battler battler) : base(battler) {
            hp = battler.HP;
            // Copies each state into a new BattleState holding only IsValid and Turn, so later
            // changes to the battler's states do not alter the record.
            states = battler.States.Select(original => new BattleState() { IsValid = original.IsValid, Turn = original.Turn }).ToArray();
        }
    }

    public class PlayCharacterSaveData : BattlerSaveData {
        public int maxHp;
        public int atk;
        public int dcy;
        public int shield;
        public int coin;
        public WeaponItemSaveData wepInventory;
        public UseItemSaveData[] useInventory;

        public PlayCharacterSaveData() {
        }

        public PlayCharacterSaveData(PlayCharacter pc) : base(pc) {
            maxHp = pc.MaxHP;
            atk = pc.AttackPower;
            dcy = pc.Durability;
            shield = pc.Shield;
            coin = pc.Coins;
            

            // Inventory slot 0 holds the weapon. wepInventory stays null when none is equipped.
            if (pc.IsEquipWeapon()) {
                wepInventory = new WeaponItemSaveData((WeaponItem)pc.Inventory[0]);
            }

            // The remaining slots shift down by one. With an inventory of 5, useInventory has 4
            // entries and useInventory[0] comes from Inventory[1]. Empty slots stay null.
            useInventory = new UseItemSaveData[pc.Inventory.Length-1];
            for(int i = 0; i < pc.Inventory.Length - 1; i++) {
                if(pc.Inventory[1 + i] == null) {
                    useInventory[i] = null;
                } else {
                    useInventory[i] = new UseItemSaveData((UseItem)pc.Inventory[1 + i]);
                }
            }
        }
    }

    public class EnemySaveData : BattlerSaveData {
        public int id;

        public EnemySaveData() { 
        }

        public EnemySaveData(Enemy enemy) : base(enemy) {
            // Only the enemy's catalogue ID is kept from its parameters.
            id = enemy.BaseParameter.ID;
        }
    }
}
