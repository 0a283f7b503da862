/*
 * Keeps reusable objects in one list split by _nextAvailableIndex: entries before it are handed
 * out, and entries from it on are free. New hands out the next free entry or makes a new one
 * through a factory. Return moves an entry back into the free part and resets it. Every pooled
 * object is parented under one named container GameObject. Destroy returns everything, runs the
 * destroy action on each object, and drops the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace BraleZo.ReversiD.Battles.Presentations
{
	public class ObjectPool<T> where T : class
	{
		private readonly List<T> _objects;
		private Func<int, T> _factoryMethod;
		private Action<int, Action<T>> _asyncFactoryMethod;
		private Action<T> _resetAction;
		private Action<T> _onetimeInitAction;
		private Action<T> _destroyAction;

		private int _nextAvailableIndex;
		private bool _allowNewInstantiate = true;

		/// <summary>
		/// pool複製を許容しない
		/// </summary>
		public ObjectPool(int initialBufferSize, string label
		                  , Func<int, T> factoryMethod
		                  , Action<T> resetAction = null
		                  , Action<T> onetimeInitAction = null
		                  , Action<T> destroyAction = null)
		{
			_allowNewInstantiate = true;
			_objects = new List<T>(initialBufferSize);
			_factoryMethod = factoryMethod;
			_resetAction = resetAction;
			_onetimeInitAction = onetimeInitAction;
			_destroyAction = destroyAction;
			CreateContainer(label);
		}

		public ObjectPool(int initialBufferSize, string label
		                  , bool allowNewInstantiate
		                  , Func<int, T> factoryMethod
		                  , Action<T> resetAction
		                  , Action<T> onetimeInitAction
		                  , Action<T> destroyAction)
		{
			_objects = new List<T>(initialBufferSize);
			_factoryMethod = factoryMethod;
			_resetAction = resetAction;
			_onetimeInitAction = onetimeInitAction;
			_destroyAction = destroyAction;
			CreateContainer(label);

			// New runs while _allowNewInstantiate still holds its default true, so
			// initialBufferSize objects are made (Range(1, n) yields n values and ToList forces
			// them). Only after ReturnAll marks them free does the flag take effect. With false,
			// New returns null once all of them are in use.
			Enumerable.Range(1, initialBufferSize).Select(i => New()).ToList();
			ReturnAll();

			_allowNewInstantiate = allowNewInstantiate;
		}

		/// <summary>
		/// クロージャに温存しないスレッドセーフな実装
		/// </summary>
		public ObjectPool(int initialBufferSize, string label
		                  , Action<int, Action<T>> asyncFactoryMethod
		                  , Action<T> resetAction = null
		                  , Action<T> onetimeInitAction = null
		                  , Action<T> destroyAction = null)
		{
			_allowNewInstantiate = true;
			_objects = new List<T>(initialBufferSize);
			_asyncFactoryMethod = asyncFactoryMethod;
			_resetAction = resetAction;
			_onetimeInitAction = onetimeInitAction;
			_destroyAction = destroyAction;

			CreateContainer(label);
		}

		public GameObject Container { get; private set; }

		public int Count { get { return _objects.Count; } }

		public T New()
		{
			if (_nextAvailableIndex < _objects.Count)
			{
				var t = _objects[_nextAvailableIndex];
				_nextAvailableIndex++;
				return t;
			}
			else
			{
				// インスタンス生成を許可しない時処理終了
				if (!_allowNewInstantiate) { return null; }

				// メインスレッドに曝露した同期実装
				if (_factoryMethod != null)
				{
					return AddPool(_factoryMethod(_nextAvailableIndex));
				}
				// スレッドセーフな非同期実装
				else if(_asyncFactoryMethod != null)
				{
					// The object arrives later through the callback. AddPool moves the index up by
					// one and the decrement moves it back, so the new object lands in the free
					// part and a later New call hands it out. This call itself returns null.
					_asyncFactoryMethod(_nextAvailableIndex, t => { AddPool(t); _nextAvailableIndex--; });
					return null;
				}

				Debug.LogError("there's no factory method");
				return null;
			}
		}

		private T AddPool(T t)
		{
			_objects.Add(t);
			_nextAvailableIndex++;

			if (_onetimeInitAction != null)
			{
				_onetimeInitAction(t);
			}
			SetHierarchy(t);

			return t;
		}

		public void Return(T t)
		{
			if (t == null) { return; }
			if (!_objects.Contains(t)) { return; }
			// Objects at or past the index are already free, so returning one twice is ignored.
			if (_objects.IndexOf(t) >= _nextAvailableIndex) { return; }
			SetHierarchy(t);
			// Example: [A,B,C] with index 2; Return(A) gives [B,C,A] and index 1, so B stays
			// handed out and C and A are free.
			_objects.Remove(t);
			_objects.Add(t);
			_nextAvailableIndex--;

			if (_resetAction != null)
			{
				_resetAction(t);
			}
		}

		public void SetHierarchy(T t)
		{
			var gobj = t as GameObject;
			var comp = t as Component;
			var cont = t as IGameObjectContainer;
			if (gobj != null)
			{
				gobj.transform.parent = Container.transform;
			}
			else if (comp != null)
			{
				comp.gameObject.transform.parent = Container.transform;
			}
			else if (cont != null)
			{
				cont.Children.ForEach(child => child.transform.parent = Container.transform);
			}
		}

		private void CreateContainer(string label)
		{
			if (Container != null) { return; }
			Container = new GameObject(
				string.Format("_objectPool <{0}>_", label)
			);
		}

		private void DestroyContainer()
		{
			UnityEngine.Object.Destroy(Container);
			Container = null;
		}

		public void ReturnAll()
		{
			var list = new List<T>(_objects);
			list.ForEach(Return);
			// The index is then set to 0 so every entry counts as free.
			_nextAvailableIndex = 0;
		}

		public void Destroy()
		{
			ReturnAll();

			if (_destroyAction != null)
			{
				// The destroy action runs after ReturnAll, so each object has already been reset
				// and reparented under the container.
				_objects.ForEach(_destroyAction);
			}

			_objects.Clear();
			_factoryMethod = null;
			_asyncFactoryMethod = null;
			_resetAction = null;
			_onetimeInitAction = null;
			_destroyAction = null;
			DestroyContainer();
		}
	}
}
