/*
 * Finds the main scene's tagged 2D and 3D camera objects and keeps their overlay stages. It
 * creates one named DisplayObjectContainer per MainLayer value on the front 2D stage, which other
 * code fetches with LayerAt. After setup only Front2D is left active; the foreground camera, the
 * back 2D camera and both 3D camera objects are deactivated. If a tagged object or its
 * MovieClipOverlayCameraBehaviour is absent, the constructor throws when it reads the stage.
 */
using pumpkin.display;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Main
{
    public class MainSceneLayer
    {
        // 開始地点でキャンバスがもつスプライトのレイヤー
        private Dictionary<MainLayer, DisplayObjectContainer> mLayers;
        internal MainSceneLayer()
        {
            // ForegroundCamera
            Foreground2D = GameObject.FindGameObjectWithTag("Main2DForegroundCamera");
            Foreground2DStage = Foreground2D.GetComponent<MovieClipOverlayCameraBehaviour>().stage;
			// FrontCamera
			Front2D = GameObject.FindGameObjectWithTag("Main2DFrontCamera");
			Front2DStage = Front2D.GetComponent<MovieClipOverlayCameraBehaviour>().stage;
			// BackCamera
			Back2D = GameObject.FindGameObjectWithTag("Main2DBackCamera");
            Back2DStage = Back2D.GetComponent<MovieClipOverlayCameraBehaviour>().stage;

            // Back3DCamera
            Back3D = GameObject.FindGameObjectWithTag("Main3DBackCamera");
            // Front3DCamera
            Front3D = GameObject.FindGameObjectWithTag("Main3DFrontCamera");

            //MainLayerを持ったオブジェクトを作る
            mLayers = new Dictionary<MainLayer, DisplayObjectContainer>();
            foreach (MainLayer layer in Enum.GetValues(typeof(MainLayer)))
            {
                DisplayObjectContainer con = new DisplayObjectContainer();
                con.name = layer.ToString();
				// Each container goes in at the stage index equal to its enum value, so the
				// numeric order of the enum sets the stacking order of the layers. Every defined
				// value is added to the dictionary, so LayerAt finds any of them.
				Front2DStage.addChildAt(con, (int)layer);
                mLayers.Add(layer, con);
            }
            Foreground2D.SetActive(false);
            Back2D.SetActive(false);
            Back3D.SetActive(false);
       		Front3D.SetActive(false);
        }

        /// <summary>
        /// 2Dの重ねがけに用いる最上位のカメラ
        /// </summary>
        public Stage Foreground2DStage { get; private set; }
        public GameObject Foreground2D { get; private set; }

        /// <summary>
        /// Frontカメラ
        /// </summary>
        public Stage Front2DStage { get; private set; }
        public GameObject Front2D { get; private set; }

        /// <summary>
        /// Backカメラ
        /// </summary>
        public Stage Back2DStage { get; private set; }
        public GameObject Back2D { get; private set; }

        /// <summary>
        /// BackカメラGameObject
        /// </summary>
        public GameObject Back3D { get; private set; }

        /// <summary>
        /// FrontカメラGameObject
        /// </summary>
		public GameObject Front3D { get; private set; }

        public DisplayObjectContainer LayerAt (MainLayer layer)
        {
            return mLayers[layer];
        }
		public void DumpLayer () {
			foreach (MainLayer layer in Enum.GetValues(typeof(MainLayer))) {
				Debug.Log((int)layer + " = " + layer.ToString() + "\n" + mLayers[layer]);
			}
		}
		public override string ToString ()
		{
			// Calling ToString also writes every layer to the log through DumpLayer.
			DumpLayer ();
			return string.Format ("MainSceneLayer: \nFront2DStage = {0},\nBack2DStage = {1}, \nFront2DCamera = {2}, \nBack2DCamera = {3}, \nBack3DCamera = {4}, \nFront3DCamera = {5}", Front2DStage, Back2DStage, Front2D, Back2D, Back3D, Front3D);
		}
    }
}
