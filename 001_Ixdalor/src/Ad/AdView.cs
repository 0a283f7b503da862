/*
 * Declares an empty AdView class outside the namespace, plus FrameId (A to Z, then INVALID) and
 * five ad error categories.
 */
using UnityEngine;

using Ixdalor.Core.Base.Common;

internal class AdView
{
	public AdView ()
	{
	}
}

namespace Ixdalor.Ad
{
	public enum FrameId
	{
		A,
		B,
		C,
		D,
		E,
		F,
		G,
		H,
		I,
		J,
		K,
		L,
		M,
		N,
		O,
		P,
		Q,
		R,
		S,
		T,
		U,
		V,
		W,
		X,
		Y,
		Z,

		INVALID
	}
	public enum ErrorType
	{	
		INTERNAL_ERROR,
		INVALID_REQUEST,
		NETWORK_ERROR,
		NO_FILL,
		SERVER_ERROR	
	}
}
