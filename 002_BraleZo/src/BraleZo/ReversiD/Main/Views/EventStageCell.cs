/*
 * Displays one event stage row with a styled stage name, stage number, stamina and battle count.
 * It recycles the name text view through a static queue shared by every EventStageCell. The static
 * constructor creates the queue first, because building the measuring instance already draws from
 * it. Destroy returns that instance's name view to the queue, so the pool starts with one entry.
 * Update relies on the base class for shared fields, then recolours the name and picks the
 * background frame for the event type.
 */
using UnityEngine;
using System.Collections;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

using System;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Views {
    public class EventStageCell : AbstractStageCell
    {
        /// <summary>
        /// Pool of name views shared across all instances; Destroy refills it and
        /// CreateStageNameTextView drains it.
        /// </summary>
        static private Queue<DropshadowTextView> mStageNameCachedQueue;
        public static readonly Rect CELL_RECT;

        static EventStageCell()
        {
            mStageNameCachedQueue = new Queue<DropshadowTextView>();
            var temp = new EventStageCell(null);
            CELL_RECT = new Rect(0, 0, temp.width, temp.height);
            temp.Destroy();
        }


        public EventStageCell ( Action<ITableCell> selectCallback )
            : base( selectCallback )
        {
            AddChildren();
            InitButton();
            Layout ();
        }

        static private DropshadowTextView CreateStageNameTextView ( float maxWidth, float maxHeight )
        {
            // A new view is created only when the pool is empty, so a reused view keeps the size
            // it was created with, whatever maxWidth and maxHeight are passed now.
            if( mStageNameCachedQueue.Count == 0) {
                var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 42, TextFieldAlign.LEFT, false, 1.2f);
                var text = new DropshadowTextView( format, maxWidth, maxHeight, 0, 4);
                mStageNameCachedQueue.Enqueue(text);
            }
            return mStageNameCachedQueue.Dequeue();
        }

        public void Update ( EventBattleType eventType, ImmutableBattleStageModel stage, int requiredStamina )
        {
            base.Update ( stage, requiredStamina );
            // mName_mc is always set by CreateStageNameTextView in this class, so the cast
            // succeeds.
            var label = mName_mc as DropshadowTextView;

            label.Text = stage.Name;

            // Finds the first ']'. For "[Ev]Boss" last is 3, so colouring spans from index 0 to 3;
            // with no bracket last is -1 and nothing is coloured.
            var last = stage.Name.IndexOf("]");
            // Needed because pooled labels keep the colours from their previous use.
            label.Label.clearCharColors();
            if (last >= 0) {
                label.Label.addCharColor(0, last, ReversidText.COLOR_YELLOW);
            }

            mBase_mc.gotoAndStop((int)eventType);
        }

        public override void Destroy ()
        {
            // Hands the name view back to the pool before the base class tears the cell down.
            mStageNameCachedQueue.Enqueue(mName_mc as DropshadowTextView);
            base.Destroy ();
        }

        private void AddChildren ()
        {
            // The clip must be added before AsMovieClip can look up its named children.
            AddAsset ( LinkageSWF.CreateMovieClip ( LinkageSWF.BATTLE_COMMON, "EventStageCell_Ver_2" ) );

            mClear_mc = AsMovieClip ( mAsset_mc, "clear_mc" );
            mBase_mc = AsMovieClip ( mAsset_mc, "base_mc" );

            AddName();
            AddStageNo ();
            AddStamina ();
            AddBattleCount();
        }

        private void AddName ()
        {
            // Uses the cell's current size as the name view's bounds, but only when a new view has
            // to be built.
            mName_mc = CreateStageNameTextView(width, height);
            mName_mc.x = 25;
            mName_mc.y = 77;
            mAsset_mc.addChild ( mName_mc );
        }

        private void AddStageNo ()
        {
            mStageNo_mc = new BitmapText ( BitmapTextType.STAGE_NO, TextAlignment.Left, TextBaseline.TOP );
            mStageNo_mc.x = 120;
            mStageNo_mc.y = 9;
            mAsset_mc.addChild ( mStageNo_mc );
        }

        private void AddStamina ()
        {
            mStamina_txt = new BitmapText ( BitmapTextType.STAMINA, TextAlignment.Right, TextBaseline.MIDDLE );
            mStamina_txt.FontSize ( 32, 100 );
            mStamina_txt.x = 935;
            mStamina_txt.y = 74;
            mAsset_mc.addChild ( mStamina_txt );
        }
        private void AddBattleCount ()
        {
            mBattleCount_txt = new BitmapText ( BitmapTextType.EXP, TextAlignment.Right, TextBaseline.MIDDLE );
            mBattleCount_txt.FontSize ( 32, 100 );
            mBattleCount_txt.x = 935;
            mBattleCount_txt.y = 123;
            mAsset_mc.addChild ( mBattleCount_txt );
        }
    }
}
