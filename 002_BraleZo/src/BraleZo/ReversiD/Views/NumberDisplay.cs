/*
 * Shows a number or short string as a row of movie clips, one per character, inside an inner
 * container that also holds a label container. Build must run first: it creates both containers
 * and takes ResourceSize from the digits in the style name. Setting Num, String or Char calls
 * _Update. _Update returns the current clips to NumberMCPool, rebuilds the row from pooled clips
 * and then calls Arrange. Arrange places the clips by Align and LetterSpace, then Curning nudges
 * neighbouring digits closer together or further apart. Size scales the whole container against
 * ResourceSize, and CountUp tweens Num.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;
using UniLinq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Views
{
    /// <summary>
    /// NumberDisplay.
    /// </summary>
    public class NumberDisplay : DisplayObjectContainer
    {
        /// <summary>
        /// Holds Label and the character clips, so Size scales both together.
        /// </summary>
        private DisplayObjectContainer container;


        public NumberDisplay(NumberStyle style, Align align = Align.RIGHT, float letterSpace = 0f)
        {
            // Only GOLD164, RED164 and YELLOW61 read from BATTLE_CLEAR; every other style uses
            // COMMON_NUMBER.
            switch (style)
            {
                case NumberStyle.GOLD164:
                case NumberStyle.RED164:
                case NumberStyle.YELLOW61:
                    pathAndSwfName = LinkageSWF.BATTLE_CLEAR;
                    break;
                default:
                    pathAndSwfName = LinkageSWF.COMMON_NUMBER;
                    break;
            }

            Build(style, align, letterSpace);
        }

        public NumberDisplay(string[] pathAndSwfName, NumberStyle style, Align align = Align.RIGHT, float letterSpace = 0f)
        {
            this.pathAndSwfName = pathAndSwfName;

            Build(style, align, letterSpace);
        }

        /// <summary>
        /// Defaults differ from the constructor (LEFT and 1f here, RIGHT and 0f there). The
        /// instance is also placed on the CONTENT layer.
        /// </summary>
        public static NumberDisplay Create(NumberStyle style, Align align = Align.LEFT, float letterSpace = 1f)
        {
            NumberDisplay instance = new NumberDisplay(style, align, letterSpace);
            UniSWFUtils.AddToDisplayList(instance, false, Layer.CONTENT);
            return instance;
        }

        public static NumberDisplay Create(string[] pathAndSwfName, NumberStyle style, Align align = Align.LEFT, float letterSpace = 1f)
        {
            NumberDisplay instance = new NumberDisplay(pathAndSwfName, style, align, letterSpace);
            UniSWFUtils.AddToDisplayList(instance, false, Layer.CONTENT);
            return instance;
        }

        /// <summary>
        /// ラベルとして扱う表示オブジェクトのコンテナ
        /// </summary>
        /// <value>The label.</value>
        public DisplayObjectContainer Label { get; private set; }

        /// <summary>
        /// 数字の整列パターンを取得または設定します。
        /// </summary>
        /// <value>The align.</value>
        public Align Align { get; set; }

        /// <summary>
        /// Style is set before the regex reads it. For example, GOLD164 becomes "gold164", the
        /// match is "164" and ResourceSize is 164. A style name with no digits throws, so the
        /// display is never built.
        /// </summary>
        void Build(NumberStyle style, Align align = Align.RIGHT, float letterSpace = 0f)
        {
            container = new DisplayObjectContainer();
            addChild(container);

            Label = new DisplayObjectContainer();
            Label.name = "label";
            container.addChild(Label);

            _letterSpace = letterSpace;
            Align = align;
            Style = style;

            Match match = Regex.Match(Style.ToString().ToLower(), @"\d+");
            if (match.Success)
            {
                ResourceSize = Int32.Parse(match.Value);
            }
            else
            {
                throw new Exception("invalid number style.");
            }
        }

        /// <summary>
        /// 破棄する
        /// </summary>
        public virtual void Destroy()
        {
            // Only clips the pool recorded on checkout go back to it; CheckIn ignores any other
            // clip.
            UniSWFUtils.RemoveFromDisplayList(this);
            
            UniSWFUtils.getAllChildren<MovieClip>(container).ForEach(NumberMCPool.Instance.CheckIn);
            container.removeAllChildren();
        }
        
        /// <summary>
        /// ラベルを削除する
        /// </summary>
        public void RemoveLabel()
        {
            Label.removeAllChildren();
        }

        /// <summary>
        /// ラベルを追加する
        /// </summary>
        public DisplayObject AddLabel(DisplayObject d)
        {
            // The label always starts at the container origin, whatever x the caller gave it.
            d.x = 0;
            Label.addChild(d);
            return d;
        }

        private NumberStyle Style;

        private float _letterSpace;
        /// <summary>
        /// Divisor in the Size setter; fixed at construction.
        /// </summary>
        private int ResourceSize;

        private string[] pathAndSwfName;

        private float size;

        /// <summary>
        /// 文字列のサイズを取得または設定します。
        /// </summary>
        /// <value>The size.</value>
        public float Size
        {
            get { return size; }
            set
            {
                size = value;
                // Example: Size 82 with ResourceSize 164 gives scale 0.5. With AutoScale on and a
                // 2048-pixel-wide screen, that becomes 0.5 × 2 = 1.0. AutoScale is read only here,
                // so changing it takes effect on the next Size assignment.
                float scaleW = AutoScale ? Screen.width / 1024f : 1f;
                container.scaleY = container.scaleX = (size / ResourceSize) * scaleW;
            }
        }

        /// <summary>
        /// 一つ一つの桁の回転を取得または設定します
        /// </summary>
        /// <value>The char rotation.</value>
        public float CharRotation { get; set; }

        /// <summary>
        /// 数字の横幅
        /// </summary>
        /// <value>The width of the number.</value>
        public int NumWidth { get; private set; }
        /// <summary>
        /// ラベルを含んだ横幅
        /// </summary>
        public int Width
        {
            get
            {
                // NumWidth is negative under RIGHT alignment, hence the Abs; the larger of the
                // digit row and the label decides the width.
                return Mathf.RoundToInt(Mathf.Max(Mathf.Abs(NumWidth), Label.width));
            }
        }
        /// <summary>
        /// 幅が拡張された時に、Scaleを自動調整するかどうか
        /// </summary>
        public bool AutoScale { get; set; }

        /// <summary>
        /// 表示されてる文字列を変更します。
        /// </summary>
        public string String
        {
            // Write-only and does not touch num, so Num still returns the last value set through
            // Num.
            set { _Update(value); }
        }

        /// <summary>
        /// 文字を変更します
        /// </summary>
        public char Char
        {
            set { _Update(value.ToString()); }
        }

        private int num;
        
        /// <summary>
        /// 表示されてる数字を変更します。
        /// </summary>
        /// <value>The number.</value>
        public int Num
        {
            get
            {
                return num;
            }
            set
            {
                num = value;
                // A negative value renders its leading '-' as the "minus" frame.
                _Update(num.ToString());
            }
        }

        /// <summary>
        /// 桁の間隔
        /// </summary>
        /// <value>The letter space.</value>
        public float LetterSpace
        {
            get { return _letterSpace; }
            set
            {
                // Re-lays out the existing clips without rebuilding them.
                _letterSpace = value;
                Arrange();
            }
        }

		private void _Update(string numStr)
		{
            // Clips go back to the pool before removeAllChildren, which also detaches Label; the
            // next line re-adds Label so that Arrange can filter it out.
            UniSWFUtils.getAllChildren<MovieClip>(container).ForEach(NumberMCPool.Instance.CheckIn);
            container.removeAllChildren();
		    container.addChild(Label);
            
            // The exact strings "max", "lv" and "pt" each become one clip made directly from the
            // SWF and stopped on that named frame; these clips do not come from the pool.
            if(numStr == "max")
            {
                MovieClip mc = LinkageSWF.CreateMovieClip(pathAndSwfName, Style.ToString().ToLower());
                
                mc.gotoAndStop ( "max" );
                mc.x = -mc.width / 2;
                
                container.addChild ( mc );
            }else if(numStr == "lv")
            {
                MovieClip mc = LinkageSWF.CreateMovieClip(pathAndSwfName, Style.ToString().ToLower());
                
                mc.gotoAndStop ( "lv" );
                mc.x = -mc.width / 2;

                container.addChild ( mc );
            }else if(numStr == "pt")
            {
                MovieClip mc = LinkageSWF.CreateMovieClip(pathAndSwfName, Style.ToString().ToLower());

                mc.gotoAndStop ( "pt" );
                mc.x = -mc.width / 2;

                container.addChild ( mc );
            }else
            {
                // Every character takes its own pooled clip, so "1,000" uses five clips.
                foreach (var c in numStr)
                {
                    MovieClip mc = NumberMCPool.Instance.CheckOut(Style, pathAndSwfName);

                    switch (c)
                    {
                        case '-':
                            mc.gotoAndStop("minus");
                            break;

                        case '.':
                            mc.gotoAndStop("dot");
                            break;

                        case '+':
                            mc.gotoAndStop("plus");
                            break;

                        case '/':
                            mc.gotoAndStop("slash");
                            break;

                        case ',':
                            mc.gotoAndStop("comma");
                            break;

                        case 'x':
                            mc.gotoAndStop("mult");
                            break;

                        case '?':
                            mc.gotoAndStop("question");
                            break;

                        case '!':
                            mc.gotoAndStop("exclamation");
                            break;

                        case ' ':
                            mc.gotoAndStop("space");
                            break;

                        // Only lowercase 'l' maps to the "lv" frame; any other letter reaches the
                        // default branch.
                        case 'l':
                            mc.gotoAndStop("lv");
                            break;

                        default:
                            // Digit d goes to frame d + 1, so '0' shows frame 1 and '9' frame 10.
                            // A character that is neither a digit nor one of the cases above makes
                            // Int32.Parse throw.
                            mc.gotoAndStop(Int32.Parse(c.ToString()) + 1);
                            break;
                    }

                    mc.x = -mc.width / 2;
                    container.addChild(mc);
                }
            }
            
            Arrange();
        }

        public void Arrange()
        {
            // Every child except Label, in the order getAllChildren returns them.
            List<DisplayObject> list = UniSWFUtils.getAllChildren<DisplayObject>(container).Where(d => d != Label).ToList();

            // For RIGHT the row is laid out from the last character leftward, starting at x = 0.
            if (Align == Align.RIGHT)
            {
                list.Reverse();
            }

            int cursor = 0;
            foreach (var mc in list)
            {
                // RIGHT moves the cursor before placing a clip and LEFT/CENTER after. Example with
                // width 20 and LetterSpace 1: LEFT puts two clips at 0 and 20, giving NumWidth 40.
                // RIGHT puts the last clip at -20 and the one before it at -40, giving NumWidth
                // -40.
                if (Align == Align.RIGHT)
                {
                    cursor += UpdateCursor(mc, cursor);
                }

                mc.x = cursor;
                mc.rotation = CharRotation;

                if (Align == Align.LEFT || Align == Align.CENTER)
                {
                    cursor += UpdateCursor(mc, cursor);
                }
            }

            NumWidth = cursor;
            if (Align == Align.CENTER)
            {
                // Integer half width, so an odd width is shifted down by half minus 0.5. Example:
                // NumWidth 40 moves clips from 0 and 20 to -20 and 0.
                int w2 = NumWidth / 2;
                foreach (var mc in list)
                {
                    mc.x -= w2;
                }
            }
            
            // Runs on the same list, so under RIGHT the "previous" clip in Curning is the
            // character to the right.
            Curning(list);
        }

        /// <summary>
        /// Returns the signed step for the cursor. Under RIGHT, the first clip (cursor 0) steps by
        /// its full width whatever the letter space; later clips step by width × letter space.
        /// </summary>
        private int UpdateCursor(DisplayObject mc, int cursor)
        {
            int add = 0;

            int width = (mc != null) ? Mathf.RoundToInt(mc.width) : 0;
            // Example: width 30 and _letterSpace 1.2 give 36. With _letterSpace 0, LEFT and CENTER
            // stack every clip at x = 0.
            int anchor = Mathf.RoundToInt(width * _letterSpace);
            switch (Align)
            {
                case Align.LEFT:
                case Align.CENTER:
                    add += mc != null ? anchor : 0;
                    break;

                case Align.RIGHT:
                    add -= (cursor != 0) ? anchor : width;
                    break;
            }
            return add;
        }

        //数値が重なるところとそうでない場合があるので調整
        private void Curning(List<DisplayObject> list)
        {
            // Frames compared here follow _Update's mapping: frame 1 is '0' through frame 10 is
            // '9'. A positive down pulls a clip left and a negative one pushes it right.
            MovieClip prevMc = null;
            MovieClip mc = null;
            
            float ix = 0;
            float down = 0;
            
            // down is reset for every pair, so a pair with no rule adds nothing to ix.
            for (int i = 1; i < list.Count; ix -= down, i++)
            {
                prevMc = list[i - 1] as MovieClip;
                mc = list[i] as MovieClip;
                down = 0;

                // ix holds the shift built up by earlier pairs, so each adjustment also moves
                // every later clip. Example: '7' (frame 8) followed by '1' (frame 2) with width 20
                // gives down = 5. The '1' moves 5 left, ix becomes -5, and every following clip is
                // also moved 5 left.
                mc.x += ix;
                
                int mcFrame = mc.currentFrame;
                int prevMcFrame = prevMc.currentFrame;
                
                if(mcFrame == 10)
                {
                    if(prevMcFrame == 6)
                    {
                        down = -mc.width * 0.05f;
                        mc.x -= down;
                    }else if(prevMcFrame == 8)
                    {
                        down = -mc.width * 0.05f;
                        mc.x -= down;
                    }else if(prevMcFrame == 2)
                    {
                        down = -mc.width * 0.03f;
                        mc.x -= down;
                    }
                }

                else if(mcFrame == 9)
                {
                    if (prevMcFrame == 8)
                    {
                        down = mc.width * 0.12f;
                        mc.x -= down;
                    }else if(prevMcFrame == 7)
                    {
                        down = -mc.width * 0.05f;
                        mc.x -= down;
                    }
                }
                
                else if(mcFrame == 8)
                {
                    // Empty branches leave these pairs untouched; for frame 8, any other previous
                    // frame falls to the 5% tightening below.
                    if( prevMcFrame == 8 || prevMcFrame == 9)
                    {

                    }else if(prevMcFrame == 6 )
                    {
                        down = -mc.width * 0.05f;
                        mc.x -= down;
                    }else
                    {
                        down = mc.width * 0.05f;
                        mc.x -= down;
                    }
                }
                
                else if(mcFrame == 7)
                {
                    if (prevMcFrame == 8)
                    {
                        down = mc.width * 0.1f;
                        mc.x -= down;
                    }
                }
                
                else if(mcFrame == 6)
                {
                    // Pairs with previous frames 5, 7, 3 or 9 keep their spacing; every other
                    // frame before a 6 (digit '5') gets one of the three branches below.
                    if( prevMcFrame == 5 || prevMcFrame == 7|| prevMcFrame == 3 || prevMcFrame == 9)
                    {

                    }else if(prevMcFrame == 4)
                    {
                        down = -mc.width * 0.05f;
                        mc.x -= down;
                    }else if(prevMcFrame == 8)
                    {
                        down = mc.width * 0.15f;
                        mc.x -= down;
                    }else
                    {
                        down = mc.width * 0.1f;
                        mc.x -= down;
                    }
                }

                else if(mcFrame == 5)
                {
                    if(prevMcFrame == 8)
                    {
                        down = mc.width * 0.15f;
                        mc.x -= down;
                    }
                }

                else if(mcFrame == 4)
                {
                    if(prevMcFrame == 8)
                    {
                        down = mc.width * 0.14f;
                        mc.x -= down;
                    }else if(prevMcFrame == 1)
                    {
                        down = mc.width * 0.1f;
                        mc.x -= down;
                    }else if(prevMcFrame == 6)
                    {
                        down = -mc.width * 0.03f;
                        mc.x -= down;
                    }
                }

                else if(mcFrame == 3)
                {
                    if(prevMcFrame == 9 )
                    {
                        down = -mc.width * 0.05f;
                        mc.x -= down;
                    }
                    else if(prevMcFrame == 8)
                    {
                        down = mc.width * 0.1f;
                        mc.x -= down;
                    }
                }

                else if(mcFrame == 2)
                {
                    if(prevMcFrame == 7)
                    {
                         down = mc.width * 0.05f;
                         mc.x -= down;
                    }else if(prevMcFrame == 8)
                    {
                         down = mc.width * 0.25f;
                         mc.x -= down;
                    }else if(prevMcFrame == 6)
                    {
                         down = mc.width * 0.05f;
                         mc.x -= down;
                    }else if(prevMcFrame == 1)
                    {
                         down = mc.width * 0.05f;
                         mc.x -= down;
                    }else if(prevMcFrame == 10)
                    {
                         down = mc.width * 0.05f;
                         mc.x -= down;
                    }
                }

                else if(mcFrame == 1)
                {
                    if (prevMcFrame == 8)
                    {
                        down = mc.width * 0.08f;
                        mc.x -= down;
                    }else if(prevMcFrame == 6)
                    {
                        down = mc.width * 0.08f;
                        mc.x -= down;
                    }
                }
                
            }
        }

        /// <summary>
        /// Returns Routine.Empty when begin equals end, so Num is not set at all in that case.
        /// Otherwise a linear tween runs from 0 to 1 over time seconds, starting after delay.
        /// </summary>
        public IEnumerator CountUp(int begin, int end, float delay = 0f, float time = 0.7f)
        {
            if (begin == end)
            {
                return Routine.Empty();
            }

            int diff = end - begin;
            
            return Routine.Tween
                (
                    Tween.Create
                    (
                        0f, 1f,
                        time, delay,
                        Easing.linear
                    )
                    .OnUpdate((v) =>
                    {
                        // Every update rebuilds the whole row through the Num setter. Example:
                        // begin 10, end 20 and v 0.5 give Num 15.
                        Num = begin + Mathf.RoundToInt((v * diff));
                    })
                );
        }
    }
}
