using UnityEngine;
/// <summary>
/// Screen identifiers. Values are implicit, so inserting a member shifts every screen after it.
/// </summary>
public enum Content : int
{
	UNKNOWN,

	VS_CPU_TOP,
	VS_PLAYER_TOP,

	PRACTICE_BATTLE_TOP,


	/// <summary>
	/// Blank lines only group screens; numbering runs on with no gaps.
	/// </summary>
	FAVORITE,						//「よくつかうカード」

	BATTLE_STAGE_LIST,				//クエストステージリスト
	BATTLE_TOP,						//バトルトップ（クイック）
	BATTLE_TOP_WITH_FRIEND_FOCUS,   //バトルトップ（デッキ編成）
	QUEST_AREA,						//クエストエリア
	QUEST_STAGE,					//クエストステージ
	SELECT_BATTLE_DECK,				//デッキ選択
	SELECT_BATTLE_HELPER,			//助っ人選択

	EVENT_AREA_LIST,				//イベントエリアリスト
	EVENT_RANKING,					//イベント結果発表

	PVP_COLOSSEUM,					//コロシアムトップ
	CLASS_MATCH_TOP,                //クラスマッチトップ
	CLASS_MATCH_SEASON_REPORT,      //クラスマッチ シーズンレポート
	PVP_CUP,						//カップ戦トップ
	PVP_BWMATCH,					//BWマッチトップ

	/// <summary>
	/// From here to PVP_READY_COMPLETED are the steps of starting a player-versus-player match.
	/// </summary>
	PVP_READY_TOP,					//対戦準備（初期のみ）
	PVP_SEARCH_FRIEND_NEAR,			//対戦準備（初期のみ）
	PVP_SEARCH_FRIEND_LIST,			//対戦相手を探す
	PVP_SEARCH_FRIEND_DIRECT,		//ユーザーIDで指定
	PVP_READY_CLASS_MATCH,			//クラスマッチ

	PVP_READY_QUICK_BATTLE,			//クイックバトル
	PVP_READY_COLOSSEUM,			//コロシアム戦
	PVP_READY_CUP,					//カップ戦
	PVP_READY_BWMATCH,				//BWマッチ戦

	PVP_BATTLE_OPPONENT_LIST,		//主に招待する対戦相手リスト…フレンド一覧から引き継ぎ

	PVP_INVITE,						//相手へ招待中
	PVP_INVITE_ACCEPT,				//開始待ち
	PVP_BATTLE_READY,				//対戦者待ち
	PVP_SELECT_DECK,				//デッキ選択
	PVP_READY_FAILED,				//マッチング失敗トップへ戻るを含む
	PVP_BATTLE_INFO_SKIP,			//スキップする対戦情報の選択

	PVP_NPC_READY,					//NPC対策

	PVP_READY_COMPLETED,            //接続成功の時にたまに出ていたページ

	BWMATCH_FRIEND_LIST,            //BWマッチ フレンド一覧
	BWMATCH_FRIEND_RANKING,         //BWマッチ フレンドリーダーボード

	WEBVIEW_ABOUT_PVP_INCENTIVE,

	WEBVIEW_ABOUT_CLASSMATCH,		//クラスマッチの説明ページ

	/// <summary>
	/// Card box screens, from the top menu down to power-up, evolution and helper editing.
	/// </summary>
	CARD_BOX_TOP,					//カードボックストップ
	CARD_BOX_SALE,					//カード売却
	CARD_BOX_POSSESSION,			//所有カード一覧
	CARD_BOX_POWER_UP_TOP,			//強化メニュー
	CARD_BOX_POWER_UP,				//その他カード選択
	CARD_BOX_POWER_UP_MATERIALS,	//材料カード選択
	CARD_BOX_POWER_UP_RESULT,		//強化結果
	CARD_BOX_EVOLUTION_TOP,			//進化
	CARD_BOX_EVOLUTION_LIST,		//進化リスト
	CARD_BOX_EVOLUTION,				//進化
	CARD_BOX_EVOLUTION_NEED_CARD,	//素材カード選択
	CARD_BOX_EVOLUTION_RESULT,		//進化
	CARD_BOX_HELPER_LIST,			//助っ人リスト
	CARD_BOX_HELPER_EDIT,			//助っ人編成

	/// <summary>
	/// Deck screens: choosing, leader, editing, clearing and saving or restoring a favorite deck.
	/// </summary>
	DECK_FORMATION, 				//デッキ選択
	DECK_CHANGE_LEADER,             //旗頭変更
	DECK_EDIT, 						//デッキ編成
	DECK_CLEAR, 					//デッキ編成クリア
	DECK_SAVE,						//お気に入りデッキ保存
	DECK_RESTORE,					//お気に入りデッキ復元
	DECK_CHANGE_NAME,				//お気に入りデッキ名前変更

	STOCK_DECK_LIST,				//ストックデッキ選択
	STOCK_DECK_DETAIL,				//ストックデッキ詳細

	STAMP_TOP,						//エモトップ
	STAMP_ORDER,					//エモ装備順
	STAMP_BOX,						//エモ所持
	STAMP_CHANGE_SOLO,				//エモ個別変更
	STAMP_CHANGE_ALL,				//エモ全変更


	EVOLUTION_BOX,					//進化ボックス

	/// <summary>
	/// Gacha screens; the gacha detail page follows as a web view.
	/// </summary>
	GACHA_TOP,						//ガチャトップ
	GACHA_GOLD,						//ゴールドガチャ
	GACHA_MACHINE,					//召喚ガチャ
	GACHA_PREMIUM,					//プレミアムガチャ

	WEBVIEW_GACHA_DETAIL,			//ガチャ詳細

	/// <summary>
	/// Exchange screens for reverse coin and battle coin.
	/// </summary>
	SHOP_TOP,						//交換所トップ
	SHOP_REVERSE_COIN_CARD,			//リバースコイン交換所カード交換
	SHOP_REVERSE_COIN_EVOITEM,		//リバースコイン交換所進化素材
	SHOP_REVERSE_COIN_EVENT,		//リバースコイン交換所イベント
	SHOP_BATTLE_COIN_CARD,			//バトルコイン交換所カード

	PURCHASE_STAR_PIECE,			//課金星のかけら
	PURCHASE_SPECIAL_PACK,			//課金スペシャルパック

	RECOVERY_STAMINA,				//スタミナ回復
	ADD_MAX_BOX_SLOT,				//最大所持数増加

	/// <summary>
	/// Menu screens, including help links that leave the game.
	/// </summary>
	MENU_TOP,						//メニューTOP
	USER_INFO,						//ユーザー情報
	MESSAGES,						//お知らせ一覧
	CONTACT,						//お問い合わせ
	REQUEST,						//職権要求
	WEB_SITE,						//ヘルプ（公式サイト）
	TWITTER,						//ヘルプ（ツイッター）
	LINE,							//ヘルプ（ライン）

	WIKI,							//WIKI
	TITLE,							//称号
	REFERENCE,						//図鑑
	MISSION,						//おしえて！
	GIFTBOX,						//プレゼントボックス

	/// <summary>
	/// Screens from here with a WEBVIEW prefix show web pages inside the app.
	/// </summary>
	WEBVIEW_MENU_BANNER,			//メニューバナー
	WEBVIEW_NEWS,					//アップデート情報
	WEBVIEW_HELP,					//ヘルプ
	WEBVIEW_CHANGE_DEVICE_TITLE,	//データ引継ぎ -> タイトル画面
	WEBVIEW_CHANGE_DEVICE_MENU,		//データ引継ぎ -> メニュー画面
	WEBVIEW_CHANGE_DEVICE_ALERT,	//データ引継ぎ -> アラート表示
	/// <summary>
	/// Same alert as above but the user can't go back from it.
	/// </summary>
	WEBVIEW_CHANGE_DEVICE_ALERT_NO_BACK_BUTTON,	//データ引継ぎ -> アラート表示 -> 戻れない（エラー発生）
	WEBVIEW_RULE,					//ルール説明
	WEBVIEW_LAW,					//特定商取引
	WEBVIEW_PURCHASE_LAW,			//購入規約
	WEBVIEW_PRIVACY_POLICY,			//プライバシーポリシー
	WEBVIEW_COPYRIGHTS,				//著作権表示
	WEBVIEW_PROBLEM_REPORT,			//不具合報告
	WEBVIEW_REVERSI_CHANNEL,		//リバーシチャンネル

	FRIEND_TOP,						//フレンド
	FRIEND_LIST,					//フレンド一覧
	FRIEND_REQUEST_LIST,			//フレンド申請
	FRIEND_SEARCH,					//フレンド検索（ID指定）
	FRIEND_APPLY,					//フレンド申請する

	WEBVIEW_INTRODUCE_CAMPAIGN,		//フレンド招待キャンペーン

	WEBVIEW_TERMS,					//利用規約

	/// <summary>
	/// Plain web view with no fixed page.
	/// </summary>
	WEBVIEW,
	EVENT_STAGE_LIST,				//イベントステージ一覧
	PVP_MISSION,					//PvPミッション
	GOOGLEPLAY_ACHIEVEMENT,			//Google Play 実績
	HISTORY,						//履歴
	PURCHASE_BEGINNER_PACK,			//初心者応援パック
	SHOP_CARD,						//交換所カード
	REWARD,							//報酬
	/// <summary>
	/// MAX stays last, so its value equals the number of members before it.
	/// </summary>
	MAX,
};
