/*
 * Instantiates a serialized prefab as a child of this object, either on Start or when
 * InstantiateIfRequired is called first. It keeps at most one instance and gives the whole copied
 * hierarchy this object's layer.
 */
using BraleZo.ReversiD.AssetBundles;
namespace BraleZo.ReversiD.UGUI
{
	using BraleZo.ReversiD.Assets;
    using UnityEngine;

	/// <summary>
	/// Prefab の Container.
	/// Start() で自動的に生成する.
	/// Bootstrap などのあらかじめ配置された GO の配下に置いた時、
	/// Scene内経由でロード、Application経由で破棄が行われるので
	/// それらに対応する必要がある UI を、その GO に置いて使う.
	/// </summary>
	public class PrefabContainer : MonoBehaviour
	{
		[SerializeField]
		GameObject m_Prefab = null;
		
		GameObject m_Instance;
		
		void Start()
		{
			InstantiateIfRequired();
		}
		
		///
		/// メソッドを呼んだ時点でインスタンスが存在していない場合は、Prefabを読み込んでインスタンス化します。
		///
		public void InstantiateIfRequired()
		{
			// Repeated calls return early while the instance exists; once it is destroyed, the
			// next call makes a new one.
			if(m_Instance != null)
			{
				return;
			}
			
			AssetBundleUtils.ResetShaderInEditor(m_Prefab, true);
			
			var thisTf = this.transform;
			m_Instance = Instantiate(m_Prefab);
			var instanceTf = m_Instance.transform;
			instanceTf.SetParent(thisTf, false);
			instanceTf.localPosition = Vector3.zero;
			
			var transforms = instanceTf.GetComponentsInChildren<Transform>(true);
			foreach(var childrenTf in transforms)
			{
				// Inactive children are included too, since GetComponentsInChildren is called with
				// true.
				childrenTf.gameObject.layer = gameObject.layer;
			}
		}
	}
}
