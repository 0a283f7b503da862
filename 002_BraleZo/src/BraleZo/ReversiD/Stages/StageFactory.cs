/*
 * Builds a stage as a coroutine. With embedded resources it loads the default cylinder texture,
 * cube texture and settings from Resources and builds at once; otherwise it loads the stage's
 * three assets from asset bundles one after another, yielding a frame while each is pending, then
 * builds.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Views;
using UnityEngine;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Stages
{
    public static class StageFactory
    {
      public static IEnumerator CreateStage( string stageID, bool useEmbedResource )	
      {
        StageBuilder stageBuilder = new StageBuilder(WorldScene.Scene, WorldScene.Lights);
	      string settingText;
        if( useEmbedResource ){
          stageBuilder.Load( Resources.Load<Texture2D>( "Stages/default_merged" ), 
                             Resources.Load<Texture2D>( "Stages/default_cubes" ), 
                             Resources.Load<TextAsset>( "Stages/defaultSetting" ).text, 
                             stageID );
          // Ends the coroutine here so the asset bundle path does not run.
          yield break;
        }

        AssetBundleLoadAssetOperation cylinderOp = AssetBundleUtils.LoadStageCylinder( stageID );
        while( cylinderOp.keepWaiting ) yield return null;
        Texture2D cylinderTexture = cylinderOp.GetAsset<Texture2D>();

        AssetBundleLoadAssetOperation cubeOp = AssetBundleUtils.LoadStageCube( stageID );
        while( cubeOp.keepWaiting ) yield return null;
        Texture2D cubeTexture = cubeOp.GetAsset<Texture2D>();

        AssetBundleLoadAssetOperation settingOp = AssetBundleUtils.LoadStageSetting( stageID );
        while( settingOp.keepWaiting ) yield return null;
        settingText = settingOp.GetAsset<TextAsset>().text;

        // stageID also serves as the stage name that appears in the missing-texture error log.
        stageBuilder.Load(cylinderTexture, cubeTexture, settingText, stageID);
      }
    }
}
