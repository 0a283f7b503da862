using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using BraleZo.ReversiD.Assets;
using pumpkin.display;
using Sprite = pumpkin.display.Sprite;

namespace BraleZo.ReversiD.AreaMap
{
    // Rectを使って、UILabel(ラベルぽち)の位置決め＋表示
    [RequireComponent(typeof(RectTransform))]
    public class AreaMapLabelRects : MonoBehaviour
    {
        // ラベル原画の高さは615で、元のarea_map.swfは647、UIは640
        // ラベル原画を基準に区切って、5個縦に並んでるのと同じようにする 
        private const float REF_HEIGHT = 615.0f;

        // ラベルがタップされた時のイベント型
        public class OnLabelClick : UnityEvent<int> {}
        public OnLabelClick onLabelClick = new OnLabelClick();

        [SerializeField]
        private RectTransform m_LabelRectPrefab;
        [SerializeField]
        private Camera m_Camera; // ボタンの生成、位置決めに使う
        
        private RectTransform m_RectTransform;

        private List<RectTransform> m_Rects = new List<RectTransform>();
        private List<AreaMapLabel> m_Labels = new List<AreaMapLabel>();

        public DisplayObjectContainer container { get; set; }

        // 子要素の最初のLabelを指す（兄弟順は問題にしない）
        public AreaMapLabel firstLabel
        {
            get
            {
                // GetChild(0) throws when there are no children instead of returning null, so
                // labels must exist before this is read.
                Transform rect = m_RectTransform.GetChild(0);
                // The first child is looked up in m_Rects, so m_Rects and m_Labels must stay in
                // matching order.
                return rect == null ? null : m_Labels[m_Rects.IndexOf((RectTransform)rect)];
            }
        }

        public float labelAlpha
        {
            get
            {
                AreaMapLabel label = firstLabel;
                return label == null ? 0f : label.alpha;
            }
            set
            {
                for (int i = 0, ii = m_Labels.Count; i < ii; i++)
                {
                    m_Labels[i].alpha = value;
                }
            }
        }

        // エリアラベルを作る。
        // ラベルの見た目の生成
        // ラベルの位置にUIの生成→ラベル見た目の追従
        public Sprite CreateLabel(int areaId, MovieClip labelMc, MovieClip titleMc, int x, int y, bool isClear, bool isActive, bool isNew)
        {
            // The container must be set from outside before any label is created, because labels
            // are added to it.
            if (container == null)
            {
                Debug.LogError("containerを外部から指定してください");
                return null;
            }
            if (m_RectTransform == null)
            {
                m_RectTransform = GetComponent<RectTransform>();
            }

            // ラベルの見た目作る。
            AreaMapLabel sprite = new AreaMapLabel(labelMc, titleMc, isClear, isActive, isNew)
                {
                    name = "label" + areaId,
                    scaleY = Screen.width / 1024f,
                    scaleX = Screen.width / 1024f
                };
            container.addChild(sprite);

            // ラベルをGameObjectにする
            RectTransform rt = Instantiate(m_LabelRectPrefab);
            rt.name = "_" + sprite.name;

            // GameObjectの子要素にする
            rt.SetParent(m_RectTransform, false);

            // RectTransformをスクリーンの中心を基準に、画像ごとに縦に位置決め。x位置はそのまま
            float posY = y < 0 ? 1f + y / REF_HEIGHT : y / REF_HEIGHT;
            rt.anchorMax = rt.anchorMin = new Vector2(0f, posY);
            // The anchor holds the vertical position, and the x offset is used in pixels as it is.
            rt.anchoredPosition = new Vector2(x, 0f);

            // ボタン表示&表示追従させる
            Button button = rt.GetComponent<Button>();
            // The tap plays the system sound and then reports the area id to the listeners.
            button.onClick.AddListener(() =>
                { 
                    AudioManager.PlayAudioEvent("sfx_sys002");
                    onLabelClick.Invoke(areaId);
                });
            // Inactive areas get a button that cannot be tapped.
            button.interactable = isActive;

            m_Rects.Add(rt);
            m_Labels.Add(sprite);

            return sprite;
        }

        void Update()
        {
            for (int i = 0, ii = m_Labels.Count; i < ii; i++)
            {
                RectTransform rt = m_Rects[i];
                AreaMapLabel sp = m_Labels[i];
                // The label follows its rect each frame. The screen y is flipped because the
                // display list's y axis points down.
                Vector3 p = m_Camera.WorldToScreenPoint(rt.position);
                sp.x = p.x;
                sp.y = Screen.height - p.y;
            }
        }

        void OnDestroy()
        {
            if (container != null)
            {
                for (int i = 0, ii = m_Labels.Count; i < ii; i++)
                {
                    container.removeChild(m_Labels[i]);
                }
            }
        }
    }

    public class AreaMapLabel : Sprite
    {
        public AreaMapLabel(MovieClip mc, MovieClip title_mc, bool isClear, bool isActive, bool isNew)
        {
            // AreaMapLabel
            //   + MovieClip "label" + areaNum        - ラベル
            //     + MovieClip "base"                 - 円形のベース
            //     + MovieClip "clear"                - チェック
            //     + MovieClip "labelnew"             - 「NEW」タグ
            //     + MovieClip "title"                - sta名前部分（SWFのエリアマップから引っ張ってくる)

            // ラベル(背景) を作る
            // 子要素をまとめたコンテナを作る
            // コンテナとラベルをまとめて格納する
            addChild(mc);

            // StageTitleのコンポジット
            mc.addChild(title_mc);
            // The title is scaled to 0.45, centered horizontally under the label and pushed
            // slightly downward.
            title_mc.scaleX = title_mc.scaleY = 0.45f;
            title_mc.x = -title_mc.width * 0.5f;
            title_mc.y = title_mc.height * 0.1f;
            title_mc.alpha = 0.8f; // 背景にいい感じに溶け込ませる

            // ラベルだったり、背景だったり、エフェクトで使うクリアを区別して表示してる
            {
                // クリア状況とそれに差異の合わせてflash.display.MovieClipのTrueの部分だけラベルパーツを追加できるように
                MovieClip areaLabelClear = mc.getChildByName<MovieClip>("clear");
                areaLabelClear.visible = isClear;
            }

            // base の visible が false になる条件はなく、麻痺してるぽい
            MovieClip areaLabelBase = mc.getChildByName<MovieClip>("base");
            // Frame 1 is the active base and frame 2 is the inactive one.
            areaLabelBase.gotoAndStop(isActive ? 1 : 2);

            MovieClip areaLabelNew = mc.getChildByName<MovieClip>("labelnew");
            areaLabelNew.visible = isNew;

            // 横縦比おかしくならないように繰り返し
            this.scaleX = this.scaleY = Screen.width / 1024f;

            // The label ignores mouse input, so taps go to the UI button underneath.
            mouseChildrenEnabled = false;
            mouseEnabled = false;
        }
    }
}
