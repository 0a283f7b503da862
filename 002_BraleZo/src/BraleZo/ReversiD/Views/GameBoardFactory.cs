/*
 * Builds battle scene objects from ResourceLoader assets: the board, blank cells, the marker
 * objects a cell shows for tribe, special type and owner, and charas and pieces. Each marker
 * method maps an enum value to an asset id through a chain of conditionals and instantiates it.
 * Parenting and placement of markers are left to the caller, which for cells is the
 * GameBoardCellView setters.
 */
using System;
using BraleZo.ReversiD.Common;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BraleZo.ReversiD.Views
{
    public static class GameBoardFactory
    {
        static readonly string PREFAB_PATH = "GameBoardPrefabs/";

        //Board
        public static GameBoardView CreateGameBoard(Transform parent)
        {
            var obj = ResourceLoader.Instantiate<GameObject>(BattleEmbededResource.GameBoardView);
            GameBoardView board = obj.GetComponent<GameBoardView>();
            board.transform.parent = parent;
            board.transform.Rotate(Vector3.up * 135);
            board.transform.localPosition = Vector3.zero;
            return board;
        }

        //NullObjectでなく、__NEW__
        public static GameBoardCellView CreateEmptyCellView(string name = "")
        {
            GameObject o = ResourceLoader.Instantiate<GameObject>(BattleEmbededResource.GameBoardCellView);
            if (!String.IsNullOrEmpty(name))
            {
                o.name = name;
            }
            return o.AddComponent<GameBoardCellView>();
        }
        
        public static GameObject CreateCellViewTribe(Tribe tribe)
        {
            // GOD, DEMON, DRAGON and ALL each have their own asset; any other tribe yields NONE,
            // which is still passed to ResourceLoader.
            var assetId = tribe == Tribe.GOD
                ? BattleEmbededResource.Cell_Info_Race_GOD
                : (tribe == Tribe.DEMON
                    ? BattleEmbededResource.Cell_Info_Race_DEMON
                    : (tribe == Tribe.DRAGON
                        ? BattleEmbededResource.Cell_Info_Race_DRAGON
                        : (tribe == Tribe.ALL
                            ? BattleEmbededResource.Cell_Info_Race_ALL
                            : BattleEmbededResource.NONE)));
            return ResourceLoader.Instantiate<GameObject>(assetId);
        }

        public static GameObject CreateCellViewSpecial(SpecialCellType special)
        {
            // HEAL, DMG_A, DMG_B and QUESTION each map to a skill marker; any other value yields
            // NONE.
            var assetId = special == SpecialCellType.HEAL
                ? BattleEmbededResource.Cell_Info_Skill_HEAL
                : (special == SpecialCellType.DMG_A
                    ? BattleEmbededResource.Cell_Info_Skill_ATK_A
                    : (special == SpecialCellType.DMG_B
                        ? BattleEmbededResource.Cell_Info_Skill_ATK_B
                        : (special == SpecialCellType.QUESTION
                            ? BattleEmbededResource.Cell_Info_Skill_QUESTION
                            : BattleEmbededResource.NONE)));
            return ResourceLoader.Instantiate<GameObject>(assetId);
        }

        public static GameObject CreateCellViewOwner(Region owner)
        {
            // BLACK and WHITE map to the two association assets; any other region, BOTH included,
            // yields NONE.
            var assetId = owner == Region.BLACK
                ? BattleEmbededResource.Cell_Info_Associate_MANUERL
                : (owner == Region.WHITE
                    ? BattleEmbededResource.Cell_Info_Associate_GPS
                    : BattleEmbededResource.NONE);
            return ResourceLoader.Instantiate<GameObject>(assetId);
        }
        
        public static GameChara CreateChara(string name = "")
        {
            GameObject go = ResourceLoader.Instantiate<GameObject>(BattleEmbededResource.GameChara);
            if (!String.IsNullOrEmpty(name))
            {
                go.name = name;
            }
            // Unlike the cell, the chara component is fetched from the prefab rather than added,
            // and GetComponent returns null if the prefab lacks it.
            return go.GetComponent<GameChara>();
        }
        
        public static GamePiece CreateGamePiece(string name = "")
        {
            GameObject go = ResourceLoader.Instantiate<GameObject>(BattleEmbededResource.GamePiece);
            if (!String.IsNullOrEmpty(name))
            {
                go.name = name;
            }
            return go.GetComponent<GamePiece>();
        }
    }
}
