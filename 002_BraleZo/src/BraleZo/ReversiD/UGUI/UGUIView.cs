/*
 * Creates UI views from asset bundles. UGUIView.Create starts a CreateViewOperation, which waits
 * for the bundle asset load, then instantiates the prefab under the given parent and copies the
 * parent's layer onto every object in it. Subclasses call Setup to find their ChildContainer
 * before using GetChildByName. Callers read the finished view through GetView.
 */
using System;

using BraleZo.ReversiD.Assets;

using UnityEngine;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.UGUI {
    /// <summary>
    /// UIを構成するクラス.
    /// 具象化して使用する.
    /// </summary>
	public class UGUIView : MonoBehaviour {
		protected ChildContainer m_Container;

        public static CreateViewOperation Create(string directory, string assetName, Transform parent) {
			return new CreateViewOperation(directory, assetName, parent);
		}

		protected void Setup() {
			m_Container = GetComponent<ChildContainer>();
		}

		/// <summary>
		/// Returns the named child's component of type T, adding one when it is missing. Setup must
		/// have run first, and a name not in the container leaves child_1 null, so the call throws.
		/// </summary>
		protected T GetChildByName<T>(string name) where T : Component {
			var child_1 = m_Container.GetChildByName(name);
			
			var child_2 = child_1.GetComponent<T>();
			if (child_2 == null) {
				child_2 = child_1.AddComponent<T>();
			}
			
			return child_2;
		}
	}

	/// <summary>
	/// View生成の非同期オペレータ.
	/// もしルートローダーからの起動ではない場合は
	/// Parent は null になる.
	/// </summary>
	public class CreateViewOperation : AssetAsyncOperation {
		AssetBundleLoadAssetOperation m_AssetRequest;
		Transform m_Parent;
		GameObject m_GameObject;

		public CreateViewOperation(string directory, string assetName, Transform parent) {
			m_Parent = parent;
			m_AssetRequest = AssetBundleUtils.LoadUGUIAsset(directory, assetName);
		}
		
		protected override bool IsDone() {
			return ! m_AssetRequest.keepWaiting;
		}

		protected override void OnUpdateEnd() {
			// On a load error the error is stored in m_Error and nothing is instantiated.
			m_Error = m_AssetRequest.error;
			if (m_Error != null) {
                Debug.LogError("UGUIビュー生成に失敗 " + m_Error);
				return;
			}

			//	親がnullの場合は無視する.
			if (m_Parent == null) {
				return;
			}

			var prefab = m_AssetRequest.GetAsset<GameObject>();
			AssetBundleUtils.ResetShaderInEditor(prefab, true);
			m_GameObject = UnityEngine.Object.Instantiate(prefab);
			m_GameObject.transform.SetParent(m_Parent, false);
			
			var goChildren = m_GameObject.GetComponentsInChildren<Transform>(true);
			var layer = m_Parent.gameObject.layer;
			for (int i = 0, imax = goChildren.Length; i < imax; i++) {
				if (goChildren[i] != null) {
					goChildren[i].gameObject.layer = layer;
				}
			}
		}

		/// <summary>
		/// Adds a T to the instance's root object when it has none.
		/// </summary>
		public T GetView<T>() where T : Component {
			if (m_GameObject == null)
				return null;
			var v = m_GameObject.GetComponent<T>();
			if (v == null) {
				v = m_GameObject.AddComponent<T>();
			}
			return v;
		}
	}

}
