/*
 * Reads text from the first child TextMesh found and writes text to every TextMesh on the object
 * or its children.
 */
using UnityEngine;

public class SA_Label : MonoBehaviour
{
	public string text
	{
		get{
			if(gameObject==null)return string.Empty;
			// Returns an empty string when no TextMesh is found.
			TextMesh tm = gameObject.GetComponentInChildren<TextMesh>() as TextMesh;
			if(tm!=null)return tm.text;
			else return string.Empty;
		}
		set{
			if(gameObject==null)return;
			TextMesh[] tms = gameObject.GetComponentsInChildren<TextMesh>() as TextMesh[];
			foreach(TextMesh r in tms )
			{
				if(r!=null)r.text = value;
			}
		}
	}
}//=========================================================================================
