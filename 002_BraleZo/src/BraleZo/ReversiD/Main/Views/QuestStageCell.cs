/*
 * Displays one quest stage row, with stage number, stamina, battle count, a New badge and a
 * per-area stage-name graphic. The static constructor builds and destroys a throwaway instance
 * once, only to record the row size. Construction builds the fixed children, and Update then
 * replaces the name graphic on every call: it loads the clip for the stage's area, picks the frame
 * for the stage number and sets the New badge from the stage.
 */
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using System;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views
{
    public class QuestStageCell : AbstractStageCell
    {
        /// <summary>
        /// Row size for list layout, measured from a throwaway instance's width and height.
        /// </summary>
        public static readonly Rect CELL_RECT;
        private NewIcon mNew_mc;
        static QuestStageCell()
        {
            var temp = new QuestStageCell(null);
            CELL_RECT = new Rect(0, 0, temp.width, temp.height); 
            temp.Destroy();
        }

        public QuestStageCell ( Action<ITableCell> selectCallback )
            : base( selectCallback )
        {
            AddChildren();
            InitButton();
            Layout ();
        }

        public override void Update(ImmutableBattleStageModel stage, int requiredStamina)
        {
            base.Update ( stage, requiredStamina );
            // Null on the first Update, because AddName creates nothing; afterwards the previous
            // area clip is removed before it is replaced.
            if (mName_mc != null)
            {
                this.mAsset_mc.removeChild(mName_mc);
            }

            // エリアごとにmovieclipを差し替えるわ
            var linkageId = "Stages_" + stage.AreaNo;
            // The clip is chosen per area. For example, AreaNo 3 loads "Stages_3", and stage No 5
            // then stops it on frame 5.
            mName_mc = LinkageSWF.CreateMovieClip(LinkageSWF.QUEST_AREAS, linkageId);
            (mName_mc as MovieClip).gotoAndStop(stage.No);
            // The name clip is drawn at half size.
            this.Scale(mName_mc, 0.5f);
            mName_mc.x = 25;
            mName_mc.y = 55;
            mAsset_mc.addChild ( mName_mc );
            // The badge follows the stage's IsNew flag on every update, so it can show again after
            // AddLiliaIcon has hidden it.
            mNew_mc.visible = stage.IsNew;
        }

        public override void Destroy ()
        {
            base.Destroy ();

        }

        /// <summary>
        /// Virtual so that subclasses can build a different set of children.
        /// </summary>
        protected virtual void AddChildren ()
        {
            AddAsset ( LinkageSWF.CreateMovieClip ( LinkageSWF.QUEST, "QuestStageCell" ) );

            mClear_mc = AsMovieClip ( mAsset_mc, "clear_mc" );
            mBase_mc = AsMovieClip ( mAsset_mc, "base_mc" );

            AddName(); 

            AddStageNo ();
            AddStamina ();
            AddBattleCount();
            AddNewIcon ();
        }
        /// <summary>
        /// Moves the base class's icon to this layout and hides the New badge.
        /// </summary>
        protected override void AddLiliaIcon ()
        {
            base.AddLiliaIcon ();
            mLiliaIcon_mc.x = 440;
            mLiliaIcon_mc.y = 40;
            mNew_mc.visible = false;
        }
        private void AddName ()
        {

        }

        private void AddStageNo ()
        {
            mStageNo_mc = new BitmapText ( BitmapTextType.STAGE_NO, TextAlignment.Left, TextBaseline.TOP );
            mStageNo_mc.x = 102;
            mStageNo_mc.y = 5;
            mAsset_mc.addChild ( mStageNo_mc );
        }

        private void AddStamina ()
        {
            mStamina_txt = new BitmapText ( BitmapTextType.STAMINA, TextAlignment.Right, TextBaseline.MIDDLE );
            mStamina_txt.FontSize ( 32, 100 );
            mStamina_txt.x = 225;
            mStamina_txt.y = 141;
            mAsset_mc.addChild ( mStamina_txt );
        }
        private void AddBattleCount ()
        {
            mBattleCount_txt = new BitmapText ( BitmapTextType.EXP, TextAlignment.Right, TextBaseline.MIDDLE );
            mBattleCount_txt.FontSize ( 32, 100 );
            mBattleCount_txt.x = 455;
            mBattleCount_txt.y = 141;
            mAsset_mc.addChild ( mBattleCount_txt );
        }
        private void AddNewIcon ()
        {
            mNew_mc = new NewIcon ( NewIconType.CELL, true );
            // Puts the badge 5 units inside the cell's right edge, using the width measured once
            // the clip is attached.
            mNew_mc.x = this.width - mNew_mc.width - 5;
            mNew_mc.y = 0;
            mAsset_mc.addChild ( mNew_mc );
            mNew_mc.visible = false;
        }
    }
}
