/*
 * Banner kinds; only PVP_INCENTIVE_CAMPAIGN follows the zero UNKNOWN value.
 */
using UnityEngine;
public enum BannerType : int
{
	UNKNOWN,
	PVP_INCENTIVE_CAMPAIGN,
}
