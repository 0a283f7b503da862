/*
 * Applies a serialized sorting layer name and order to every Renderer on its GameObject. The
 * property setters push the values to the renderers, and Awake and OnValidate reapply the
 * serialized fields so inspector edits take effect, in edit mode too.
 */
using UnityEngine;
 
[RequireComponent(typeof(Renderer))]
[ExecuteInEditMode]
public class SortingLayer : MonoBehaviour {
	[SerializeField]
	int orderInLayer;
	Renderer _renderer;
 
	public string LayerName{
		get{ return layerName; }
		set{
			layerName = value;
			foreach(var r in GetComponents<Renderer>()){
				r.sortingLayerName = layerName;
			}
		}
	}

	public int OrderInLayer{
		get{ return orderInLayer; }
		set{
			orderInLayer = value;
			foreach(var r in GetComponents<Renderer>()){
				r.sortingOrder = orderInLayer;
			}
		}
	}

	[SortingLayer]
	[SerializeField]
	string layerName = "Default";

	void Awake(){
		LayerName = layerName;
		OrderInLayer = orderInLayer;
	}

	void OnValidate(){
		LayerName = layerName;
		OrderInLayer = orderInLayer;
	}
}

/// <summary>
/// Marker attribute with no members, placed on layerName.
/// </summary>
class SortingLayerAttribute : PropertyAttribute {}
