/*
 * Shows status text on a title and a shadow TextMesh, always setting both to the same string. The
 * static text property looks up an instance in the scene and returns empty or does nothing when
 * none exists.
 */
using UnityEngine;

public class SA_StatusBar : MonoBehaviour
{
	#region Inspector variables

	public TextMesh	title;
	public TextMesh	shadow;

	#endregion


	public void SetText(string text)
	{
		title.text = text;
		shadow.text = text;
	}

	
	public static string text
	{
		get{
			SA_StatusBar status = FindObjectOfType<SA_StatusBar>();
			if(status == null) return string.Empty;

			return status.title.text;
		}
		set{
			SA_StatusBar status = FindObjectOfType<SA_StatusBar>();
			if(status == null) return;
		
			status.SetText(value);
		}
	}
}//=========================================================================================
