using UnityEngine;

public class XScaleModifayer : MonoBehaviour 
{
		
		public float XMaxSize=10; //percentage of screens width.
	public bool scaleDownOnly; //allow the scale to shrink
	public bool calulateStartOnly; //calulate once or constantly (unity's UI sometimes needs to change every frame);
	
	void Awake()
	{
		Calculate();
	}
	
	
	void FixedUpdate()
	{
		if(!calulateStartOnly)
			Calculate ();
	}
	
	public void Calculate()
	{
		//get the bound of this object
		Rect f = PreviewScreenUtil.getObjectBounds(gameObject);
		
		//the screen estate we want the element to fill.
		float XSize =(Screen.width /100f )*XMaxSize;
		
		//if the size is smaller then your allowed maximum then just return
		if(f.width< XSize && scaleDownOnly)
			return;
		
		//multiply to make the object that much larger.
		float multiplier = XSize  /f.width  ;
		// This scales relative to the current bounds, so repeated calls settle once the width
		// equals XSize. On a 1080-pixel screen with XMaxSize 10, XSize is 108.
		transform.localScale *= multiplier;
	}
	
}
