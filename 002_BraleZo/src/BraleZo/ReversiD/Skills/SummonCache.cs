/*
 * Holds the summoner and summoned cards for one summon swap, along with the piece and character
 * materials, which start empty and are filled once through AddMaterial. HasMaterial reports
 * whether the slot for an asset type is already set. CreateSummonInfo clones the summoned card
 * under an id derived from the target cell and the summoner, and wraps it in a SummonInfo.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Skills
{
    /// <summary>
    /// 召喚を差し替える際に行う、一度のみ行われる計算・処理をキャッシュしておくクラス
    /// </summary>
    public class SummonCache
    {
        public SummonCache(ICard summoner, ICard summoned)
        {
            Summoner = summoner;
            Summoned = summoned;
        }
        ///<summary>召喚者（カードスロットの召喚者）</summary>
        public ICard Summoner { get; private set; }

        /// <summary>召喚先（基本ユニット）</summary>
        public ICard Summoned { get; private set; }

        /// <summary>駒画像</summary>
        public Material Material_Piece { get; private set; }
        /// <summary>キャラ画像</summary>
        public Material Material_Chara { get; private set; }

        /// <summary>
        /// Materialを持っているかどうかをチェックします
        /// </summary>
        public bool HasMaterial(AssetType type)
        {
            // True only when the slot for the given type is filled; any AssetType other than PIECE
            // or CHARA yields false.
            return type == AssetType.PIECE && Material_Piece != null ||
                   type == AssetType.CHARA && Material_Chara != null;
        }

        /// <summary>
        /// Materialをセットする
        /// </summary>
        public void AddMaterial(AssetType type, Material mat)
        {
            // Other types are ignored, and a second call for the same type replaces the earlier
            // material.
            if (type == AssetType.PIECE)
                Material_Piece = mat;
            else if (type == AssetType.CHARA)
                Material_Chara = mat;
        }

        /// <summary>
        /// 召喚情報を生成する
        /// </summary>
        public SummonInfo CreateSummonInfo(ICell summonedLocation, ISkill summonerSkill)
        {
            if(Summoner == null)
                Debug.LogError("Summoner is null.");
            // Column and row are written side by side, so cell Col 3, Row 5 with summoner UqId
            // "A1" gives "smn35_by_A1".
            string uqidSuffix = string.Format("smn{0}{1}_by_{2}", summonedLocation.Col, summonedLocation.Row, Summoner.UqId);
            // The SummonInfo gets the clone returned by CloneWithNewUqid, not Summoned itself, so
            // one cache can serve several summons.
            var info = new SummonInfo(Summoned.CloneWithNewUqid(uqidSuffix), summonedLocation, Summoner, summonerSkill);
            return info;
        }
    }
}
