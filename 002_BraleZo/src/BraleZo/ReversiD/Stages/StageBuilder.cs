/*
 * Sets up a stage scene from a JSON settings string: Load passes textures and JSON to Build, which
 * configures each light listed under stage.Lights, puts the cylinder texture on the wall and hands
 * the cube grid to a GameBoardCells instance. That instance is static, so the grid built by the
 * most recent Load is the one the static Scroll moves. Clear strips the wall textures and removes
 * the scene's other children.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Views;
using SimpleJSON;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Stages
{
	public class StageBuilder
	{
		/// <summary>
		/// Shared by every builder and by the static Scroll.
		/// </summary>
		internal readonly static GameBoardCells gameBoardCtrl = new GameBoardCells();
		private GameObject Worldscene;
		private GameObject Lights;
		private GameObject areaBlocks;

		private string StageName;

		public StageBuilder(GameObject worldscene, GameObject lights)
		{
			this.Worldscene = worldscene;
			this.Lights = lights;
			// The block container is flipped 180° about x, turned -135° about y and placed at the
			// origin; SetBlocks turns each block -135° as well.
			this.areaBlocks = WorldScene.AreaBlocks;
			areaBlocks.transform.Rotate(Vector3.right * 180);
			areaBlocks.transform.Rotate(Vector3.up * (-135));
			areaBlocks.transform.position = Vector3.zero;
		}

		public void Load(Texture2D cylinderTex, Texture2D cubeTex, string settingText, string stageName)
		{
			this.StageName = stageName;
			this.Build(cylinderTex, cubeTex, settingText);
		}

		private void Build(Texture cylinderTex, Texture2D cubeTex, string settingText)
		{
			// Any missing input logs an error and returns before the JSON is parsed, so no lights,
			// wall or blocks change.
			if (cylinderTex == null)
			{
				Debug.LogError("cylinderTex is null");
				return;
			}

			if (cubeTex == null)
			{
				Debug.LogError("cubeTex is null");
				return;
			}

			if (settingText == null)
			{
				Debug.LogError("failed to get stage json");
				return;
			}

			var stageJson = JSON.Parse(settingText);
			stageJson["stage"]["Lights"].Childs.ToList()
				.ForEach(this.SetLight);

			var wall = WorldScene.Wall;
			wall.GetComponent<Renderer>().materials[0].mainTexture = cylinderTex;
			gameBoardCtrl.BuildAreaCubes(cubeTex, this.StageName, stageJson, areaBlocks);
		}

		private void SetLight(JSONNode lightJson)
		{
			// Each entry's name has to match a child of the lights object.
			var o = this.Lights.transform.Find((string)lightJson["name"]).gameObject;
			var lightComponent = o.GetComponent<Light>();
			// The JSON intensity is scaled by 1.8, so 0.5 becomes 0.9.
			lightComponent.intensity = lightJson["intensity"].AsFloat * 1.8f;
		
			// A missing or unrecognised type keeps the light's current type; only spot lights read
			// range and angle, with range read as an integer.
			if (lightJson["type"] != null)
			{
				switch ((string)lightJson["type"])
				{
				case "Directional":
					lightComponent.type = LightType.Directional;
					break;
				case "Spot":
					lightComponent.type = LightType.Spot;
					lightComponent.range = lightJson["range"].AsInt;
					lightComponent.spotAngle = lightJson["spotAngle"].AsFloat;
					break;
				case "Point":
					lightComponent.type = LightType.Point;
					break;
				}
			}

			o.SetActive(lightJson["activeInHierarchy"].AsBool);

			// The three-component Color constructor leaves alpha at 1.
			lightComponent.color = new Color(lightJson["color"]["r"].AsFloat, lightJson["color"]["g"].AsFloat, lightJson["color"]["b"].AsFloat);
			this.SetTransform(lightComponent.gameObject, lightJson);
		}

		private void SetTransform(GameObject go, JSONNode json)
		{
			var trans = go.transform;
			trans.localPosition = JsonToLoc(json["location"]);
			trans.localRotation = JsonToRot(json["rotation"]);
			trans.localScale = JsonToScale(json["scale"]);
		}

		private Vector3 JsonToLoc(JSONNode loc)
		{
			return new Vector3(loc["x"].AsFloat, loc["y"].AsFloat, loc["z"].AsFloat);
		}

		private Quaternion JsonToRot(JSONNode rot)
		{
			// Rotation values are Euler angles in degrees.
			return Quaternion.Euler(new Vector3(rot["x"].AsFloat, rot["y"].AsFloat, rot["z"].AsFloat));
		}

		private Vector3 JsonToScale(JSONNode scl)
		{
			return new Vector3(scl["x"].AsFloat, scl["y"].AsFloat, scl["z"].AsFloat);
		}

		/// <summary>
		/// Textures are cleared from every wall material, then every child of the world scene
		/// except WorldWall and GroundShadow is destroyed; the final yield lets a frame pass so the
		/// queued Destroy calls take effect.
		/// </summary>
		public IEnumerator Clear()
		{
			var wall = GameObject.Find("WorldScene/WorldWall");
			if (wall != null && wall.GetComponent<Renderer>() != null)
			{
				for (var i = 0; i < wall.GetComponent<Renderer>().materials.Length; i++)
				{
					wall.GetComponent<Renderer>().materials[i].mainTexture = null;
				}
			}

			for (var i = 0 ; i < this.Worldscene.transform.childCount ; i ++ )
			{
				var goc = this.Worldscene.transform.GetChild(i).gameObject;
				if (goc.name != "WorldWall" && goc.name != "GroundShadow" )
				{
					GameObject.Destroy(goc);
				}
			}
			yield return null;
		}

		public static IEnumerator Scroll( GameBoardView board_prev, GameBoardView board_curr, float time, System.Action scrollOnUpdate = null, System.Action reachedHalf = null )
		{
			// The incoming board is parked far away until the tween's updates place it.
			board_curr.transform.position = new Vector3( -1000, 0, -1000 ); 
			return gameBoardCtrl.StartScroll( board_prev, board_curr, time, scrollOnUpdate, reachedHalf );
		}
	}
}
