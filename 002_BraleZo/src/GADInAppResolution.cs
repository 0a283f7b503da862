/*
 * In-app purchase outcomes; SUCCESS is 0, so an unset value reads as success.
 */
using UnityEngine;

public enum GADInAppResolution
{
	RESOLUTION_SUCCESS, // 購入処理が成功した場合の値
	RESOLUTION_FAILURE, // Googleのサーバーとの通信が確立出来なかった場合の値
	RESOLUTION_INVALID_PRODUCT, // 商品コードが不正な場合の値
	RESOLUTION_CANCELLED, // ユーザーがキャンセルし、購入処理が失敗した場合の値
};
