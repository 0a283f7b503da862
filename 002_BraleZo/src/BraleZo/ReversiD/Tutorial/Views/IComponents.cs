/*
 * Declares two tutorial view shapes. The first gives a Round value, a VerticalObject, and corner
 * points as Vector3 in three plain sets and three rounded sets of four each. The second exposes
 * four corner and four round ShaderProperty values.
 */
using UnityEngine;

namespace BraleZo.ReversiD.Tutorial.Views
{
	internal interface ISquareVertices
	{
		float Round { get;}

		VerticalObject GetVO();

		
		Vector3 GetTL();
		Vector3 GetTR();
		Vector3 GetBL();
		Vector3 GetBR();
		
		Vector3 GetTL2();
		Vector3 GetTR2();
		Vector3 GetBL2();
		Vector3 GetBR2();
		
		Vector3 GetTL3();
		Vector3 GetTR3();
		Vector3 GetBL3();
		Vector3 GetBR3();


		
		Vector3 GetRoundTL();
		Vector3 GetRoundTR();
		Vector3 GetRoundBL();
		Vector3 GetRoundBR();
		
		Vector3 GetRoundTL2();
		Vector3 GetRoundTR2();
		Vector3 GetRoundBL2();
		Vector3 GetRoundBR2();
		
		Vector3 GetRoundTL3();
		Vector3 GetRoundTR3();
		Vector3 GetRoundBL3();
		Vector3 GetRoundBR3();

		
	}
	
	internal interface IVerticle
	{
		ShaderProperty VertTL {get;}
		ShaderProperty VertTR {get;}
		ShaderProperty VertBL {get;}
		ShaderProperty VertBR {get;}
		
		ShaderProperty RoundTL {get;}
		ShaderProperty RoundTR {get;}
		ShaderProperty RoundBL {get;}
		ShaderProperty RoundBR {get;}
	}
}
