/*
 * Static helpers that instantiate the board's prefabs and hand back their components. The board,
 * cells, characters and pieces come from BattleEmbededResourceLoader. The tribe, special-type and
 * owner markers that GameBoardCellView attaches are mapped to BattleExternalResource ids and
 * loaded through SpecialCellLoader.
 */
using UnityEngine;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Views
{
    public static class GameBoardFactory
    {
        /// <summary>
        /// The board is parented first, then turned 135 degrees about Y and moved to the parent's
        /// origin.
        /// </summary>
        public static GameBoardView CreateGameBoard(
            Transform parent)
        {
            GameObject go = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.GameBoardView);
            GameBoardView gv = go.GetComponent<GameBoardView>();
            gv.transform.parent = parent;
            gv.transform.Rotate(Vector3.up*135f);
            gv.transform.localPosition = Vector3.zero;
            return gv;
        }

        /// <summary>
        /// An empty or null name keeps the prefab's own name. The cell component is added with
        /// AddComponent, whereas CreateChara and CreateGamePiece fetch an existing component with
        /// GetComponent.
        /// </summary>
        public static GameBoardCellView CreateEmptyCellView(string name = "")
        {
            var go = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.GameBoardCellView);
            if (!string.IsNullOrEmpty(name))
            {
                go.name = name;
            }
            return go.AddComponent<GameBoardCellView>();
        }

        public static GameObject CreateCellViewTribe(Tribe tribe)
        {
            // Each listed tribe gets its own id; any unlisted value, including UNKNOWN, falls to
            // 0.
            BattleExternalResource id = (BattleExternalResource)(
                tribe == Tribe.GOD ? 1 :
                tribe == Tribe.DEMON ? 2 :
                tribe == Tribe.DRAGON ? 3 :
                tribe == Tribe.ALL ? 4 :
                    0
                );

            return SpecialCellLoader.Instantiate<GameObject>(id);
        }

        public static GameObject CreateCellViewSpecial(SpecialCellType special)
        {
            BattleExternalResource id = (BattleExternalResource)(
                special == SpecialCellType.HEAL ? 5 :
                special == SpecialCellType.DMG_A ? 6 :
                special == SpecialCellType.DMG_B ? 7 :
                special == SpecialCellType.SAVOID ? 8 :
                special == SpecialCellType.QUESTION ? 9 :
                    0
            );
            return SpecialCellLoader.Instantiate<GameObject>(id);
        }
        /// <summary>
        /// Only BLACK and WHITE get their own id; GameBoardCellView never calls this with BOTH,
        /// because its owner setter returns first.
        /// </summary>
        public static GameObject CreateCellViewOwner(Region owner)
        {
            BattleExternalResource id = (BattleExternalResource)(
                owner == Region.BLACK ? 10 :
                owner == Region.WHITE ? 11 :
                    0
            );
            return SpecialCellLoader.Instantiate<GameObject>(id);
        }

        public static GameChara CreateChara(string name = "")
        {
            var go = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.GameChara);
            if (!string.IsNullOrEmpty(name))
            {
                go.name = name;
            }
            return go.GetComponent<GameChara>();
        }

        public static GamePiece CreateGamePiece(string name = "")
        {
            var go = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.GamePiece);
            if (!string.IsNullOrEmpty(name))
            {
                go.name = name;
            }
            return go.GetComponent<GamePiece>();
        }
    }
}
