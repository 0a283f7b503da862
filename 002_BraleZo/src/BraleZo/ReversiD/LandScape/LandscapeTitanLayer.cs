/*
 * Sets up the titan layer on top of the base landscape layer. After the base initializes, it drops
 * the tail image, moves the head image left by half the screen width, and textures the head from
 * the titan bundle's main asset.
 */
using System;
using UnityEngine;

using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.LandScape
{

	public class LandscapeTitanLayer : AbstractLandscapeLayer 	{

		public LandscapeTitanLayer()
		{}

		public override void Initialize(int resource_width, Action callback = null)
		{
			plane_resourceName = "Plane_titan";
			base.Initialize(resource_width, ()=>{
				GameObject.Destroy(img_tail);
				img_head.transform.localPosition = new Vector3(-Screen.width/2, 0, 0);
				UnityUtils.StartCoroutine(
					AssetBundleUtils.LoadTitanTexture(
						bundle=>{
							Texture2D tex = bundle.mainAsset as Texture2D;
							img_head.renderer.material.mainTexture = tex;
						}
					)
				);
			});
		}
	}

}
