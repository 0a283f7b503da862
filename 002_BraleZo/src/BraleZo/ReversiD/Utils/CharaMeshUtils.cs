/*
 * Precomputes and caches UV coordinates for a sheet of character images laid out as a 4 by 4 grid,
 * each image drawn on a mesh of 1 by 9 quads. A single private instance, built during type
 * initialization, sets the static grid counts first and then builds TextureMapData. TextureMapData
 * fills one MapRect per grid cell, and each MapRect turns its cell's lower-left corner into an
 * array of vertex UVs. LoadUV returns the cached array for a cell.
 */
namespace BraleZo.ReversiD.Utils
{
    using UnityEngine;

    public class CharaMeshUtils
    {
        /// <summary>
        /// Created by the static initializer before any static member is read, so the counts and
        /// every UV array exist before LoadUV reads them.
        /// </summary>
        private static CharaMeshUtils _instance = new CharaMeshUtils();

        private CharaMeshUtils()
        {
            // The counts must be set before TextureMapData is built, because each MapRect reads
            // them while computing its UVs.
            MeshMapHorizontalNumber = 1;
            MeshMapVerticalNumber = 9;

            TextureMapHorizontalNumber = 4;
            TextureMapVerticalNumber = 4;

            TextureMap = new TextureMapData(TextureMapHorizontalNumber, TextureMapVerticalNumber);
        }

        private TextureMapData TextureMap
        {
            get;
            set;
        }

        private MapRect TargetMap
        {
            get;
            set;
        }

        /// <summary>
        /// キャラ画像の水平方向のメッシュの数
        /// </summary>
        public static ushort MeshMapHorizontalNumber
        {
            get;
            private set;
        }
        /// <summary>
        /// キャラ画像の垂直方向のメッシュの数
        /// </summary>
        public static ushort MeshMapVerticalNumber
        {
            get;
            private set;
        }
        /// <summary>
        /// キャラ画像の水平方向のテクスチャの枚数
        /// </summary>
        public static ushort TextureMapHorizontalNumber
        {
            get;
            private set;
        }
        /// <summary>
        /// キャラ画像の垂直方向のテクスチャの枚数
        /// </summary>
        public static ushort TextureMapVerticalNumber
        {
            get;
            private set;
        }

        /// <summary>
        /// 指定したキャラ画像番号のUVを返す。
        /// </summary>
        /// <param name="x">キャラ画像の横のindex(0≦x≦TextureMapHozizontalNumber-1)</param>
        /// <param name="y">キャラ画像の縦のindex(0≦y≦TextureMapVerticalNumber-1)</param>
        /// <returns>指定したキャラ画像番号のUV。</returns>
        public static Vector2[] LoadUV(int x, int y)
        {
            // Indexes as [x, y], so an x or y outside 0..3 throws IndexOutOfRangeException, and y
            // = 0 is the top row of the sheet. The cached array itself is returned, so writing
            // into it changes what later calls get.
            return _instance.TextureMap.UVData[x, y].UV;
        }

        struct TextureMapData
        {
            public TextureMapData(int x, ushort y)
            {
                HorizontalNumber = x;
                VerticalNumber = y;

                UVData = new MapRect[HorizontalNumber, VerticalNumber];
                SetUVMap();

            }

            public MapRect[,] UVData { get; private set; }
            public int HorizontalNumber { get; private set; }
            public ushort VerticalNumber { get; private set; }

            private void SetUVMap()
            {
                var singleMapSizeHor = 1.0f / HorizontalNumber;
                var singleMapSizeVer = 1.0f / VerticalNumber;

                for (ushort i = 0; i < VerticalNumber; i++)
                {
                    for (int j = 0; j < HorizontalNumber; j++)
                    {
                        // Each cell is 0.25 wide and tall. Cell j=1, i=0 gets LB (0.25, 0.75), RB
                        // (0.5, 0.75) and LT (0.25, 1.0), so row i counts down from the top of the
                        // texture while UV y grows upward.
                        UVData[j, i] = new MapRect(new Vector2(Mathf.Abs(singleMapSizeHor * j), Mathf.Abs(1.0f - (singleMapSizeVer * (i + 1)))),
                                                        new Vector2(Mathf.Abs(singleMapSizeHor * (j + 1)), Mathf.Abs(singleMapSizeVer * i)),
                                                        new Vector2(Mathf.Abs(singleMapSizeHor * (j + 1)), Mathf.Abs(1.0f - (singleMapSizeVer * (i + 1)))),
                                                        new Vector2(Mathf.Abs(singleMapSizeHor * j), Mathf.Abs(1.0f - (singleMapSizeVer * i))));
                    }
                }
            }

            public override string ToString()
            {
                var str = string.Format("[TextureMapData: UVData=\n");

                for (int i = 0; i < UVData.GetLength(0); i++)
                {
                    for (int j = 0; j < UVData.GetLength(1); j++)
                    {
                        // Lists each cell as [x][y], with a blank line after each column of x.
                        str += string.Format("[{0}][{1}]={2}\n", i, j, UVData[i, j].ToString());
                    }
                    str += "\n";
                }
                str += string.Empty;
                return str;
            }
        }

        struct MapRect
        {
            public MapRect(Vector2 lb, Vector2 rt, Vector2 rb, Vector2 lt)
            {
                LB = lb;
                RT = rt;
                RB = rb;
                LT = lt;

                Width = rt.x - LB.x;
                Height = rt.y - LB.y;

                // A struct constructor must assign every auto-property before it can call an
                // instance method such as SetMeshArrayList.
                UV = null;

                SetMeshArrayList();
            }

            public Vector2 LB { get; set; }
            public Vector2 RT { get; set; }
            public Vector2 RB { get; set; }
            public Vector2 LT { get; set; }

            #region プロパティ定義

            public float Width { get; set; }
            public float Height { get; set; }

            /// <summary>
            /// UV座標格納
            /// </summary>
            public Vector2[] UV { get; private set; }

            #endregion

            /// <summary>
            /// UVの計算
            /// </summary>
            void SetMeshArrayList()
            {
                // Holds one UV per mesh vertex: (1+1)*(9+1) = 20 entries, stored row by row from
                // the bottom edge, at index k = j*2 + i.
                UV = new Vector2[(MeshMapHorizontalNumber + 1) * (MeshMapVerticalNumber + 1)];

                // The steps use the static counts rather than this cell's stored size. With texU =
                // 1/4/1 = 0.25 and texV = 1/4/9 ≈ 0.0278, the vertices span exactly one cell, for
                // example from LB (0.25, 0.75) to UV[19] = (0.5, 1.0).
                float texU = 1.0f / TextureMapHorizontalNumber / MeshMapHorizontalNumber;

                float texV = 1.0f / TextureMapVerticalNumber / MeshMapVerticalNumber;

                int k = 0;
                for (int j = 0; j <= MeshMapVerticalNumber; j++)
                {
                    for (int i = 0; i <= MeshMapHorizontalNumber; i++)
                    {
                        UV[k] = new Vector2(LB.x + i * texU, LB.y + j * texV);
                        k++;
                    }
                }

            }

            public override string ToString()
            {
                return string.Format("[MapRect: LB = ({0}, {1}), RT = ({2}, {3}), RB = ({4}, {5}), LT = ({6}, {7})]", LB.x, LB.y, RT.x, RT.y, RB.x, RB.y, LT.x, LT.y);
            }

        }
    }

}
